/*
 * Finds a path between two world positions with A* over the Grid component on the same object and
 * hands the result to the PathRequestManager. StartFindPath runs the search as a coroutine.
 * RetracePath and SimplifyPath turn the parent links into start-to-end waypoints placed where the
 * direction changes, and GetDistance supplies both the step cost and the heuristic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PathFinding : MonoBehaviour {

	PathRequestManager requestManager;

	Grid grid;
	void Awake() {
		requestManager = GetComponent<PathRequestManager> ();
		grid = GetComponent<Grid> ();

	}

	public void StartFindPath(Vector3 startPos, Vector3 targetPos) {
		StartCoroutine (FindPath (startPos, targetPos));
	}

	IEnumerator FindPath(Vector3 startPos, Vector3 targetPos) {
		Vector3[] waypoints = new Vector3[0];
		bool pathSuccess = false;

		Node startNode = grid.NodeFromWorldPoint (startPos);
		Node targetNode = grid.NodeFromWorldPoint (targetPos);


		//if startnode is not walkable, check around this node
		if (!startNode.walkable) {
			// Takes the first walkable node in the 3 by 3 neighbourhood, scanned column by column.
			// The break leaves only the inner loop, and the outer condition stops the scan. If
			// none is walkable, the search below is skipped.
			for (int x = -1; x <= 1 && !startNode.walkable; x++) {
				for (int y = -1; y <= 1; y++) {
					
					int checkX = x + startNode.gridX;
					int checkY = y + startNode.gridY;
					if (checkX >= 0 && checkX < grid.grid.GetLength(0) && checkY >= 0 && checkY < grid.grid.GetLength(1) && grid.grid[checkX, checkY].walkable) {
						startNode = grid.grid [checkX, checkY];
						break;
					}
				}
			}
		}

		//if targetnode is not walkable, check around this node
		if (!targetNode.walkable) {
			for (int x = -1; x <= 1 && !targetNode.walkable; x++) {
				for (int y = -1; y <= 1; y++) {

					int checkX = x + targetNode.gridX;
					int checkY = y + targetNode.gridY;
					if (checkX >= 0 && checkX < grid.grid.GetLength(0) && checkY >= 0 && checkY < grid.grid.GetLength(1) && grid.grid[checkX, checkY].walkable) {
						targetNode = grid.grid [checkX, checkY];
						break;
					}
				}
			}
		}



		if (startNode.walkable && targetNode.walkable) {
			
			// The open set is a heap bounded by grid.MaxSize, and each node is closed when taken
			// from it. The loop stops the first time the target is removed.
			Heap<Node> openSet = new Heap<Node> (grid.MaxSize);
			HashSet<Node> closedSet = new HashSet<Node> ();
			openSet.Add (startNode);

			while (openSet.Count > 0) {
				Node currentNode = openSet.RemoveFirst ();

				closedSet.Add (currentNode);

				if (currentNode == targetNode) {
					pathSuccess = true;
					break;
				}

				foreach (Node neighbour in grid.GetNeighbours(currentNode)) {
					if (!neighbour.walkable || closedSet.Contains (neighbour)) {
						continue;
					}
					int newMovementCostToNeighbour = currentNode.gCost + GetDistance (currentNode, neighbour);
					// A neighbour is updated when this route is cheaper or it is not yet open. An
					// open neighbour is re-sorted in the heap with UpdateItem.
					if (newMovementCostToNeighbour < neighbour.gCost || !openSet.Contains (neighbour)) {
						neighbour.gCost = newMovementCostToNeighbour;
						neighbour.hCost = GetDistance (neighbour, targetNode);
						neighbour.parent = currentNode;

						if (!openSet.Contains (neighbour)) {
							openSet.Add (neighbour);
						} else {
							openSet.UpdateItem (neighbour);	
						}

					}

				}


			}
		}
		// The result is reported one frame later. On failure the waypoint array stays empty and
		// pathSuccess is false.
		yield return null;
		if (pathSuccess) {
			waypoints = RetracePath (startNode, targetNode);
		}
		requestManager.FinishedProcessingPath (waypoints, pathSuccess);

	}

	/// <summary>
	/// Walks the parent links back from the end to the start, so that SimplifyPath sees the first
	/// step too. The start node itself never becomes a waypoint.
	/// </summary>
	Vector3[] RetracePath(Node startNode, Node endNode) {
		List<Node> path = new List<Node> ();
		Node currentNode = endNode;

		while(currentNode != startNode) {
			path.Add (currentNode);
			currentNode = currentNode.parent;
		}
		path.Add (startNode);

		Vector3[] waypoints = SimplifyPath (path);
		// SimplifyPath works end-first, so the array is reversed into walking order.
		Array.Reverse (waypoints);
		return waypoints;

	}

	/// <summary>
	/// Adds path[i-1] whenever the step to path[i] changes direction, so with two or more nodes the
	/// end node is the first entry. For end (3,0), (2,0), (1,0), start (0,0), only (3,0) is kept. A
	/// one-node path yields no waypoints.
	/// </summary>
	Vector3[] SimplifyPath(List<Node> path) {
		List<Vector3> waypoints = new List<Vector3> ();
		Vector2 directionOld = Vector3.zero;

		for (int i = 1; i < path.Count; i++) {
			Vector2 directionNew = new Vector2 (path [i-1].gridX - path [i].gridX, path [i-1].gridY - path [i].gridY);

			if (directionNew != directionOld) {
				waypoints.Add (path [i-1].worldPosition);
			}
			directionOld = directionNew;
		}
		return waypoints.ToArray ();

	}

	/// <summary>
	/// Costs 14 per diagonal step and 10 per straight step, about ten times the Euclidean lengths.
	/// For a gap of 5 in x and 2 in y: 14*2 + 10*3 = 58.
	/// </summary>
	int GetDistance(Node nodeA, Node nodeB) {
		int dstX = Mathf.Abs (nodeA.gridX - nodeB.gridX);
		int dstY = Mathf.Abs (nodeA.gridY - nodeB.gridY);

		if (dstX > dstY) {
			return 14 * dstY + 10*(dstX-dstY);
		}
		return 14 * dstX + 10 * (dstY - dstX);

	}
}
