/*
 * Draws the newest recorded playthrough of the current adventure as one 3D line per player, with a
 * popup at each visited tile, and lets the user step through those recorded steps.
 * ShowAnalyticsForLevel works as a toggle. On the first call it fetches the playthrough, groups
 * its bits by player through BuildCachedData, builds the lines and popups, then calls
 * AdjustPlaythrough to place the level indicator. On the next call it tears them down.
 * AdjustPlaythrough moves a player and step cursor over the cached groups. CloseView does the same
 * teardown and can also drop the playthrough.
 */
using UnityEngine;
using System.Collections.Generic;
using RPG;
using Vectrosity;

public class AnalyticsManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last instance to awaken is the one held here.
	/// </summary>
	public static AnalyticsManager inst = null;
	
	public static Analytics analytics;
	public Playthrough playthrough;		// Latest recorded playthrough of the current adventure
	
	VectorLine[] path;
	public AnalyticsPopup analyticsPopupPrefab;
	List<AnalyticsPopup> popups = new List<AnalyticsPopup>();
	
	public Material[] generalMaterials;
	public Material[] analyticsPathMaterials;
	
	private Vector2 speedUV = new Vector2(-0.50f, 0.0f);

	public bool showingLatestAnalyticsInLevel;
	
	private int currentPlayer;
	private int currentIndex;
	
	private string cachedAdventureID = string.Empty;
	/// <summary>
	/// Keyed by each bit's p value; each list keeps the bits in the playthrough's order.
	/// cachedPlayerCount counts the distinct keys.
	/// </summary>
	private Dictionary<int, List<Playbit>> cachedPlaydata = new Dictionary<int, List<Playbit>>();
	private int cachedPlayerCount;
	
	void Awake (){		
		inst = this;
		analytics = new Analytics();
	}
	
	/// <summary>
	/// Left and Right move the step clamped to the current player's list. Down and Up move the
	/// player clamped to 0 through cache count minus one, and reset the step when the player
	/// actually changes. Any other value, such as None, only re-applies the current position.
	/// </summary>
	public void AdjustPlaythrough(TileNavigation nav) {
		if(nav == TileNavigation.Left && cachedPlaydata.ContainsKey(currentPlayer))
			currentIndex = Mathf.Clamp(currentIndex - 1, 0, cachedPlaydata[currentPlayer].Count - 1);
		else if(nav == TileNavigation.Right && cachedPlaydata.ContainsKey(currentPlayer))
			currentIndex = Mathf.Clamp(currentIndex + 1, 0, cachedPlaydata[currentPlayer].Count - 1);
		else if(nav == TileNavigation.Down) {
			int lastPlayer = currentPlayer;
			// With three cached players and currentPlayer 0, Down clamps back to 0, so
			// currentIndex is kept.
			currentPlayer = Mathf.Clamp(currentPlayer - 1, 0, cachedPlaydata.Count - 1);
			if(lastPlayer != currentPlayer)
				currentIndex = 0;
		}
		else if(nav == TileNavigation.Up) {
			int lastPlayer = currentPlayer;
			currentPlayer = Mathf.Clamp(currentPlayer + 1, 0, cachedPlaydata.Count - 1);
			if(lastPlayer != currentPlayer)
				currentIndex = 0;
		}
		
		if(cachedPlaydata.ContainsKey(currentPlayer) && currentIndex < cachedPlaydata[currentPlayer].Count) {
			Playbit playbit = cachedPlaydata[currentPlayer][currentIndex];
			int tid = playbit.tid;
			// A tid of -1 or one past the built tiles leaves the indicator where it was.
			if(tid < MeshBuilder.inst._tiles.Count && tid > -1) {
				LevelManager.inst.indicator.position = MeshBuilder.inst._tiles[tid]._navpoint.position;
				if(playbit.popup != null)
					playbit.popup.SetCurrent(true);
			}
		}
		else {
			Debug.LogWarning("Missing " + currentPlayer + " " + currentIndex + " " + (cachedPlaydata.ContainsKey(currentPlayer) ? cachedPlaydata[currentPlayer].Count : 0));
		}
	}
	
	// User stuff
	public void AddKey(int playerid, Key item, Tile tile = null) {
		if(playthrough != null)
			playthrough.AddKey(playerid, item, tile);
	}
	
	public void ShowAnalyticsForLevel() {
		if(!showingLatestAnalyticsInLevel) {
			showingLatestAnalyticsInLevel = true;
			
			Playthrough playthrough = analytics.GetNewestPlaythrough(AdventureManager.inst.currentAdventure.id);
			if(playthrough != null) {
				// The cache is built from the field, so it takes the newest playthrough too.
				this.playthrough = playthrough;
				BuildCachedData();
				
				popups.Clear();
				path = new VectorLine[cachedPlayerCount];
				
				// Make the path for each player
				for(int p=0; p<cachedPlayerCount; p++) {
					int length = playthrough.GetNumberSteps(p);
					// A player who never left the spawn has a lone Start step: no line, no popups.
					if(length < 2)
						continue;
					// After the spawn point, every later step adds its point twice, so consecutive
					// pairs form separate segments. Tracing 4 steps gives spawn, then s1, s1, s2,
					// s2, s3, which fills the 6 slots.
					Vector3[] pathPoints = new Vector3[(length - 1) * 2];
					Vector3 newPoint = Vector3.zero;
					int n = 0;
					for(int v=0; v<length; v++) {						
						// Once the path has started, steps with a tid outside the built tile list
						// are skipped and add no point or popup.
						if(n > 0 && cachedPlaydata[p][v].tid > -1 && cachedPlaydata[p][v].tid < MeshBuilder.inst._tiles.Count) {
							pathPoints[n++] = newPoint = MeshBuilder.inst._tiles[cachedPlaydata[p][v].tid]._navpoint.position;
							AnalyticsPopup ap = (AnalyticsPopup)Instantiate(analyticsPopupPrefab, newPoint, Quaternion.identity);
							if(ap != null) {
								popups.Add(ap);
								ap.SetLabel(cachedPlaydata[p][v].k, p);
								cachedPlaydata[p][v].popup = ap;
							}
							
							// The duplicate is skipped for the final slot, so the last step's
							// point is written once and the array is not overrun.
							if(n < pathPoints.Length - 1)	// Triangle
								pathPoints[n++] = newPoint;
						}
						else if(n == 0 && cachedPlaydata[p][v].k == 0 && LevelManager.inst.markerPlayerSpawn != null) {
							pathPoints[n++] = LevelManager.inst.markerPlayerSpawn._navpoint.position;
						}
					}
					
					if(pathPoints[pathPoints.Length - 1] == Vector3.zero)	// Fix in event of last pos is same as secondto last
						pathPoints[pathPoints.Length - 1] = pathPoints[pathPoints.Length - 2];
					
					Vector3 drawOffset = new Vector3(0.0f, 0.25f, 0.0f);
					for(int a=0; a<pathPoints.Length; a++)
						pathPoints[a] += drawOffset;
					
					// The material is picked by player index, so analyticsPathMaterials needs an
					// entry for every player drawn.
					path[p] = new VectorLine("3DLine", pathPoints, analyticsPathMaterials[p], 10.0f);					
					path[p].Draw3DAuto();
					
					// This runs after each player's line, so the cursor ends at player 0, step 0,
					// with the indicator on that step.
					currentPlayer = 0;
					currentIndex = 0;
					AdjustPlaythrough(TileNavigation.None);
				}
			}
			else
				Debug.Log("3");
		}
		else {
			showingLatestAnalyticsInLevel = false;

			// Clear path
			for(int p=0; path != null && p<path.Length; p++) {
				if(path[p] != null)
					path[p].StopDrawing3DAuto();
				path[p] = null;
			}
			foreach(AnalyticsPopup ap in popups)
				ap.Kill();
			
			popups.Clear();
		}
	}
	
	/// <summary>
	/// Tears down the same visuals as the toggle-off branch, but also clears the flag
	/// unconditionally. Passing false keeps the playthrough, so AddKey keeps recording into it.
	/// </summary>
	public void CloseView (bool clearPlaythrough = true)
	{
		showingLatestAnalyticsInLevel = false;

		// Clear path
		if(path != null && path.Length > 0) {
			for(int p=0; p<path.Length; p++) {
				if(path[p] != null) {
					path[p].StopDrawing3DAuto();
					path[p] = null;
				}
			}
		}
		foreach(AnalyticsPopup ap in popups)
			ap.Kill();
			
		popups.Clear();
		
		if(clearPlaythrough)
			playthrough = null;
	}
			
	/// <summary>
	/// With no current adventure, the cache is emptied and left empty. Otherwise the field's
	/// playthrough is used, falling back to the newest one for the adventure when the field is
	/// null.
	/// </summary>
	private void BuildCachedData () {
		if((AdventureManager.inst == null) || AdventureManager.inst.currentAdventure == null) {
			Debug.Log ("** No adventure data to cache playthrough");
			cachedAdventureID = string.Empty;
			cachedPlaydata.Clear();
			cachedPlayerCount = 0;
			return;
		}
		
		// The cache is rebuilt every time, so a newer playthrough of the same adventure is shown.
		Debug.Log ("** Caching playthrough data");
		cachedAdventureID = AdventureManager.inst.currentAdventure.id;
		cachedPlaydata.Clear();
		cachedPlayerCount = 0;
		if(playthrough == null)
			playthrough = analytics.GetNewestPlaythrough(cachedAdventureID);
		foreach(Playbit pb in playthrough.bits) {
			if(!cachedPlaydata.ContainsKey(pb.p)) {
				cachedPlaydata.Add(pb.p, new List<Playbit> ());
				cachedPlayerCount++;
			}
			
			cachedPlaydata[pb.p].Add(pb);
		}
	}
}
