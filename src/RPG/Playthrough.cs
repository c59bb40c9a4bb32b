/*
 * Records a play session as an ordered list of timestamped steps, each holding a player index, a
 * key and a tile id, and serializes it to compact JSON for analytics. The constructor captures the
 * character index and adventure id only when an adventure is running. AddKey with Key.Start sets
 * the time base for later steps, and Save passes the object to the analytics manager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;

namespace RPG
{
	public class Playthrough {
		
		public string date;
		public long datenum;
		public int pid;
		public string aid;
		public List<Playbit> bits;
		[JsonIgnore]public int stime;
		[JsonIgnore]Playbit lastBit = null;
		
		public Playthrough() {
			date = System.DateTime.Now.ToString();
			datenum = System.DateTime.Now.Ticks;
			bits = new List<Playbit>();
			if (AdventureManager.inst != null && AdventureManager.inst.currentAdventure != null) {
				this.pid = GM.theCharacter.index;
				this.aid = AdventureManager.inst.currentAdventure.id;
				Debug.Log("<color=\"#0088FF\">Playthough Started @ "+this.date+"</color>");
			} 
		}
		
		public void AddKey(int playerid, Key item, Tile tile = null) {
			if (item == Key.Start) {
				// Time is kept in rounded tenths of a second, so a Time.time of 12.34 gives 123.
				stime = Convert.ToInt32((decimal)Time.time*10);
			}
			if (lastBit != null) {
				if (item == Key.Location){
					if (tile != null) {
						if (tile._ID == lastBit.tid) {
							// added the same place twice
							return;
						}
					}
				} else {
					// A non-location key on the same tile as the previous location step overwrites
					// that step's key instead of adding a new step.
					if (lastBit.k == (int)Key.Location){
						if (tile != null) {
							if (tile._ID == lastBit.tid) {
								// added the same place twice, update the key
								bits[bits.Count-1].k = (int)item;
								return;
							}
						}
					}
				}
			}
			Playbit bit=new Playbit();
			bit.p = playerid;
			// Before any Start key, stime is 0, so t is the absolute time.
			bit.t = Convert.ToInt32((decimal)Time.time*10) - stime;
	    	bit.k = (int)item;
			if (tile != null) {
				bit.tid = tile._ID;
			} else {
				// -1 marks a step with no tile.
				bit.tid = -1;
			}
			lastBit = bit;
			bits.Add(bit);
		}
		
		/// <summary>
		/// Counts only entries whose player index equals player, defaulting to player 0.
		/// </summary>
		public int GetNumberSteps(int player = 0) {
			int count = 0;
			foreach (Playbit b in bits) {
				if (b.p == player) {
					count++;
				}
			}
			return count;
		}
		
		public void Display() { Debug.Log("<color=\"#0088FF\">Playthough</color>"); }
		
		public string GetJSON(){
			//do not use pretty print
			StringBuilder sb = new StringBuilder();
			JsonWriter json = new JsonWriter(sb);
			json.Write(this);
			return sb.ToString();
		}
		
		public void Save() {
			this.Display();
			AnalyticsManager.analytics.AddPlaythrough(this, true);
		}
		
	}
	
	public class Playbit {
		public int p; // player index
		public int t; // time
		public int k; // key
		public int tid; // tile index
		[JsonIgnore]public AnalyticsPopup popup;
		public Playbit() {}
	}

}
