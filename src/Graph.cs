/*
 * Builds a graph of overlapping circles and answers whether points and straight segments lie in
 * the area they cover. The constructor adds each input circle unless its centre is already
 * covered. It links overlapping circles through the Edge that ComputeIntersection returns, when it
 * returns one, and indexes the centres in a KD-tree. It then labels connected groups, keeps only
 * the largest, rebuilds the tree and trims crossing edges around each circle. All the queries
 * start from the tree's nearest centre and then walk edge lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Graph
{
    public List<Node> mNodes = new List<Node>();
    public List<Edge> mEdges = new List<Edge>();
    private KDTree mNodeTree;
    /// <summary>
    /// Label of the group with the most circles, set by ComputeComposantes; labels start at 1, so 0
    /// on a node means it has no label yet.
    /// </summary>
    private uint mMainComposante;
    public uint Size;

    public Graph(List<Node> nodes, uint size)
    {
        mNodeTree = new KDTree();
        for (int i = 0; i < nodes.Count; i++)
        {
            var oldNode = nodes[i];
            // The Id equals the node's index in mNodes when it is added; KeepOnlyMainComposante
            // removes nodes without renumbering, which is why GetNode searches by Id instead of
            // indexing.
            var newNode = new Node(oldNode.Position, oldNode.Radius, (uint)mNodes.Count);
            // A circle whose centre already lies in the nearest kept circle or one of its
            // neighbours is dropped before being added to the tree.
            if (IsInFreeSpace(newNode.Position))
            {
                continue;
            }
            for (int j = 0; j < mNodes.Count; j++)
            {
                var otherNode = mNodes[j];
                // Tests against every circle kept so far; each overlapping pair gets one shared
                // Edge stored on both nodes and in mEdges.
                if (newNode.Intersects(otherNode))
                {
                    var intersection = newNode.ComputeIntersection(otherNode);
                    if (intersection != null)
                    {
                        intersection.Id = (uint)mEdges.Count;
                        mEdges.Add(intersection);
                        newNode.AddEdge(intersection);
                        otherNode.AddEdge(intersection);
                    }
                }
            }
            mNodes.Add(newNode);
            float[] pos = { newNode.Position.x, newNode.Position.y };
            mNodeTree.Add(pos, newNode.Id, newNode.Radius);
        }
        // Order matters: labels must exist before filtering, and edges are trimmed only on the
        // circles that survive.
        ComputeComposantes();
        KeepOnlyMainComposante();
        CutEdges();
    }

    private Node GetNode(uint nodeId)
    {
        return mNodes.Find(x => x.Id == nodeId);
    }
    public bool IsInFreeSpace(Vector2 position)
    {
        float[] pos = { position.x, position.y };
        // Only the circle with the nearest centre and its direct neighbours are tested, so a point
        // covered only by a circle further along the graph is reported as not covered.
        var nearest = mNodeTree.FindNearest(pos);
        if (nearest != null)
        {
            var node = GetNode(nearest.NodeId);
            if (node.Contains(position))
            {
                return true;
            }
            for (int i = 0; i < node.Edges.Count; i++)
            {
                var edge = node.Edges[i];
                var other = edge.Node1 == node ? edge.Node2 : edge.Node1;
                if (other.Contains(position))
                {
                    return true;
                }
            }
        }
        return false;
    }
    public Node CloserNode(Vector2 position)
    {
        float[] pos = { position.x, position.y };
        var nearest = mNodeTree.FindNearest(pos);
        if (nearest == null)
        {
            return null;
        }
        var node = GetNode(nearest.NodeId);
        // A circle with no edges can only match itself, so it is returned only if it contains the
        // point.
        if (node.Edges.Count == 0)
        {
            return node.Contains(position) ? node : null;
        }
        // Fast path: a point inside the nearest circle and inside its polygon needs no search.
        if (node.Contains(position) && node.IsInsidePolygon(position))
        {
            return node;
        }
        // Depth-first walk over neighbours that contain the point. The first whose polygon also
        // contains it is returned at once; otherwise each containing circle reached is collected,
        // and the start circle only if it contains the point.
        Stack<Node> stack = new Stack<Node>();
        Stack<Node> acceptedNodes = new Stack<Node>();
        stack.Push(node);
        while (stack.Count > 0)
        {
            var current = stack.Pop();
            if (current != node || current.Contains(position))
            {
                acceptedNodes.Push(current);
            }

            for (int i = 0; i < current.Edges.Count; i++)
            {
                var edge = current.Edges[i];
                var other = edge.Node1 == current ? edge.Node2 : edge.Node1;
                if (other.Contains(position))
                {
                    if (other.IsInsidePolygon(position))
                    {
                        return other;
                    }

                    if (!acceptedNodes.Contains(other))
                    {
                        stack.Push(other);
                    }
                }
            }
        }

        if (acceptedNodes.Count == 0)
        {
            return null;
        }

        // Picks the collected circle with the smallest squared centre distance; for a point at
        // (0,0) and centres (3,4) and (1,1), that is 25 against 2, so (1,1) wins.
        var nearestNode = acceptedNodes.Pop();
        float nearestDist = (position - nearestNode.Position).sqrMagnitude;
        while (acceptedNodes.Count > 0)
        {
            var current = acceptedNodes.Pop();
            float dist = (position - current.Position).sqrMagnitude;
            if (dist < nearestDist)
            {
                nearestDist = dist;
                nearestNode = current;
            }
        }

        return nearestNode;
    }

    public bool SegmentIsInfreeSpace(Vector2 start, Vector2 end)
    {
        var segment = new Segment(start, end);
        var startNode = CloserNode(start);
        var endNode = CloserNode(end);
        // Both ends must fall in circles of the same group, otherwise no chain of edges can join
        // them.
        if (startNode == null || endNode == null || startNode.Composante != endNode.Composante)
        {
            return false;
        }
        if (startNode == endNode)
        {
            return true;
        }
        // Greedy walk: at each circle it takes the first unused edge with a non-negative result
        // from Segment.Intersects and moves to that edge's other circle, succeeding on reaching
        // the end circle. There is no backtracking, so it fails as soon as a circle offers no such
        // edge.
        var current = startNode;
        var usedEdges = new List<Edge>();
        while (current != null)
        {
            Edge acceptedEdge = null;
            for (int i = 0; i < current.Edges.Count; i++)
            {
                var edge = current.Edges[i];
                if (usedEdges.Contains(edge))
                {
                    continue;
                }
                if (segment.Intersects(edge) >= 0)
                {
                    acceptedEdge = edge;
                    usedEdges.Add(acceptedEdge);
                    break;
                }
            }
            if (acceptedEdge == null)
            {
                return false;
            }
            current = acceptedEdge.Node1 == current ? acceptedEdge.Node2 : acceptedEdge.Node1;
            if (current == endNode)
            {
                return true;
            }
        }
        return false;
    }

    private void ComputeComposantes()
    {
        uint composanteId = 1;
        uint composanteCount = 0;
        uint maxComposanteCount = 0;
        Stack<Node> stack = new Stack<Node>();
        // Flood fill from each still unlabelled circle; each pass gives one group a new label and
        // counts its circles.
        for (int i = 0; i < mNodes.Count; i++)
        {
            if (mNodes[i].Composante != 0)
            {
                continue;
            }
            stack.Push(mNodes[i]);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                // A circle of a cycle is pushed by each of its neighbours; it counts once.
                if (current.Composante != 0)
                {
                    continue;
                }
                composanteCount++;
                current.Composante = composanteId;
                for (int j = 0; j < current.Edges.Count; j++)
                {
                    var edge = current.Edges[j];
                    var other = edge.Node1 == current ? edge.Node2 : edge.Node1;
                    if (other.Composante == 0)
                    {
                        stack.Push(other);
                    }
                }
            }
            // The strict comparison keeps the earlier group when two have the same size; with no
            // nodes, mMainComposante stays 0.
            if (composanteCount > maxComposanteCount)
            {
                mMainComposante = composanteId;
                maxComposanteCount = composanteCount;
            }
            composanteCount = 0;
            composanteId++;
        }
    }

    private void KeepOnlyMainComposante()
    {
        // Walks backwards so RemoveAt does not shift the circles still to be visited.
        for (int i = mNodes.Count - 1; i >= 0; i--)
        {
            var node = mNodes[i];
            if (node.Composante != mMainComposante)
            {
                // Edges of a dropped circle join only circles of its own group, so no kept circle
                // points at an edge removed here.
                for (int j = 0; j < node.Edges.Count; j++)
                {
                    var edge = node.Edges[j];
                    if (mEdges.Contains(edge))
                    {
                        mEdges.Remove(edge);
                    }
                }
                mNodes.RemoveAt(i);
            }
        }
        // The tree is built anew so that the nearest search finds only the circles kept.
        mNodeTree = new KDTree();
        for (int i = 0; i < mNodes.Count; i++)
        {
            float[] pos = { mNodes[i].Position.x, mNodes[i].Position.y };
            mNodeTree.Add(pos, mNodes[i].Id, mNodes[i].Radius);
        }
    }

    private void CutEdges()
    {
        // For each circle, every ordered pair of its edges is tested. When two cross (a positive
        // result), each edge's endpoint lying across the other edge from the circle centre moves
        // to the crossing point, and its midpoint M is recomputed.
        for (int i = 0; i < mNodes.Count; i++)
        {
            for (int j = 0; j < mNodes[i].Edges.Count; j++)
            {
                var edge = mNodes[i].Edges[j];
                for (int k = 0; k < mNodes[i].Edges.Count; k++)
                {
                    if (k == j)
                    {
                        continue;
                    }
                    var other = mNodes[i].Edges[k];
                    Vector2 intersection;
                    if (edge.Intersects(other, out intersection) > 0)
                    {
                        if (edge.Intersects(new Segment(other.A, mNodes[i].Position)) > 0)
                        {
                            other.A = intersection;
                        }
                        else if (edge.Intersects(new Segment(other.B, mNodes[i].Position)) > 0)
                        {
                            other.B = intersection;
                        }
                        other.M = (other.A + other.B) / 2.0f;
                        if (other.Intersects(new Segment(edge.A, mNodes[i].Position)) > 0)
                        {
                            edge.A = intersection;
                        }
                        else if (other.Intersects(new Segment(edge.B, mNodes[i].Position)) > 0)
                        {
                            edge.B = intersection;
                        }
                        edge.M = (edge.A + edge.B) / 2.0f;
                    }
                }
            }
        }
    }
}
