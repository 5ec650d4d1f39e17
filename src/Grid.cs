/*
 * Stores path nodes for a grid of fixed height, indexed as x times GridHeight plus y, and answers
 * neighbour and distance queries on them. GetNearestNonBlockedNode checks the four neighbours of a
 * target and picks the open one nearest the current node by row plus column distance.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid
{
	public Grid(int height)
	{
		Nodes = new Dictionary<int , Node>();
		GridHeight = height;
	}
	
	public int GridHeight {get; private set;}
	
	public Dictionary<int, Node> Nodes {get; private set;}

	public void Clear()//中斷關卡需清除
	{
		Nodes.Clear();
	}
	
	public Node GetNode(int inIndex)
	{
		Node result = null;
		Nodes.TryGetValue(inIndex , out result);
		return result;

	}

	public int GetIndex(Vector2 inLocation)
	{
		// With height 5, location (3, 2) gives 3*5+2 = 17; AddNode reverses this to (17/5, 17%5).
		return (int)inLocation.x * GridHeight + (int)inLocation.y ;
	}
	
	public Node AddNode(int index, Vector2 position, Block inBlock)
	{
		Vector2 tLocate = new Vector2(index / GridHeight, index % GridHeight);
		Node tNode = new Node(index, position, tLocate , inBlock);
		// Dictionary.Add throws if the index is already present.
		Nodes.Add(index, tNode);
		return tNode ;
	}

	public void RemoveNode(int index)
	{
		Nodes.Remove(index);
	}

	public Node GetNearestNonBlockedNode(int currentNode, int targetNode)
	{
		int nearestDistance = 999999;
		int nearestNode = -1;

		//Right
		int nodeB =  targetNode + 1;
		// The same-row-or-column check stops wrap-around: with height 5, target 4 plus 1 is 5,
		// which lies in another column and another row, so it is rejected.
		if (Nodes.ContainsKey(nodeB) && !Nodes[nodeB].IsBlocked && !Nodes[nodeB].Block.Mist && IsSameRowOrColumn(targetNode, nodeB))
		{
			int distance = GetDistance(currentNode, nodeB);
			// Strict less-than keeps the first neighbour found on ties, in the order right, left,
			// up, down.
			if (distance < nearestDistance)
			{
				nearestNode = nodeB;
				nearestDistance = distance;
			}
		}

		//Left
		nodeB =  targetNode - 1;
		if (Nodes.ContainsKey(nodeB) && !Nodes[nodeB].IsBlocked && !Nodes[nodeB].Block.Mist && IsSameRowOrColumn(targetNode, nodeB))
		{
			int distance = GetDistance(currentNode, nodeB);
			if (distance < nearestDistance)
			{
				nearestNode = nodeB;
				nearestDistance = distance;
			}
		}

		//Up
		nodeB = targetNode + GridHeight;
		if (Nodes.ContainsKey(nodeB) && !Nodes[nodeB].IsBlocked && !Nodes[nodeB].Block.Mist && IsSameRowOrColumn(targetNode, nodeB))
		{
			int distance = GetDistance(currentNode, nodeB);
			if (distance < nearestDistance)
			{
				nearestNode = nodeB;
				nearestDistance = distance;
			}
		}

		//Down
		nodeB = targetNode - GridHeight;
		if (Nodes.ContainsKey(nodeB) && !Nodes[nodeB].IsBlocked && !Nodes[nodeB].Block.Mist && IsSameRowOrColumn(targetNode, nodeB))
		{
			int distance = GetDistance(currentNode, nodeB);
			if (distance < nearestDistance)
			{
				nearestNode = nodeB;
				nearestDistance = distance;
			}
		}

		// Null when no neighbour is present, open and free of mist.
		return nearestNode == -1 ? null : Nodes[nearestNode];
	}

	private int GetDistance(int nodeA, int nodeB)
	{
		int rowA = nodeA  / GridHeight;
		int rowB = nodeB / GridHeight;
		int columnA = nodeA % GridHeight;
		int columnB = nodeB % GridHeight;

		return Mathf.Abs(rowA - rowB) + Mathf.Abs(columnA - columnB);
	}

	public bool IsConnected(int nodeA, int nodeB)
	{
		if (!Nodes.ContainsKey(nodeB) || Nodes[nodeA].IsBlocked || Nodes[nodeB].IsBlocked)
			return false;

		// Checks only that both nodes are open and share a row or column, not that they are
		// adjacent.
		return true && IsSameRowOrColumn(nodeA, nodeB);

	}

	public bool IsSameRowOrColumn(int nodeA, int nodeB)
	{
		return (nodeA  / GridHeight == nodeB / GridHeight || nodeA % GridHeight == nodeB % GridHeight);
	}
}
