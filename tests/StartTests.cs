/*
 * Checks that a seed-1 start builds the grid, spawns spawner.enemyAmount tagged guards, and that
 * in four seconds at least one of them has moved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests {
    [Fact]
    public void SceneStartsGeneratesALevelAndTheGuardsMove() {
        Commands commands = Play.Start(out GameScene scene);
        Assert.NotNull(scene.grid.grid);
        Vector3[] before = GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.transform.position).ToArray();
        Assert.Equal(scene.spawner.enemyAmount, before.Length);
        commands.Run("wait 4");
        Vector3[] after = GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.transform.position).ToArray();
        Assert.Contains(Enumerable.Range(0, before.Length), i => before[i] != after[i]);
    }
}
