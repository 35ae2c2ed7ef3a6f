/*
 * Checks the level grid, A* path requests, the open-set heap, a guard's line of sight and the
 * gun's fire rate on small hand-built scenes. Level builds a 5 x 5 grid with walls in column 2,
 * and FindPath sends a request through PathRequestManager, then steps frames so the answer reaches
 * its callback. LoneGuard takes one guard from a started game, freezes it far from the level and
 * facing +z. Sees then moves the player and reports whether the guard spotted them within a
 * quarter second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's own path finding, sight and gun.
public class PathAndSightTests {
    // A 5 x 5 grid of 3-unit tiles with walls on column 2 at the given rows.
    static Grid Level(params int[] wallRows) {
        // Reset comes first so that one test can call Level several times, as the path test does,
        // and each call builds its own scene.
        Engine.Reset();
        var a = new GameObject("A");
        Grid grid = a.AddComponent<Grid>();
        // A radius of 1.5 gives 3-unit tiles, and 15 / 3 gives 5 tiles a side; with CreateGrid(0),
        // tile centres fall at x and z of 0, 3, 6, 9 and 12.
        grid.nodeRadius = 1.5f;
        grid.unwalkableMask = 1 << GameScene.ObstacleLayer;
        grid.gridWorldSize = new Vector2(15, 15);
        a.AddComponent<PathRequestManager>();
        a.AddComponent<PathFinding>();
        // Column 2 lies at x 6 and row r at z r * 3, so each wall sits centred on one tile.
        foreach (int row in wallRows) Wall(new Vector3(6, 1.5f, row * 3));
        Engine.Load();
        grid.CreateGrid(0);
        return grid;
    }

    static GameObject Wall(Vector3 position) {
        var wall = new GameObject("Wall") { layer = GameScene.ObstacleLayer };
        wall.AddComponent<BoxCollider>();
        wall.transform.position = position;
        // At 2.7 the wall is just under one 3-unit tile, so its neighbours stay walkable, as the
        // grid test checks.
        wall.transform.localScale = new Vector3(2.7f, 3, 2.7f);
        return wall;
    }

    static (Vector3[] path, bool success) FindPath(Vector3 from, Vector3 to) {
        (Vector3[], bool) result = (null, false);
        // result starts as failure with a null path and changes only through the callback, so the
        // two frames below must run before it is read.
        PathRequestManager.RequestPath(from, to, (path, success) => result = (path, success));
        Engine.Frame(1 / 60f);
        Engine.Frame(1 / 60f);
        return result;
    }

    [Fact]
    public void PathGoesAroundAWallAndFailsWhereTheTargetIsWalledOff() {
        // With rows 0 to 3 walled, column 2 is open only at row 4 (z 12), so the path to (12, 0,
        // 0) has to detour through it.
        Grid grid = Level(0, 1, 2, 3);
        var (path, success) = FindPath(Vector3.zero, new Vector3(12, 0, 0));
        Assert.True(success);
        Assert.Equal(12, path.Last().x);
        Assert.All(path, p => Assert.True(grid.NodeFromWorldPoint(p).walkable));

        // A target on a wall ends at the first open tile beside it.
        Level(2);
        (path, success) = FindPath(Vector3.zero, new Vector3(6, 0, 6));
        Assert.Equal(new Vector3(3, 0, 3), path.Last());

        // With all five rows walled, column 2 cuts the grid in two, and the request fails with an
        // empty path rather than a null one.
        Level(0, 1, 2, 3, 4);
        (path, success) = FindPath(Vector3.zero, new Vector3(12, 0, 0));
        Assert.False(success);
        Assert.Empty(path);
    }

    [Fact]
    public void GridMarksObstacleTilesAndClampsPointsOutsideIt() {
        Grid grid = Level(1);
        Assert.False(grid.grid[2, 1].walkable);
        Assert.True(grid.grid[2, 0].walkable && grid.grid[1, 1].walkable && grid.grid[3, 1].walkable);
        // Points far outside the grid clamp to its corners; (6.4, 8.6) is about 2.1 and 2.9 tiles
        // out and maps to [2, 3], so the lookup rounds to the nearest centre.
        Assert.Same(grid.grid[0, 0], grid.NodeFromWorldPoint(new Vector3(-50, 0, -50)));
        Assert.Same(grid.grid[4, 4], grid.NodeFromWorldPoint(new Vector3(100, 0, 100)));
        Assert.Same(grid.grid[2, 3], grid.NodeFromWorldPoint(new Vector3(6.4f, 0, 8.6f)));
        // The argument sets the x of the first column: -30 moves grid[0, 0] to (-30, 0, 0).
        grid.CreateGrid(-30);
        Assert.Equal(new Vector3(-30, 0, 0), grid.grid[0, 0].worldPosition);
    }

    [Fact]
    public void HeapHandsOutTheLowestCostFirstAfterUpdateItem() {
        var heap = new Heap<Node>(10);
        var nodes = new List<Node>();
        foreach (int cost in new[] { 50, 20, 40, 10, 30 }) {
            var node = new Node(true, Vector3.zero, 0, 0) { gCost = cost, hCost = 5 };
            nodes.Add(node);
            heap.Add(node);
        }
        // Every hCost is 5, so gCost alone decides the order; dropping 50 to 5 after insertion
        // needs UpdateItem to move that node up, and the drained order 5, 10, 20, 30, 40 shows
        // that it did.
        nodes[0].gCost = 5;
        heap.UpdateItem(nodes[0]);
        Assert.True(heap.Contains(nodes[2]));
        var order = new List<int>();
        while (heap.Count > 0) order.Add(heap.RemoveFirst().gCost);
        Assert.Equal(new[] { 5, 10, 20, 30, 40 }, order);
    }

    // One guard, held still and facing +z far from the level; the player placed around it.
    static (Enemy guard, Main main) LoneGuard(out GameScene scene) {
        Play.Start(out scene);
        Enemy[] guards = Play.Guards(scene).Select(u => u.GetComponent<Enemy>()).ToArray();
        foreach (Enemy other in guards.Skip(1)) other.gameObject.SetActive(false);
        Enemy guard = guards[0];
        // With Enemy and Unit disabled the guard neither walks nor turns, so what it sees depends
        // only on where the player is put.
        guard.enabled = false;
        guard.GetComponent<Unit>().enabled = false;
        guard.transform.position = new Vector3(-100, 1, -100);
        guard.transform.rotation = Quaternion.identity;
        guard.GetComponent<FieldOfView>().angleOffset = 0;
        return (guard, scene.main);
    }

    static bool Sees(GameScene scene, Main main, Vector3 playerPosition) {
        main.playerSeen = false;
        scene.player.transform.position = playerPosition;
        // playerSeen is cleared first so that an earlier sighting doesn't count; 15 frames of 1/60
        // s give the guard a quarter second to see.
        for (int i = 0; i < 15; i++) Engine.Frame(1 / 60f);
        return main.playerSeen;
    }

    [Fact]
    public void GuardSeesThePlayerInFrontAndInRangeOnly() {
        var (guard, main) = LoneGuard(out GameScene scene);
        // From z -100 facing +z: -106 is 6 behind, -88 is 12 ahead and out of range, and (-99,
        // -94) is 6 ahead and 1 to the side, hidden only while the wall at z -97 stands in
        // between.
        Assert.False(Sees(scene, main, new Vector3(-100, 1, -106)));
        Assert.False(Sees(scene, main, new Vector3(-100, 1, -88)));
        GameObject wall = Wall(new Vector3(-100, 1.5f, -97));
        Assert.False(Sees(scene, main, new Vector3(-99, 1, -94)));
        // DestroyImmediate removes the collider at once, so the following frames already see past
        // it.
        Object.DestroyImmediate(wall);
        Assert.True(Sees(scene, main, new Vector3(-99, 1, -94)));
    }

    [Fact]
    public void GunFiresNoFasterThanItsInterval() {
        var (guard, _) = LoneGuard(out GameScene scene);
        GunController gun = guard.GetComponent<GunController>();
        // Counts the active bullets under the pool manager's first child.
        int Flying() => GameObject.FindObjectOfType<PoolManager>().transform.GetChild(0).Cast<Transform>().Count(b => b.gameObject.activeSelf);
        gun.Shoot(new Vector3(-150, 1, -150));
        // A second shot in the same frame is refused; 31 frames of 1/60 s, about 0.52 s, are
        // enough to allow the next one.
        gun.Shoot(new Vector3(-150, 1, -150));
        Assert.Equal(1, Flying());
        for (int i = 0; i < 31; i++) Engine.Frame(1 / 60f);
        gun.Shoot(new Vector3(-150, 1, -150));
        Assert.Equal(2, Flying());
    }
}
