using UnityEngine;

/// <summary>
/// A floating number, such as the damage dealt.
/// </summary>
public class Multiplier : MonoBehaviour
{
}
