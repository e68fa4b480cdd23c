/*
 * Runs the scene's pathfinding singleton over a graph of circular nodes. Awake builds the Graph
 * and an AStar searcher from the serialized nodes, so it must run before any FindPath call. Paths
 * are searched in the XZ plane and returned as world points: the source, the midpoints of the
 * crossed edges, then the destination. An edge is the chord where two overlapping node circles
 * cross, and Segment supplies the 2D line tests used on it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathfind : MonoBehaviour
{
	private static Pathfind sInstance;
	
	public int MinRadius;
	public uint MapRadius;
	public List<Node> Nodes;
	public Graph Graph;
	
	private AStar mAStar;
	private float worstTime;
	
	public static Pathfind Get
	{
		get { return sInstance; }
	}
	
	private void Awake()
	{
		sInstance = this;
		this.Graph = new Graph(Nodes, MapRadius);
		mAStar = new AStar(this.Graph);
	}
	
	public bool IsPointAnObstruction(Vector3 point, Vector3 current, float radius)
	{
		float mapRadius = MapRadius;
		// The map is a square from -MapRadius to MapRadius on x and z; anything outside it counts
		// as blocked.
		if (point.x < -mapRadius || point.x > mapRadius || point.z < -mapRadius || point.z > mapRadius) {
			return true;
		}
		
		Vector3 dir = (point - current).normalized;
		Ray ray = new Ray(current, dir);
		// A sphere of the given radius is swept along the straight line from current to point, so
		// a gap narrower than the mover is also blocked.
		if (Physics.SphereCast(ray, radius, Vector3.Distance(current, point), (int)Layers.EnemyPathfind)) {
			return true;
		}
		return false;
	}
	
	public List<Vector3> FindPath(Vector3 source, Vector3 destination)
	{
		List<Vector3> path = new List<Vector3>();
		Vector2 start = new Vector2(source.x, source.z);
		Vector2 end = new Vector2(destination.x, destination.z);
		
		// A failed search leaves the list empty.
		if (mAStar.Compute(start, end)) {
			List<Edge> edges = mAStar.GetEdgeList();
			path.Add(source);
			// The edge list is walked from last to first, and inner points are placed at y 0
			// whatever the source height.
			for (int i = edges.Count - 1; i >= 0; i--) {
				Vector2 middle = edges[i].M;
				path.Add(new Vector3(middle.x, 0f, middle.y));
			}
			path.Add(destination);
		}
		return path;
	}
}

public class Segment
{
	public Vector2 A;
	public Vector2 B;
	public Vector2 M;
	
	public Segment(Vector2 a, Vector2 b)
	{
		A = a;
		B = b;
		M = (a + b) / 2;
	}
	
	/// <summary>
	/// The crossing is found as fractions along both segments: -1 when either fraction falls
	/// outside 0 to 1, 0 when the crossing sits exactly at an end, 1 for a proper crossing.
	/// </summary>
	public int Intersects(Segment segment, out Vector2 intersection)
	{
		float ax1 = A.x; // X1
		float ay1 = A.y; // Y1
		float ax2 = B.x; // X2
		float ay2 = B.y; // Y2
		float bx1 = segment.A.x; // X3
		float by1 = segment.A.y; // Y3
		float bx2 = segment.B.x; // X4
		float by2 = segment.B.y; // Y4
		
		// Denominator for ua and ub are the same, so store this calculation
		float d = (ax2 - ax1) * (by2 - by1) - (ay2 - ay1) * (bx2 - bx1);
		// The reciprocal is taken once so both fractions cost a multiply.
		d = 1 / d;
		
		// n_a and n_b are calculated as seperate values for readability
		float n_a = ((ay1 - by1) * (bx2 - bx1) - (ax1 - bx1) * (by2 - by1)) * d;
		float n_b = ((ay1 - by1) * (ax2 - ax1) - (ax1 - bx1) * (ay2 - ay1)) * d;
		
		// The point lies on the infinite line through A and B, so it is set even when the result
		// is -1.
		intersection = A + (B - A) * n_a;
		
		// Make sure the values are between 0 and 1 on both lines
		if (n_a < 0 || n_a > 1 || n_b < 0 || n_b > 1) {
			return -1;
		} else if (n_a == 0 || n_a == 1 || n_b == 0 || n_b == 1) {
			return 0;
		}
		return 1;
	}
	
	public int Intersects(Segment segment)
	{
		Vector2 point;
		return Intersects(segment, out point);
	}
	
	/// <summary>
	/// The sign of the 2D cross product tells which side of the line through A and B the point lies
	/// on, and 0 means on the line.
	/// </summary>
	public int Side(Vector2 point)
	{
		float cross = ((point.x - A.x) * (B.y - A.y) - (point.y - A.y) * (B.x - A.x));
		if (cross > 0) {
			return 1;
		}
		if (cross < 0) {
			return -1;
		}
		return 0;
	}
	
	public bool SameSide(Vector2 point1, Vector2 point2)
	{
		// Only opposite sides, or both points on the line, sum to 0. One point on the line and one
		// off sums to ±1 and counts as the same side.
		if (Side(point1) + Side(point2) == 0) {
			return false;
		}
		return true;
	}
}

public class Edge : Segment {
	public Edge(Vector2 a, Vector2 b, Node node1, Node node2) : base(a, b)
	{
		Node1 = node1;
		Node2 = node2;
	}
	
	public uint Id { get; set; }
	
	public Node Node1 { get; private set; }
	public Node Node2 { get; private set; }
}

[System.Serializable]
public class Node
{
	public Vector2 Position;
	public uint Radius;
	public uint RadiusSqr;
	public uint Id;
	public uint Composante;
	public List<Edge> Edges;

	public Node(Vector2 pos, uint radius, uint nodeId = 0)
	{
		Position = pos;
		Radius = radius;
		RadiusSqr = radius * radius;
		Id = nodeId;
		Edges = new List<Edge>();
	}

	/// <summary>
	/// Average of the edge midpoints. With no edges count is 0 and the result is NaN.
	/// </summary>
	public Vector2 GetPointInsidePolygon() 
	{
		Vector2 middle = Vector2.zero;
		int count = 0;
		
		for (int i = 0; i < Edges.Count; i++) {
			middle += Edges[i].M;
			count++;
		}
		
		middle /= count;
		return middle;
	}
	
	/// <summary>
	/// Each edge must have the point on the same side as the edge midpoints' average, which works
	/// as an inside test for a convex polygon.
	/// </summary>
	public bool IsInsidePolygon(Vector2 position)
	{
		Vector2 middle = GetPointInsidePolygon();
		
		for (int i = 0; i < Edges.Count; i++) {
			if (!Edges[i].SameSide(position, middle)) {
				return false;
			}
		}
		
		return true;
	}
	
	public bool Contains(Vector2 position)
	{
		if ((position - Position).sqrMagnitude <= RadiusSqr) {
			return true;
		}
		return false;
	}
	
	public bool Contains(Node node)
	{
		// True only if the other circle lies wholly inside this one, touching allowed.
		if ((node.Position - Position).magnitude + node.Radius <= Radius) {
			return true;
		}
		return false;
	}
	
	public bool Intersects(Node pNode)
	{
		// True when the two circles overlap or touch.
		if ((pNode.Position - Position).magnitude <= (pNode.Radius + Radius)) {
			return true;
		}
		return false;
	}
	
	private float sqr(float x)
	{
		return x * x;
	}

	private void swap(ref float a, ref float b) {
		float temp = a;
		a = b;
		b = temp;
	}
	
	/// <summary>
	/// Subtracting the two circle equations gives a line y = k - C·x, which is put back into this
	/// circle to get A·x² + B·x + D = 0. When both centres share y, x and y are swapped first so
	/// the division is not by zero, then swapped back. For example, circles of radius 5 at (0,0)
	/// and (0,6) give k 3, C 0, D -16 and roots 8, so the chord runs from (-4,3) to (4,3). A single
	/// touch point, or no overlap where the root is NaN, returns null.
	/// </summary>
	public Edge ComputeIntersection(Node pNode)
	{
		uint R = RadiusSqr;
		uint r = pNode.RadiusSqr;

		float x_a = Position.x;
		float y_a = Position.y;
		float x_b = pNode.Position.x;
		float y_b = pNode.Position.y;

		bool swapCoords = false;
		if (y_b == y_a) {
			swapCoords = true;
			swap(ref x_a, ref y_a);
			swap(ref x_b, ref y_b);
		}

		float k = (((float)r-(float)R)-sqr(x_b)+sqr(x_a)-sqr(y_b)+sqr(y_a)) / (2*(y_a-y_b));
		float C = (x_a-x_b)/(y_a-y_b);
		
		float A = sqr(C) + 1;
		float B = (2*y_a-2*k)*C-2*x_a;
		float D = sqr(x_a)+sqr(y_a)+sqr(k)-R-2*y_a*k;
		float roots = Mathf.Sqrt(sqr(B)-4*A*D);
		if (roots > 0) {
			float x1 = (-B-roots)/(2*A);
			float x2 = (-B+roots)/(2*A);
			
			float y1 = k - x1*C;
			float y2 = k - x2*C;

			if (swapCoords) {
				swap(ref x1, ref y1);
				swap(ref x2, ref y2);
			}

			Vector2 v1 = new Vector2(x1, y1);
			Vector2 v2 = new Vector2(x2, y2);
			
			return new Edge(v1, v2, this, pNode);
		}

		return null;
	}
	
	public void AddEdge(Edge edge) {
		Edges.Add(edge);
	}
	
	public Edge CommonEdge(Node node)
	{
		// Edges are matched by reference, and the first one shared with the other node is
		// returned, or null if none.
		for (int i = 0; i < Edges.Count; i++) {
			if (node.Edges.Contains(Edges[i])) {
				return Edges[i];
			}
		}
		return null;
	}
	
	public void RemoveEdge(Edge edge) {
		Edges.Remove(edge);
	}
}
