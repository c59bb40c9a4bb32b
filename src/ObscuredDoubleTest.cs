using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ObscuredDoubleTest : MonoBehaviour
{
	internal ObscuredDouble obscuredPreciseHealthBar = 11.00000000;
	internal double preciseHealthBar = 11.00000000;

	internal bool useRegular = true;

	void Start()
	{
		Debug.Log("===== ObscuredDoubleTest =====\n");

		// changing crypto key for example purposes
		// so hacking you by repeating memory snapshot steps
		// will not work for this example.
		ObscuredDouble.SetNewCryptoKey(404);

		// let's say that we have a regular double holding health bar value of player
		preciseHealthBar = 99.9999999;
		Debug.Log("Original health bar:\n" + preciseHealthBar);
		obscuredPreciseHealthBar = (ObscuredDouble)preciseHealthBar;
		// The stored form differs from 99.9999999, so a scan for the plain number misses it.
		Debug.Log("How your health bar is stored in memory when obscured:\n" + obscuredPreciseHealthBar.GetEncrypted());

		// example for percent calculation from ticket number X of Y
		double allItems = 100;
		ObscuredDouble winTicket = (ObscuredDouble) 60.323145677;

		ObscuredDouble.SetNewCryptoKey(666);

		// obscured values support increments and arithmetic
		winTicket++;
		// Worked numbers: 60.323145677 + 1 - 2 - 1 = 58.323145677, so the rest is 100 -
		// 58.323145677 = 41.676854323.
		winTicket = winTicket - 2;
		winTicket--;
		// let's get the rest
		winTicket = allItems - winTicket;

		// calculate result percent progress
		double result = allItems - winTicket;
		// This logs progress 58.323145677% and 41.676854323% until finish: after the subtraction
		// winTicket holds the rest.
		Debug.Log("Level progress: " + result + "%, until finish: " + winTicket + "%");

		// resetting to 0 (regular double) to not confuse a player when he'll open Inspector
		obscuredPreciseHealthBar = preciseHealthBar = 0;
	}

	public void UseRegular()
	{
		useRegular = true;

		// The change lies between -10 and 50, so repeated clicks can move the value either way.
		preciseHealthBar += Random.Range(-10f, 50f);
		// Only the selected field changes on each click, so a memory search finds just one moving
		// value.
		obscuredPreciseHealthBar = 11;

		Debug.Log("Try to change this double in memory:\n" + preciseHealthBar);
	}

	public void UseObscured()
	{
		useRegular = false;

		obscuredPreciseHealthBar = obscuredPreciseHealthBar + Random.Range(-10f, 50f);
		preciseHealthBar = 11;

		Debug.Log("Try to change this double in memory:\n" + obscuredPreciseHealthBar);
	}
}
