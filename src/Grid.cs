/*
 * Nodes are spaced one diameter apart from x = startX and z = 0, and each is marked unwalkable
 * when a sphere of nodeRadius there overlaps the unwalkable layers. CreateGrid sets the sizes and
 * the array that every other member reads, so it has to run first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One node a tile over the level, for PathFinding. Node [0,0] is centred at (x, 0, 0).
/// </summary>
public class Grid : MonoBehaviour {

	public LayerMask unwalkableMask;
	public Vector2 gridWorldSize;
	public float nodeRadius;
	public Node[,] grid;

	float nodeDiameter;
	int gridSizeX, gridSizeY;
	float startX;

	public int MaxSize {
		get {
			return gridSizeX * gridSizeY;
		}
	}

	public void CreateGrid(float x) {
		startX = x;
		nodeDiameter = nodeRadius * 2;
		// A world size of 30 with radius 1.5 gives RoundToInt(30 / 3) = 10 nodes.
		gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
		gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);
		grid = new Node[gridSizeX, gridSizeY];

		for (int i = 0; i < gridSizeX; i++) {
			for (int j = 0; j < gridSizeY; j++) {
				Vector3 worldPoint = new Vector3(startX + i * nodeDiameter, 0, j * nodeDiameter);
				bool walkable = !Physics.CheckSphere(worldPoint, nodeRadius, unwalkableMask);
				grid[i, j] = new Node(walkable, worldPoint, i, j);
			}
		}
	}

	/// <summary>
	/// Up to eight neighbours, diagonals included; edge nodes get fewer.
	/// </summary>
	public List<Node> GetNeighbours(Node node) {
		List<Node> neighbours = new List<Node>();

		for (int x = -1; x <= 1; x++) {
			for (int y = -1; y <= 1; y++) {
				if (x == 0 && y == 0) {
					continue;
				}
				int checkX = node.gridX + x;
				int checkY = node.gridY + y;
				if (checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY) {
					neighbours.Add(grid[checkX, checkY]);
				}
			}
		}
		return neighbours;
	}

	/// <summary>
	/// The nearest node, clamped to the grid for points outside it.
	/// </summary>
	public Node NodeFromWorldPoint(Vector3 worldPosition) {
		int x = Mathf.Clamp(Mathf.RoundToInt((worldPosition.x - startX) / nodeDiameter), 0, gridSizeX - 1);
		// z gets no offset, since the grid starts at z = 0.
		int y = Mathf.Clamp(Mathf.RoundToInt(worldPosition.z / nodeDiameter), 0, gridSizeY - 1);
		return grid[x, y];
	}
}
