/*
 * Maps integer ids to other non-negative integers by multiplying with fixed constants, letting
 * overflow wrap, then clearing the sign bit.
 */
using UnityEngine;

public class RPGMath : MonoBehaviour {

	public int v;
	
	private static int Prime = 1580030173;
	private static int PrimeInverse = 59260789;
	
	
	public static int EncodeId(int input)
	{
		return input * Prime & int.MaxValue;
	}
	
	public static int DecodeId(int input)
	{
		return input * PrimeInverse & int.MaxValue;
	}

}
