/*
 * Represents one cell of a path-finding grid and keeps its A* working values. It holds the cell's
 * index, world position, grid coordinate and the Block that decides whether the cell is passable.
 * Adjacency is worked out from index arithmetic and checked against the Grid's node dictionary.
 * The search classes write GValue, HValue, FValue and ParentNode during each run and read them
 * back to build the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class Node
{
    public int Index { get; private set; }

    public Vector2 Position { get; private set; }
    public Vector2 Coordinate { get; private set; }

    public Block Block;
    public bool IsBlocked { get { return Block.IsBlocked; } }

    public int GValue { get; set; }
    public int HValue { get; set; }
    public int FValue { get; set; }

    public Node ParentNode { get; set; }

    public Node(int index, Vector2 position, Vector2 coordinate, Block inBlock)
    {
        Index = index;
        Position = position;
        Coordinate = coordinate;     
        this.Block = inBlock;
    }

    /// <summary>
    /// A blocked node returns an empty list, so searches never step out of a blocked cell. The
    /// candidate neighbours are the indices one away and GridHeight away. Each candidate must pass
    /// Grid.IsSameRowOrColumn, exist in Grid.Nodes and not be blocked.
    /// </summary>
    public List<Node> GetAdjacentNodes(Grid inGrid)
    {
        List<Node> nodes = new List<Node>();

        if (IsBlocked)
        {
            return nodes;
        }

        AddConnectionNode(inGrid, Index + 1, nodes);
        AddConnectionNode(inGrid, Index - 1, nodes);
        AddConnectionNode(inGrid, Index + inGrid.GridHeight, nodes);
        AddConnectionNode(inGrid, Index - inGrid.GridHeight, nodes);

        return nodes;
    }

    private void AddConnectionNode(Grid inGrid, int inIndex, List<Node> inList)
    {
        Node node;
        if (inGrid.IsSameRowOrColumn(Index, inIndex) &&
            inGrid.Nodes.TryGetValue(inIndex, out node) &&
            !node.IsBlocked)
        {
            inList.Add(node);
        }
    }

    /// <summary>
    /// Gives the Manhattan distance between grid coordinates, rounded to an int. For example, (1,2)
    /// to (4,0) gives 3 + 2 = 5.
    /// </summary>
    public int Distance(Node otherNode)
    {
        return Mathf.RoundToInt(Mathf.Abs(Coordinate.x - otherNode.Coordinate.x) + Mathf.Abs(Coordinate.y - otherNode.Coordinate.y));
    }

    /// <summary>
    /// Only orthogonal neighbours count, and the float coordinates are compared exactly. Diagonal
    /// cells and the node itself give false.
    /// </summary>
    public bool IsNeighbor(Node otherNode)
    {
        if (Coordinate.x == otherNode.Coordinate.x)
        {
            if (Mathf.Abs(Coordinate.y - otherNode.Coordinate.y) == 1.0f)
                return true;
        }

        if (Coordinate.y == otherNode.Coordinate.y)
        {
            if (Mathf.Abs(Coordinate.x - otherNode.Coordinate.x) == 1.0f)
                return true;
        }

        return false;
    }
}
