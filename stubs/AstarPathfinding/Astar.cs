// Stand-in for the A* Pathfinding Project: AstarPath scans a point graph (the active objects that
// carry its search tag, linked to those within its max distance), GetNearest finds the nearest
// node, and Seeker.StartPath runs A* over walkable nodes and calls back a frame later with the
// node positions. Pathfinding.Util.Guid makes new ids. Not the A* Pathfinding Project.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class GraphNode
	{
		public Vector3 position;
		public bool Walkable { get; set; } = true;
		internal readonly List<GraphNode> connections = new List<GraphNode>();
	}

	public struct NNInfo
	{
		public GraphNode node;
	}

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
	}

	namespace Util
	{
		public struct Guid
		{
			readonly System.Guid value;

			Guid(System.Guid value) { this.value = value; }

			public static Guid NewGuid() { return new Guid(System.Guid.NewGuid()); }

			public override string ToString() { return value.ToString(); }
		}
	}
}

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	/// <summary>Objects with this tag become the graph's nodes.</summary>
	public string searchTag = "Navpoint";
	/// <summary>Nodes closer than this are linked.</summary>
	public float maxDistance = 1.5f;
	public List<Pathfinding.GraphNode> nodes = new List<Pathfinding.GraphNode>();

	void Awake() { active = this; }

	public void Scan()
	{
		nodes = new List<Pathfinding.GraphNode>();
		foreach (GameObject go in EngineLoop.objects)
			if (!go.isAsset && go.activeInHierarchy && go.CompareTag(searchTag))
				nodes.Add(new Pathfinding.GraphNode { position = go.transform.position });
		foreach (Pathfinding.GraphNode a in nodes)
			foreach (Pathfinding.GraphNode b in nodes)
				if (a != b && Vector3.Distance(a.position, b.position) <= maxDistance) a.connections.Add(b);
	}

	public Pathfinding.NNInfo GetNearest(Vector3 position) { return new Pathfinding.NNInfo { node = Nearest(position, false) }; }

	internal Pathfinding.GraphNode Nearest(Vector3 position, bool walkable)
	{
		Pathfinding.GraphNode best = null;
		foreach (Pathfinding.GraphNode n in nodes)
			if ((!walkable || n.Walkable) && (best == null || (n.position - position).sqrMagnitude < (best.position - position).sqrMagnitude))
				best = n;
		return best;
	}

	/// <summary>A* over the walkable nodes between the nodes nearest to both ends.</summary>
	internal Pathfinding.Path FindPath(Vector3 start, Vector3 end)
	{
		Pathfinding.Path p = new Pathfinding.Path();
		Pathfinding.GraphNode from = Nearest(start, true), to = Nearest(end, true);
		Dictionary<Pathfinding.GraphNode, float> cost = new Dictionary<Pathfinding.GraphNode, float>();
		Dictionary<Pathfinding.GraphNode, Pathfinding.GraphNode> came = new Dictionary<Pathfinding.GraphNode, Pathfinding.GraphNode>();
		List<Pathfinding.GraphNode> open = new List<Pathfinding.GraphNode>();
		if (from != null && to != null)
		{
			cost[from] = 0f;
			open.Add(from);
		}
		while (open.Count > 0)
		{
			open.Sort((a, b) => (cost[a] + Vector3.Distance(a.position, to.position)).CompareTo(cost[b] + Vector3.Distance(b.position, to.position)));
			Pathfinding.GraphNode n = open[0];
			open.RemoveAt(0);
			if (n == to)
			{
				for (Pathfinding.GraphNode s = to; s != null; s = came.ContainsKey(s) ? came[s] : null) p.vectorPath.Insert(0, s.position);
				return p;
			}
			foreach (Pathfinding.GraphNode m in n.connections)
			{
				float c = cost[n] + Vector3.Distance(n.position, m.position);
				float old;
				if (!m.Walkable || (cost.TryGetValue(m, out old) && old <= c)) continue;
				cost[m] = c;
				came[m] = n;
				if (!open.Contains(m)) open.Add(m);
			}
		}
		p.error = true;
		return p;
	}
}

public class Seeker : MonoBehaviour
{
	public Pathfinding.Path StartPath(Vector3 start, Vector3 end, Pathfinding.OnPathDelegate callback)
	{
		Pathfinding.Path p = AstarPath.active.FindPath(start, end);
		StartCoroutine(Deliver(p, callback));
		return p;
	}

	IEnumerator Deliver(Pathfinding.Path p, Pathfinding.OnPathDelegate callback)
	{
		yield return null;
		if (callback != null) callback(p);
	}
}
