/*
 * A trap type that adds nothing of its own to its base class.
 */
using UnityEngine;

public class TrapPoison : TrapBase {
}
