using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine world.
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		EngineLoop.Reset();
		UnityEngine.Random.InitState(7);
	}

	/// <summary>A component on a new object, its fields set before Awake, as a scene would.</summary>
	protected static T Make<T>(Action<T> setup = null, string name = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (setup != null) setup(c);
		go.SetActive(true);
		return c;
	}

	protected static T Child<T>(Component parent, string name = null) where T : Component
	{
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>Ticks until done, at most the given frames; waiting lets web requests answer.</summary>
	protected static bool TickUntil(Func<bool> done, int frames = 600, int waitMs = 0)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			EngineLoop.Tick();
			if (waitMs > 0) System.Threading.Thread.Sleep(waitMs);
		}
		return done();
	}

	/// <summary>A level of normal tiles, width by depth, numbered from 0 as the editor lays them.</summary>
	protected static Tile[,] Field(Scene scene, int width, int depth)
	{
		Tile._counter = 0;
		Tile[,] field = new Tile[width, depth];
		for (int x = 0; x < width; x++)
			for (int z = 0; z < depth; z++)
				field[x, z] = scene.AddTile(TileType.Normal, x, z);
		return field;
	}

	/// <summary>What the action writes to standard output.</summary>
	protected static string Output(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try { action(); }
		finally { Console.SetOut(old); }
		return w.ToString();
	}
}
