using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over the circles of a Graph: from the circle holding the start to the circle holding the
/// end, through the edges where circles overlap. The edge list runs from the end back to the
/// start.
/// </summary>
public class AStar
{
    Graph mGraph;
    List<Edge> mEdges = new List<Edge>();

    public AStar(Graph graph)
    {
        mGraph = graph;
    }

    /// <summary>
    /// False when either end lies outside the walkable circles, or no chain of circles joins them.
    /// </summary>
    public bool Compute(Vector2 start, Vector2 end)
    {
        mEdges.Clear();
        Node from = mGraph.CloserNode(start);
        Node to = mGraph.CloserNode(end);
        if (from == null || to == null)
        {
            return false;
        }

        Dictionary<Node, float> cost = new Dictionary<Node, float> { { from, 0 } };
        Dictionary<Node, Edge> cameBy = new Dictionary<Node, Edge>();
        HashSet<Node> closed = new HashSet<Node>();
        List<Node> open = new List<Node> { from };

        while (open.Count > 0)
        {
            Node current = open[0];
            float best = cost[current] + Vector2.Distance(current.Position, to.Position);
            foreach (Node n in open)
            {
                float f = cost[n] + Vector2.Distance(n.Position, to.Position);
                if (f < best)
                {
                    best = f;
                    current = n;
                }
            }

            if (current == to)
            {
                for (Node n = to; n != from; )
                {
                    Edge edge = cameBy[n];
                    mEdges.Add(edge);
                    n = edge.Node1 == n ? edge.Node2 : edge.Node1;
                }
                return true;
            }

            open.Remove(current);
            closed.Add(current);
            foreach (Edge edge in current.Edges)
            {
                Node next = edge.Node1 == current ? edge.Node2 : edge.Node1;
                if (closed.Contains(next))
                {
                    continue;
                }

                float g = cost[current] + Vector2.Distance(current.Position, next.Position);
                float known;
                if (!cost.TryGetValue(next, out known) || g < known)
                {
                    cost[next] = g;
                    cameBy[next] = edge;
                    if (!open.Contains(next))
                    {
                        open.Add(next);
                    }
                }
            }
        }
        return false;
    }

    public List<Edge> GetEdgeList()
    {
        return mEdges;
    }
}
