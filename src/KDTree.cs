using System.Collections.Generic;

/// <summary>
/// A 2-d tree of the pathfinding circles, by centre, for the nearest centre to a point.
/// </summary>
public class KDTree
{
    public class Entry
    {
        public float[] Position;
        public uint NodeId;
        public uint Radius;
        public Entry Left;
        public Entry Right;
    }

    Entry mRoot;

    public void Add(float[] position, uint nodeId, uint radius)
    {
        Entry entry = new Entry { Position = position, NodeId = nodeId, Radius = radius };
        if (mRoot == null)
        {
            mRoot = entry;
            return;
        }

        Entry current = mRoot;
        for (int depth = 0; ; depth++)
        {
            int axis = depth % 2;
            if (position[axis] < current.Position[axis])
            {
                if (current.Left == null)
                {
                    current.Left = entry;
                    return;
                }
                current = current.Left;
            }
            else
            {
                if (current.Right == null)
                {
                    current.Right = entry;
                    return;
                }
                current = current.Right;
            }
        }
    }

    /// <summary>
    /// The entry whose centre is nearest, or null when the tree is empty.
    /// </summary>
    public Entry FindNearest(float[] position)
    {
        Entry best = null;
        float bestDistance = float.MaxValue;
        Search(mRoot, position, 0, ref best, ref bestDistance);
        return best;
    }

    static void Search(Entry entry, float[] position, int depth, ref Entry best, ref float bestDistance)
    {
        if (entry == null)
        {
            return;
        }

        float dx = entry.Position[0] - position[0], dy = entry.Position[1] - position[1];
        float distance = dx * dx + dy * dy;
        if (distance < bestDistance)
        {
            bestDistance = distance;
            best = entry;
        }

        int axis = depth % 2;
        float diff = position[axis] - entry.Position[axis];
        Entry near = diff < 0 ? entry.Left : entry.Right;
        Entry far = diff < 0 ? entry.Right : entry.Left;
        Search(near, position, depth + 1, ref best, ref bestDistance);
        // The other side can hold a nearer centre only within the splitting distance.
        if (diff * diff < bestDistance)
        {
            Search(far, position, depth + 1, ref best, ref bestDistance);
        }
    }
}
