/*
 * Tests that run the game through Play.Start, which builds a scene from a seed, and a Commands
 * object whose script lines (click, wait, stick, aim) stand for taps, elapsed time and stick
 * input. Each test then reads state straight from the GameScene's fields, or, for CheckCorners,
 * through reflection. Restart saves PlayerPrefs and starts again with keepPrefs, so a value set or
 * clicked in one run, such as the highscore or the dual mode, can be checked at the next start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Start, level generation, play, walking, aiming modes and settings, patrol, sight, hearing.
public class MenuLevelAndGuardTests {
    /// <summary>
    /// Layer mask with only the obstacle layer's bit set, used to test that no guard stands inside
    /// a wall.
    /// </summary>
    const int Obstacle = 1 << GameScene.ObstacleLayer;

    /// <summary>
    /// PlayerPrefs.Save comes before the new start, so the new scene reads the values the previous
    /// run set.
    /// </summary>
    static Commands Restart(out GameScene scene, int seed = 1) {
        PlayerPrefs.Save();
        return Play.Start(out scene, seed, keepPrefs: true);
    }

    /// <summary>
    /// Edges count as on screen; only x and y are checked.
    /// </summary>
    static bool OnScreen(Vector3 p) {
        Vector3 s = Camera.main.WorldToScreenPoint(p);
        return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
    }

    [Fact]
    public void StartSignsInShowsTheMenuWithTheSavedHighscoreAndTheCameraOverTheMap() {
        Play.Start(out GameScene scene);
        // The first start only makes a scene, so the highscore can be set before Restart builds
        // the menu that must show 7.
        PlayerPrefs.SetInt("highscore", 7);
        Restart(out scene);
        CanvasMainMenu menu = scene.canvasMainMenu;

        Assert.True(Social.localUser.authenticated);
        Assert.Equal("7", menu.highscoreText.text);
        Assert.Equal(menu.arcademodeDescription, menu.descriptionBox.text);
        Assert.True(menu.playImage.gameObject.activeSelf && menu.descriptionBox.gameObject.activeSelf && menu.highscoreText.gameObject.activeSelf);
        Assert.False(menu.settingsMenu.activeSelf || menu.saveButton.activeSelf || menu.scoreShower.activeSelf || scene.gameCanvas.activeSelf);
        Node[,] nodes = scene.grid.grid;
        Node first = nodes[0, 0], last = nodes[nodes.GetLength(0) - 1, nodes.GetLength(1) - 1];
        // The camera's x must be the midpoint of the first and last node's x, to 3 decimals, so it
        // is centred over the grid.
        Assert.Equal((first.worldPosition.x + last.worldPosition.x) / 2, scene.camera.transform.position.x, 3);
        Assert.True(OnScreen(first.worldPosition) && OnScreen(last.worldPosition));
    }

    [Fact]
    public void LevelsOpenAtEntranceAndExitAndLeaveEveryOpenTileReachable() {
        bool withRoom = false, withoutRoom = false;
        // Over seeds 1 to 6 there must be at least one level with the special room and one
        // without, as checked at the end.
        for (int seed = 1; seed <= 6; seed++) {
            Play.Start(out GameScene scene, seed);
            MapGenerator2 map = scene.mapMaker.currentMap;
            int sx = (int)map.mapSize.x, sy = (int)map.mapSize.y;
            var walls = new HashSet<(int, int)>();
            Color wallColor = Color.clear;
            foreach (Transform t in map.mapHolder) {
                if (t.gameObject.layer != GameScene.ObstacleLayer) continue;
                // Dividing by 3 and rounding takes walls to be 3 units apart and turns a position
                // back into grid coordinates, e.g. x = 27 gives column 9.
                walls.Add((Mathf.RoundToInt(t.position.x / 3), Mathf.RoundToInt(t.position.z / 3)));
                wallColor = t.GetComponent<Renderer>().material.color;
            }
            // (0, -1) lies just outside the first column and (sx - 1, sy) just outside the last
            // one: the entrance and exit gaps.
            Assert.DoesNotContain((0, -1), walls);
            Assert.DoesNotContain((sx - 1, sy), walls);
            var ring = new List<(int, int)>();
            // Cells one step outside the grid: rows -1 and sy from x = -1 to sx, then columns -1
            // and sx for each inner row; a 10 by 8 map gives 2·12 + 2·8 = 40 cells.
            for (int x = -1; x <= sx; x++) ring.AddRange(new[] { (x, -1), (x, sy) });
            for (int y = 0; y < sy; y++) ring.AddRange(new[] { (-1, y), (sx, y) });
            bool room = GameObject.FindWithTag("SpecialItem") != null;
            if (room) withRoom = true; else withoutRoom = true;
            // Only entrance and exit are open in that ring, plus one opening when an object tagged
            // SpecialItem exists.
            Assert.Equal(room ? 3 : 2, ring.Count(c => !walls.Contains(c)));

            Node[,] nodes = scene.grid.grid;
            Assert.Equal(sx, nodes.GetLength(0));
            Assert.Equal(sy, nodes.GetLength(1));
            foreach (Node n in nodes) Assert.Equal(!walls.Contains((n.gridX, n.gridY)), n.walkable);
            // Breadth-first search from (0, 0) over the four neighbours through walkable nodes;
            // seen.Add is false for a visited cell, so each cell is queued once.
            var seen = new HashSet<(int, int)> { (0, 0) };
            var queue = new Queue<(int x, int y)>(seen);
            while (queue.Count > 0) {
                var (x, y) = queue.Dequeue();
                foreach (var (nx, ny) in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) }) {
                    if (nx >= 0 && ny >= 0 && nx < sx && ny < sy && nodes[nx, ny].walkable && seen.Add((nx, ny))) queue.Enqueue((nx, ny));
                }
            }
            Assert.Contains((sx - 1, sy - 1), seen);
            // Reaching as many cells as there are walkable nodes means no open pocket is cut off
            // from the entrance.
            Assert.Equal(nodes.Cast<Node>().Count(n => n.walkable), seen.Count);
            foreach (Transform stone in map.mapHolder.Cast<Transform>().Where(t => t.GetComponent<Stone>())) {
                Assert.True(scene.grid.NodeFromWorldPoint(stone.position).walkable);
            }
            // Single throws unless exactly one colour combination has this wall colour.
            Main.ColorCombination colors = scene.main.colorCombinations.Single(cc => cc.obstacleColor == wallColor);
            Assert.Equal(colors.groundColor, scene.main.firstGroundColor);
        }
        Assert.True(withRoom && withoutRoom);
    }

    [Fact]
    public void CheckCornersOpensOneSideOfEachDiagonalOnlyGap() {
        Play.Start(out GameScene scene);
        // CheckCorners is private, so it is fetched by reflection; Check returns the array it
        // passed in, so the test relies on the method changing that array in place.
        MethodInfo checkCorners = typeof(MapGenerator2).GetMethod("CheckCorners", BindingFlags.Instance | BindingFlags.NonPublic);
        bool[,] Check(bool[,] m) {
            checkCorners.Invoke(scene.mapMaker.map, new object[] { m });
            return m;
        }
        // Two true cells meeting only at a corner: [0,1] is cleared and [1,0] kept; in the second
        // case [0,0] is cleared and [1,1] kept.
        Assert.Equal(new[,] { { false, false }, { true, false } }, Check(new[,] { { false, true }, { true, false } }));
        Assert.Equal(new[,] { { false, false }, { false, true } }, Check(new[,] { { true, false }, { false, true } }));
        bool[,] ring = { { false, false, false }, { false, true, false }, { false, false, false } };
        // A lone true cell, and a pattern whose true cells are never diagonal neighbours, stay
        // unchanged; Clone runs before Check because arguments are evaluated left to right.
        Assert.Equal(ring.Clone(), Check(ring));
        bool[,] wall = { { true, true, true }, { false, false, false }, { true, false, true } };
        Assert.Equal(wall.Clone(), Check(wall));
    }

    [Fact]
    public void PlayShowsTheGameAndStartLevelClearsTheRunUnlessASaveIsResumed() {
        Commands commands = Play.Start(out GameScene scene);
        Main main = scene.main;
        // A nonzero score set before the click makes the reset to 0 visible.
        main.score = 4;
        commands.Run("click Play");
        Assert.Equal(0, main.score);
        Assert.True(main.isPlaying && !main.inMenu && scene.gameCanvas.activeSelf);
        foreach (Transform t in scene.canvasMainMenu.transform) Assert.False(t.gameObject.activeSelf, t.name);
        commands.Run("wait 1");
        Vector3 cam = scene.camera.transform.position, player = scene.player.transform.position;
        // After a second the camera is over the player in x and z and zoomed to orthographic size
        // 9.
        Assert.Equal(player.x, cam.x, 1);
        Assert.Equal(player.z, cam.z, 1);
        Assert.Equal(9, scene.camera.orthographicSize);

        Play.Start(out scene);
        // With "save" at 1, calling Play directly must keep the score and alert set before it.
        PlayerPrefs.SetInt("save", 1);
        scene.main.score = 4;
        scene.main.playerAlert = true;
        scene.canvasMainMenu.Play();
        Assert.Equal(4, scene.main.score);
        Assert.True(scene.main.playerAlert);
    }

    [Fact]
    public void TheLeftStickWalksAndTurnsThePlayerWithFootstepRingsAndAHearRange() {
        Commands commands = Play.Start(out GameScene scene, seed: 3);
        commands.Run("click Play");
        commands.Run("wait 1");
        Vector3 start = scene.player.transform.position;
        commands.Run("stick 80 0");
        commands.Run("wait 1");
        Vector3 moved = scene.player.transform.position - start;
        // A push along x only: after a second the player has moved about moveSpeed along x, not at
        // all along z, and faces yaw 90, i.e. along +x.
        Assert.Equal(scene.controller.moveSpeed, moved.x, 0);
        Assert.Equal(0, moved.z, 3);
        Assert.Equal(90, scene.player.transform.eulerAngles.y, 1);
        PlayerAbilities pa = scene.playerAbilities;
        Assert.True(pa.isWalking);
        Assert.InRange(pa.hearRange, pa.adjHearRange * 5, pa.adjHearRange * 7);
        // The widest footstep ring must be visible (at least 0.1) but no wider than the hear
        // range's diameter.
        float ring = scene.controller.soundVisualizer.transform.Cast<Transform>().Max(c => c.localScale.x);
        Assert.InRange(ring, 0.1f, pa.hearRange * 2);
        commands.Run("stick 0 0");
        commands.Run("wait 0.1");
        Assert.False(pa.isWalking);
        Assert.Equal(start.x + moved.x, scene.player.transform.position.x, 0);
    }

    [Fact]
    public void DualModesSetTheButtonsAndTheRightStickAndComeBackAtTheNextStart() {
        Commands commands = Play.Start(out GameScene scene);
        CanvasMainMenu menu = scene.canvasMainMenu;
        Assert.Equal(0, scene.playerAbilities.dualState);
        Assert.False(menu.secondJoyStick.activeSelf);

        // Each entry: the button to click, the dualState it must store in DualState, and the index
        // in {On, Off, Auto} of the button drawn pressed; e.g. DualAuto gives state 2 and presses
        // buttonAuto.
        var modes = new (string click, int state, int pressed)[] { ("DualOn", 1, 0), ("DualAuto", 2, 2), ("DualOff", 0, 1), ("DualOn", 1, 0) };
        foreach (var (click, state, pressed) in modes) {
            commands.Run("click " + click);
            commands = Restart(out scene);
            menu = scene.canvasMainMenu;
            Assert.Equal(state, scene.playerAbilities.dualState);
            Assert.Equal(state, PlayerPrefs.GetInt("DualState"));
            GameObject[] buttons = { menu.buttonOn, menu.buttonOff, menu.buttonAuto };
            for (int i = 0; i < 3; i++) Assert.Equal(i == pressed ? menu.pressedButton : menu.normalButton, buttons[i].GetComponent<Image>().sprite);
        }

        commands.Run("click Play");
        commands.Run("wait 0.1");
        Assert.True(menu.secondJoyStick.activeSelf);
        // With dual mode on, aiming down the stick's y axis must turn lookRot to yaw 180, i.e.
        // along -z.
        commands.Run("aim 0 -80");
        commands.Run("wait 0.5");
        Assert.Equal(180, scene.controller.lookRot.eulerAngles.y, 1);
        commands.Run("click DualOff");
        commands.Run("wait 0.1");
        Assert.False(menu.secondJoyStick.activeSelf);
        // No wait is run here, so DualAuto must show the second stick at once.
        commands.Run("click DualAuto");
        Assert.True(menu.secondJoyStick.activeSelf);
    }

    [Fact]
    public void SettingsOpenAndCloseAndHideRemoveAdsOnlyWhenAdsAreRemoved() {
        Commands commands = Play.Start(out GameScene scene);
        CanvasMainMenu menu = scene.canvasMainMenu;
        commands.Run("click ToggleSettingsMenu");
        Assert.True(menu.settingsMenu.activeSelf && menu.removeAdsButton.activeSelf);
        Assert.False(menu.descriptionBox.gameObject.activeSelf || menu.arcademodeBox.activeSelf);
        commands.Run("click ToggleSettingsMenu");
        Assert.False(menu.settingsMenu.activeSelf);
        Assert.True(menu.descriptionBox.gameObject.activeSelf && menu.arcademodeBox.activeSelf);

        // With adsRemoved set before a restart, the settings open without the remove-ads button.
        PlayerPrefs.SetInt("adsRemoved", 1);
        commands = Restart(out scene);
        commands.Run("click ToggleSettingsMenu");
        Assert.True(scene.canvasMainMenu.settingsMenu.activeSelf);
        Assert.False(scene.canvasMainMenu.removeAdsButton.activeSelf);
    }

    [Fact]
    public void GuardsPatrolRoutesOfOpenTilesAroundTheWallsAndWaitAtEachEnd() {
        Commands commands = Play.Start(out GameScene scene, seed: 4);
        Unit[] guards = Play.Guards(scene);
        foreach (Unit u in guards) {
            Assert.InRange(u.targetLocations.Length, 3, 4);
            foreach (Vector3 p in u.targetLocations) Assert.True(scene.grid.NodeFromWorldPoint(p).walkable);
        }
        var waits = new float[guards.Length];
        var longest = new float[guards.Length];
        // 1500 steps of 0.0167 s, about 25 seconds of patrol.
        for (int frame = 0; frame < 60 * 25; frame++) {
            commands.Run("wait 0.0167");
            for (int i = 0; i < guards.Length; i++) {
                Vector3 p = guards[i].transform.position;
                Assert.False(Physics.CheckSphere(p, 0.1f, Obstacle), $"guard {i} in a wall at {p}");
                // A guard counts as waiting while its position, one unit lower, equals one of its
                // targets exactly; each such frame adds 1/60 s and any other frame resets the
                // count.
                waits[i] = guards[i].targetLocations.Contains(p - Vector3.up) ? waits[i] + 1 / 60f : 0;
                longest[i] = Mathf.Max(longest[i], waits[i]);
            }
        }
        Assert.False(scene.main.playerSeen);
        Assert.All(longest, w => Assert.InRange(w, 1.9f, 2.5f));
    }

    [Fact]
    public void AGuardThatSeesThePlayerShootsAndAllRunUntilHeIsOutOfSightForWaitTime() {
        Commands commands = Play.Start(out GameScene scene);
        commands.Run("click Play");
        commands.Run("wait 4");
        Unit[] guards = Play.Guards(scene);
        Transform seer = guards[0].transform;
        scene.controller.health = 3;
        scene.player.transform.position = seer.position + seer.forward * 4;
        // Bullets are the children of the pools under main's transform; there must be 5, each with
        // a Projectile.
        Transform[] bullets = scene.main.transform.Cast<Transform>().SelectMany(pool => pool.Cast<Transform>()).ToArray();
        Assert.True(bullets.Length == 5 && bullets.All(b => b.GetComponent<Projectile>()));

        commands.Run("wait 0.3");
        Assert.True(scene.main.playerSeen);
        Assert.Contains(bullets, b => b.gameObject.activeSelf);
        // Once the player is seen every guard runs at speed 6.
        Assert.All(guards, u => Assert.Equal(6, u.speed));
        commands.Run("wait 0.3");
        Assert.True(scene.controller.health < 3);
        Assert.NotEqual(scene.main.standardBackgroundColor, scene.camera.backgroundColor);
        // After firing, the pools still hold 5 bullets.
        Assert.Equal(5, scene.main.transform.Cast<Transform>().Sum(pool => pool.childCount));

        // Far from every guard, the player is out of sight after the spawner's waitTime plus half
        // a second, while playerAlert stays set.
        scene.player.transform.position = new Vector3(100, 1, 100);
        commands.Run("wait " + (scene.spawner.waitTime + 0.5f));
        Assert.True(scene.main.playerAlert);
        Assert.False(scene.main.playerSeen);
        Vector3[] before = guards.Select(u => u.transform.position).ToArray();
        commands.Run("wait 4");
        for (int i = 0; i < guards.Length; i++) {
            Assert.NotEqual(before[i], guards[i].transform.position);
            // Four seconds later each guard has moved and its path ends at one of its own targets.
            Assert.Contains(guards[i].nextPath.Last(), guards[i].targetLocations);
        }
        Assert.False(scene.spawner.alerted);
    }

    [Fact]
    public void AGuardStopsAndTurnsToAWalkingPlayerItHearsAndWalksOnAfterWaitTime() {
        Commands commands = Play.Start(out GameScene scene, seed: 7);
        commands.Run("click Play");
        commands.Run("wait 4");
        // A small stick push makes the player walk; some guards must be within hearRange, and one
        // outside it must keep patrol speed 2.
        commands.Run("stick 0 30");
        commands.Run("wait 0.5");
        Vector3 player = scene.player.transform.position;
        float range = scene.playerAbilities.hearRange;
        Unit[] heard = Play.Guards(scene).Where(u => (u.transform.position - player).magnitude < range).ToArray();
        Assert.NotEmpty(heard);
        Assert.Contains(Play.Guards(scene), u => !heard.Contains(u) && u.speed == 2);
        commands.Run("stick 0 0");
        commands.Run("wait 1");
        Assert.False(scene.main.playerSeen);
        foreach (Unit u in heard) {
            Assert.True(u.heardSth);
            Assert.Equal(0, u.speed);
            Vector3 toPlayer = player - u.transform.position;
            // Each guard that heard stands still and faces the player within 10 degrees, the
            // height of the direction dropped.
            Assert.InRange(Vector3.Angle(u.transform.forward, new Vector3(toPlayer.x, 0, toPlayer.z)), 0, 10);
        }
        Vector3[] still = heard.Select(u => u.transform.position).ToArray();
        // After the first hearing guard's waitTime plus half a second, each of them drops heardSth
        // and walks on at speed 2.
        commands.Run("wait " + (heard[0].GetComponent<Enemy>().waitTime + 0.5f));
        for (int i = 0; i < heard.Length; i++) {
            Assert.False(heard[i].heardSth);
            Assert.Equal(2, heard[i].speed);
            Assert.NotEqual(still[i], heard[i].transform.position);
        }
    }
}
