using System.Collections.Generic;

/// <summary>
/// A logic gate of the level; the active ones stand in a static list.
/// </summary>
public class LogicGate
{
	public static List<LogicGate> activeGates = new List<LogicGate>();
}
