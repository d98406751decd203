using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walkable ground of a level, on the x/y plane (z is ignored). The level marks the area the
/// characters may walk on and the blocked rectangles inside it (furniture, walls, racks). Paths
/// go straight when nothing blocks the way, otherwise along a grid of cellSize squares.
/// </summary>
[AddComponentMenu("Game/Path Finding")]
public class PathFinding : MonoBehaviour
{
	/// <summary>
	/// World x/y rectangle the characters may walk in. A zero size means no outer limit.
	/// </summary>
	public Rect walkableArea = new Rect(0, 0, 0, 0);

	/// <summary>
	/// World x/y rectangles nobody may walk into.
	/// </summary>
	public Rect[] blockedAreas = new Rect[0];

	/// <summary>
	/// Size of the search grid squares, in world units.
	/// </summary>
	public float cellSize = 0.1f;

	static PathFinding mInstance = null;
	public static PathFinding Instance { get { return mInstance; } }

	// neighbour steps of the search grid: 4 straight, then 4 diagonal
	static readonly int[] sStepX = { 1, -1, 0, 0, 1, 1, -1, -1 };
	static readonly int[] sStepY = { 0, 0, 1, -1, 1, -1, 1, -1 };

	void Awake()
	{
		// One walkable ground per level; the level loaded last owns it.
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	/// <summary>
	/// A point is passable inside the walkable area and outside every blocked rectangle.
	/// </summary>
	public bool IsPassable(Vector3 pos)
	{
		Vector2 p = new Vector2(pos.x, pos.y);

		if (walkableArea.width > 0 && walkableArea.height > 0 && !walkableArea.Contains(p))
		{
			return false;
		}

		if (blockedAreas != null)
		{
			foreach (Rect r in blockedAreas)
			{
				if (r.Contains(p))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Waypoints from position to pos, both ends included: the first node is the start spot, the
	/// last the destination. A blocked destination is replaced by the nearest passable square.
	/// When no way exists, only the start spot is returned, so the walker stays.
	/// </summary>
	public Queue<Vector3> GetPath(Vector3 position, Vector3 pos)
	{
		Queue<Vector3> path = new Queue<Vector3>();
		path.Enqueue(position);

		if (IsLineClear(position, pos))
		{
			path.Enqueue(pos);
			return path;
		}

		float size = cellSize > 0 ? cellSize : 0.1f;
		Rect area = SearchArea(position, pos, size);
		int cols = Mathf.Max(1, Mathf.CeilToInt(area.width / size));
		int rows = Mathf.Max(1, Mathf.CeilToInt(area.height / size));

		// Passability of every square, taken at its centre
		bool[,] open = new bool[cols, rows];
		for (int x = 0; x < cols; ++x)
		{
			for (int y = 0; y < rows; ++y)
			{
				open[x, y] = IsPassable(CellCentre(area, size, x, y, position.z));
			}
		}

		int sx = Mathf.Clamp(Mathf.FloorToInt((position.x - area.xMin) / size), 0, cols - 1);
		int sy = Mathf.Clamp(Mathf.FloorToInt((position.y - area.yMin) / size), 0, rows - 1);
		int gx = Mathf.Clamp(Mathf.FloorToInt((pos.x - area.xMin) / size), 0, cols - 1);
		int gy = Mathf.Clamp(Mathf.FloorToInt((pos.y - area.yMin) / size), 0, rows - 1);

		// A walker standing on a blocked square may still walk off it.
		open[sx, sy] = true;

		Vector3 destination = pos;
		if (!open[gx, gy] || !IsPassable(pos))
		{
			if (!FindNearestOpen(open, cols, rows, ref gx, ref gy))
			{
				return path;
			}
			destination = CellCentre(area, size, gx, gy, pos.z);
		}

		List<Vector3> nodes = Search(open, cols, rows, sx, sy, gx, gy, area, size, position.z);
		if (nodes == null)
		{
			return path;
		}

		// Drop the squares a straight walk can skip, keeping the corners.
		nodes.Add(destination);
		Vector3 from = position;
		for (int i = 0; i < nodes.Count; ++i)
		{
			bool last = (i == nodes.Count - 1);
			if (last || !IsLineClear(from, nodes[i + 1]))
			{
				path.Enqueue(nodes[i]);
				from = nodes[i];
			}
		}
		return path;
	}

	/// <summary>
	/// True when every point along the segment, sampled at half a square, is passable.
	/// </summary>
	private bool IsLineClear(Vector3 a, Vector3 b)
	{
		float size = cellSize > 0 ? cellSize : 0.1f;
		Vector2 delta = new Vector2(b.x - a.x, b.y - a.y);
		int steps = Mathf.Max(1, Mathf.CeilToInt(delta.magnitude / (size * 0.5f)));
		for (int i = 0; i <= steps; ++i)
		{
			float t = (float)i / steps;
			if (!IsPassable(new Vector3(a.x + delta.x * t, a.y + delta.y * t, a.z)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The walkable area, or without one the box around both ends and every blocked rectangle
	/// with a margin of two squares.
	/// </summary>
	private Rect SearchArea(Vector3 a, Vector3 b, float size)
	{
		if (walkableArea.width > 0 && walkableArea.height > 0)
		{
			return walkableArea;
		}

		float xMin = Mathf.Min(a.x, b.x), xMax = Mathf.Max(a.x, b.x);
		float yMin = Mathf.Min(a.y, b.y), yMax = Mathf.Max(a.y, b.y);
		if (blockedAreas != null)
		{
			foreach (Rect r in blockedAreas)
			{
				xMin = Mathf.Min(xMin, r.xMin);
				xMax = Mathf.Max(xMax, r.xMax);
				yMin = Mathf.Min(yMin, r.yMin);
				yMax = Mathf.Max(yMax, r.yMax);
			}
		}
		float margin = size * 2;
		return new Rect(xMin - margin, yMin - margin, xMax - xMin + margin * 2, yMax - yMin + margin * 2);
	}

	private static Vector3 CellCentre(Rect area, float size, int x, int y, float z)
	{
		return new Vector3(area.xMin + (x + 0.5f) * size, area.yMin + (y + 0.5f) * size, z);
	}

	/// <summary>
	/// Moves gx, gy to the closest open square, searching outward ring by ring.
	/// </summary>
	private static bool FindNearestOpen(bool[,] open, int cols, int rows, ref int gx, ref int gy)
	{
		int maxRing = Mathf.Max(cols, rows);
		for (int ring = 1; ring <= maxRing; ++ring)
		{
			int bestX = -1, bestY = -1, bestDist = int.MaxValue;
			for (int x = gx - ring; x <= gx + ring; ++x)
			{
				for (int y = gy - ring; y <= gy + ring; ++y)
				{
					if (x < 0 || y < 0 || x >= cols || y >= rows) continue;
					if (Mathf.Abs(x - gx) != ring && Mathf.Abs(y - gy) != ring) continue;
					int dist = (x - gx) * (x - gx) + (y - gy) * (y - gy);
					if (open[x, y] && dist < bestDist)
					{
						bestDist = dist;
						bestX = x;
						bestY = y;
					}
				}
			}
			if (bestX >= 0)
			{
				gx = bestX;
				gy = bestY;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A* over the open squares, 8 neighbours, no corner cutting. Returns the square centres
	/// after the start up to the goal, or null when the goal cannot be reached.
	/// </summary>
	private static List<Vector3> Search(bool[,] open, int cols, int rows, int sx, int sy, int gx, int gy, Rect area, float size, float z)
	{
		int count = cols * rows;
		float[] cost = new float[count];
		int[] cameFrom = new int[count];
		bool[] closed = new bool[count];
		for (int i = 0; i < count; ++i)
		{
			cost[i] = float.MaxValue;
			cameFrom[i] = -1;
		}

		int start = sy * cols + sx;
		int goal = gy * cols + gx;
		cost[start] = 0;

		// Open list ordered by estimated total cost
		SortedSet<KeyValuePair<float, int>> frontier = new SortedSet<KeyValuePair<float, int>>(new FrontierOrder());
		frontier.Add(new KeyValuePair<float, int>(Distance(sx, sy, gx, gy), start));

		while (frontier.Count > 0)
		{
			KeyValuePair<float, int> best = frontier.Min;
			frontier.Remove(best);
			int current = best.Value;
			if (closed[current]) continue;
			closed[current] = true;

			if (current == goal)
			{
				List<Vector3> nodes = new List<Vector3>();
				for (int n = goal; n != start; n = cameFrom[n])
				{
					nodes.Insert(0, CellCentre(area, size, n % cols, n / cols, z));
				}
				return nodes;
			}

			int cx = current % cols;
			int cy = current / cols;
			for (int s = 0; s < sStepX.Length; ++s)
			{
				int nx = cx + sStepX[s];
				int ny = cy + sStepY[s];
				if (nx < 0 || ny < 0 || nx >= cols || ny >= rows || !open[nx, ny]) continue;

				// Diagonal steps need both side squares open, so walkers never clip a corner.
				if (s >= 4 && (!open[nx, cy] || !open[cx, ny])) continue;

				int next = ny * cols + nx;
				if (closed[next]) continue;

				float newCost = cost[current] + (s >= 4 ? 1.41421356f : 1.0f);
				if (newCost < cost[next])
				{
					cost[next] = newCost;
					cameFrom[next] = current;
					frontier.Add(new KeyValuePair<float, int>(newCost + Distance(nx, ny, gx, gy), next));
				}
			}
		}
		return null;
	}

	private static float Distance(int ax, int ay, int bx, int by)
	{
		return Mathf.Sqrt((ax - bx) * (ax - bx) + (ay - by) * (ay - by));
	}

	private class FrontierOrder : IComparer<KeyValuePair<float, int>>
	{
		public int Compare(KeyValuePair<float, int> a, KeyValuePair<float, int> b)
		{
			int c = a.Key.CompareTo(b.Key);
			return c != 0 ? c : a.Value.CompareTo(b.Value);
		}
	}
}
