/*
 * Provides three grid searches over Grid.Nodes, and all of them report results through
 * Node.ParentNode. AStar searches from start to end and returns the node chain from end back to
 * start. BFS sets every reachable node's parent one step closer to a start node. SearchAllPaths
 * enumerates every simple path depth-first into a length-sorted static list and can draw one path
 * with tagged cubes. Each search clears its static collections and the node parents before it
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinder
{
    public class AStar
    {
        /// <summary>
        /// These sets are static and cleared at the start of each Search, so every call reuses the
        /// same storage.
        /// </summary>
        static HashSet<Node> sOpenList = new HashSet<Node>();
        static HashSet<Node> sClosedList = new HashSet<Node>();

        /// <summary>
        /// If end is never reached, or end equals start, end keeps a null parent and the returned
        /// list is empty.
        /// </summary>
        public static List<Node> FindPath(Grid grid, int start, int end)
        {
            Search(grid, start, end);
            List<Node> path = new List<Node>();
            GetParentNode(grid.Nodes[end], ref path);

            ShowPath(grid.Nodes[end]);

            return path;
        }

        /// <summary>
        /// The first call adds the end node, and each step adds one parent. For example, the chain
        /// end←b←start gives [end, b, start].
        /// </summary>
        public static void GetParentNode(Node node, ref List<Node> path)
        {
            if (node.ParentNode != null)
            {
                if (path.Count == 0)
                    path.Add(node);
                    
                path.Add(node.ParentNode);
                GetParentNode(node.ParentNode, ref path);
            }
        }

        public static void Search(Grid grid, int start, int end)
        {
            foreach (Node node in grid.Nodes.Values)
            {
                // Parents are the output of the search, so stale links from a previous run must be
                // cleared first.
                node.ParentNode = null;
            }

            sOpenList.Clear();
            sClosedList.Clear();

            sOpenList.Add(grid.Nodes[start]);
            while (sOpenList.Count > 0)
            {
                Node node = getNodeFromOpenList();
                sOpenList.Remove(node);

                sClosedList.Add(node);

                List<Node> nodes = node.GetAdjacentNodes(grid);
                foreach (var adjNode in nodes)
                {
                    if (sClosedList.Contains(adjNode))
                        continue;

                    if (!sOpenList.Contains(adjNode))
                    {
                        adjNode.ParentNode = node;
                      
                        // The search returns as soon as end is discovered, so the path runs
                        // through the node being expanded at that moment.
                        if (adjNode.Index == end)
                            return;

                        // Neighbours of start get G = 1 and every further step adds one, so G
                        // counts steps from start.
                        adjNode.GValue = (node.Index == start) ? 1 : node.GValue + 1;
                        adjNode.HValue = CalculateDistanceToGoal(grid.GridHeight, end, adjNode);
                        adjNode.FValue = adjNode.GValue + adjNode.HValue;
                        sOpenList.Add(adjNode);
                    }
                    else if (adjNode.GValue > node.GValue + 1)
                    {
                        adjNode.ParentNode = node;
                        adjNode.GValue = node.GValue + 1;
                        adjNode.HValue = CalculateDistanceToGoal(grid.GridHeight, end, adjNode);
                        adjNode.FValue = adjNode.GValue + adjNode.HValue;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the open set for the lowest F. Because of the &lt;=, a tie goes to whichever node
        /// comes later in HashSet enumeration order.
        /// </summary>
        private static Node getNodeFromOpenList()
        {
            Node currNode = null;
            foreach (Node node in sOpenList)
            {
                if (currNode == null || node.FValue <= currNode.FValue)
                    currNode = node;
            }

            return currNode;
        }

        /// <summary>
        /// Splits the index into a quotient and a remainder by the size passed in, then sums their
        /// differences. For example, with size 5, node 7 and goal 13: |1−2| + |2−3| = 2.
        /// </summary>
        private static int CalculateDistanceToGoal(int gridWidth, int goal, Node node)
        {
            int value = 0;
            value += Mathf.Abs(node.Index / gridWidth - goal / gridWidth);
            value += Mathf.Abs(node.Index % gridWidth - goal % gridWidth);

            return value;
        }

        private static void ShowPath(Node node)
        {
            if (node.ParentNode != null)
            {
                ShowPath(node.ParentNode);
            }

        }
    }

    public class BFS
    {
        static Queue<Node> sQueue = new Queue<Node>();
        static HashSet<int> sVisited = new HashSet<int>();

        /// <summary>
        /// A node is marked visited when it is queued, so it gets exactly one parent: the first
        /// node to reach it. That produces a fewest-steps tree rooted at startNode, whose own
        /// parent stays null.
        /// </summary>
        public static void Search(Grid grid, Node startNode)
        {
            foreach (Node node in grid.Nodes.Values)
            {
                node.ParentNode = null;
            }

            sQueue.Clear();
            sVisited.Clear();

            sQueue.Enqueue(startNode);
            while (sQueue.Count > 0)
            {
                Node node = sQueue.Dequeue();
                sVisited.Add(node.Index);
                List<Node> nodes = grid.Nodes[node.Index].GetAdjacentNodes(grid);
                foreach (var adjNode in nodes)
                {
                    if (!sVisited.Contains(adjNode.Index))
                    {
                        adjNode.ParentNode = node;
                        sQueue.Enqueue(grid.Nodes[adjNode.Index]);
                        sVisited.Add(adjNode.Index);
                    }
                }
            }
        }
    }

    public class SearchAllPaths
    {
        /// <summary>
        /// Each path is a list of node indices from start to end, kept in ascending length order by
        /// AddPath.
        /// </summary>
        public static List<List<int>> Paths = new List<List<int>>();
        static List<Node> sNodes = null;

        public static void Search(Grid grid, int start, int end)
        {
            Paths.Clear();
            // ShowPath later looks up positions in this snapshot by node index.
            sNodes = new List<Node>(grid.Nodes.Values);
            float startTime = Time.realtimeSinceStartup;
            List<int> visited = new List<int>();
            visited.Add(start);
            SearchAll(grid, visited, end);

            Debug.LogWarning("Path finding done" );
            Debug.Log("Time spent: " + (Time.realtimeSinceStartup - startTime));
        }

        /// <summary>
        /// Backtracking depth-first search, where visited holds the current path. The first loop
        /// records a path when end is adjacent. The second loop extends through each other
        /// unvisited neighbour and removes it again after the recursive call returns.
        /// </summary>
        private static void SearchAll(Grid grid, List<int> visited, int end)
        {
            List<Node> nodes = grid.Nodes[visited[visited.Count - 1]].GetAdjacentNodes(grid);

            foreach (var adjNode in nodes)
            {
                if (visited.Contains(adjNode.Index))
                    continue;

                if (adjNode.Index == end)
                {
                    visited.Add(adjNode.Index);
                    AddPath(visited);
                    visited.RemoveAt(visited.Count - 1);
                    break;
                }
            }

            foreach (var adjNode in nodes)
            {
                if (visited.Contains(adjNode.Index) || adjNode.Index == end)
                    continue;

                visited.Add(adjNode.Index);
                SearchAll(grid, visited, end);
                visited.RemoveAt(visited.Count - 1);
            }
        }

        private static void AddPath(List<int> visited)
        {
            // The copy goes in before the first longer path, so paths of equal length keep their
            // discovery order. For example, lengths [3,5] plus a new path of length 4 give
            // [3,4,5].
            List<int> newPath = new List<int>(visited);

            for (int id = 0; id < Paths.Count; ++id)
            {
                if (Paths[id].Count > newPath.Count)
                {
                    Paths.Insert(id, newPath);
                    return;
                }
            }

            Paths.Add(newPath);
        }

        public static void ShowPath(int pathIndex)
        {
            if (Paths.Count <= 0)
                return;

            // Earlier cubes are removed first, so only one path is shown at a time.
            HidePath();
            List<int> path = Paths[pathIndex];

            for (int id = 0; id < path.Count; ++id)
            {
                GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                cube.tag = "Path";
                cube.layer = LayerMask.NameToLayer("TopView");
                cube.transform.localPosition = sNodes[path[id]].Position;
                // Grey shade rises from black at the start of the path. For example, a four-node
                // path uses shades 0, 0.25, 0.5 and 0.75.
                float c = id * 1.0f / path.Count;
                cube.GetComponent<Renderer>().material.SetColor("_Color", new Color(c, c, c));
            }
        }

        public static void HidePath()
        {
            // Removes only objects tagged "Path", which are the cubes created by ShowPath.
            GameObject[] cubes = GameObject.FindGameObjectsWithTag("Path");
            foreach (var c in cubes)
                GameObject.Destroy(c);
        }

        private static void PrintPath(List<int> visited)
        {
            string n = string.Empty;
            foreach (var i in visited)
            {
                n += i + ", ";
            }

            // Logs the index list at error level, with a trailing ", ".
            Debug.LogError("path = " + n);
        }
    }
}
