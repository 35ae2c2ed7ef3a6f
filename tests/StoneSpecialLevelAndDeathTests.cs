/*
 * Plays seed 1's first level through the command runner to check stones, specials, the level exit,
 * death, ads and the highscore. Level1 starts the run and lets it settle, and Place puts the
 * player at ground height. Stone tests tap and drag at fixed screen pixels, one of them on a 4:3
 * screen with faked touches. The tests set guards, health, specials and ad flags by hand, then
 * read their effects from the component fields, the menu sprites, PlayerPrefs and the caught
 * console output. Screen, touch and ad state that a test changes is restored in finally blocks.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// Stones, specials, the next level, death. Seed 1's first level is 8 x 8 tiles of 3
// from (0, 0) with the exit past (21, 21), a stone at (0, 0) and the secret room's item at (12, -9).
public class StoneSpecialLevelAndDeathTests {
    /// <summary>
    /// Seed 1 fixes the layout described above; a second of play lets the level settle before any
    /// test moves things.
    /// </summary>
    static Commands Level1(out GameScene scene) {
        Commands commands = Play.Start(out scene, seed: 1);
        commands.Run("click Play");
        commands.Run("wait 1");
        return commands;
    }

    /// <summary>
    /// y 1 is the player's standing height, as in the start spot (0, 1, -3).
    /// </summary>
    static void Place(GameScene scene, float x, float z) => scene.player.transform.position = new Vector3(x, 1, z);

    [Fact]
    public void StoneIsPickedUpThrownAndItsNoiseDrawsTheGuards() {
        Commands commands = Level1(out GameScene scene);
        PlayerAbilities pa = scene.playerAbilities;
        // A destroyed Unity object compares as false, which the later Assert.False(stone) relies
        // on to show the pickup removed it.
        Stone stone = scene.mapMaker.currentMap.mapHolder.Cast<Transform>().Select(t => t.GetComponent<Stone>()).First(s => s && s.transform.position == Vector3.zero);
        Vector3 pixel = scene.camera.WorldToScreenPoint(stone.transform.position);
        commands.Run($"press {pixel.x} {pixel.y}");
        commands.Run("release");
        Assert.Equal(1, pa.stoneCount);
        Assert.Equal("1", pa.stoneCountBoard.text);
        Assert.False(stone);

        // From (0, 6) the open row runs east to the outer wall at x 21: aim along it.
        Place(scene, 0, 6);
        commands.Run("wait 0.1");
        // (1200, 277) is the stone icon on the 1280 x 720 screen; dragging 83 pixels up stretches
        // the aim dots past 5 along y, and the release throws and shrinks them to zero.
        commands.Run("press 1200 277");
        commands.Run("drag 1200 360");
        Assert.True(pa.dots.localScale.y > 5);
        commands.Run("release");
        Assert.Equal(0, pa.stoneCount);
        Assert.Equal(Vector3.zero, pa.dots.localScale);
        ThrowableStone thrown = UnityEngine.Object.FindObjectOfType<ThrowableStone>();
        Assert.NotNull(thrown);
        // A forward x above 0.99 means the throw went along +x to within about 8 degrees.
        Assert.True(thrown.transform.forward.x > 0.99f);

        // Just before it lands, one guard stands 2 from the wall and one 7.
        while (thrown.transform.position.x < 18.5f) commands.Run("wait 0.02");
        Unit near = Play.Guards(scene)[0], far = Play.Guards(scene)[1];
        near.transform.position = new Vector3(19, 1, 8);
        far.transform.position = new Vector3(13, 1, 6);
        commands.Run("wait 0.2");
        // Once the stone lands it stops; the near guard hears it, halts and faces the landing
        // point, while the far one runs at 4 without the heard flag and gets more than a unit
        // closer in half a second.
        Assert.Equal(0, thrown.speed);
        Assert.True(near.heardSth);
        Assert.Equal(0, near.speed);
        Assert.True((near.targetObjectRotation - thrown.transform.position).magnitude < 0.01f);
        Assert.Equal(4, far.speed);
        Assert.False(far.heardSth);
        Vector3 before = far.transform.position;
        commands.Run("wait 0.5");
        Assert.True((far.transform.position - thrown.transform.position).magnitude < (before - thrown.transform.position).magnitude - 1);
    }

    [Fact]
    public void OnA4To3ScreenATouchOnTheIconAimsAndAnotherFingerLiftingStillThrows() {
        Commands commands = Level1(out GameScene scene);
        PlayerAbilities pa = scene.playerAbilities;
        pa.AddStone();
        // On 1024 x 768 the icon spot scales from 1280 x 720: 1200 × 1024 / 1280 = 960 and 277 ×
        // 768 / 720 ≈ 295.5.
        Screen.width = 1024;
        Screen.height = 768;
        try {
            // The still finger comes first, so the icon is not touch 0; that finger then lifts
            // while the icon finger moves, and when all fingers lift the stone must still be
            // thrown.
            Touch other = new Touch { position = new Vector2(100, 100), phase = TouchPhase.Stationary };
            Touch icon = new Touch { position = new Vector2(960, 295.5f), phase = TouchPhase.Began }; // (1200, 277) of 1280 x 720
            Input.touches = new[] { other, icon };
            commands.Run("wait 0.05");
            icon.phase = TouchPhase.Moved;
            Input.touches = new[] { icon };
            commands.Run("wait 0.05");
            Input.touches = new Touch[0];
            commands.Run("wait 0.05");
        } finally {
            // Screen size and touches are reset in finally, because later tests press at 1280 x
            // 720 pixels.
            Screen.width = 1280;
            Screen.height = 720;
            Input.touches = new Touch[0];
        }
        Assert.Equal(0, pa.stoneCount);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ThrowableStone>());
    }

    [Fact]
    public void AGuardRunningToANoiseKeepsChasingThePlayerItSees() {
        Commands commands = Level1(out GameScene scene);
        commands.Run("wait 3");
        Unit guard = Play.Guards(scene)[0];
        // The guard is sent to a point 30 units away on x and z, which puts it at speed 4.
        guard.GetComponent<Enemy>().RunToPoint(guard.transform.position + new Vector3(30, 0, 30));
        commands.Run("wait 0.2");
        Assert.Equal(4, guard.speed);
        // Health 3 keeps the player alive under fire through the 60 frames; the player stands 4
        // units in front of the guard.
        scene.controller.health = 3;
        scene.player.transform.position = guard.transform.position + guard.transform.forward * 4;
        for (int i = 0; i < 60; i++) {
            commands.Run("wait 0.0167");
            // For about a second the speed must never fall below 4, and it ends at 6.
            Assert.True(guard.speed >= 4, "the guard stopped");
        }
        Assert.Equal(6, guard.speed);
    }

    [Fact]
    public void SecretItemGrantsASpecialAndFutureSightRunsEachArrowAhead() {
        Commands commands = Level1(out GameScene scene);
        PlayerAbilities pa = scene.playerAbilities;
        commands.Run("wait 3");
        // Pushing the stick toward -z from (12, -5) walks the player onto the item at (12, -9).
        Place(scene, 12, -5);
        commands.Run("stick 0 -80");
        commands.Run("wait 0.5");
        commands.Run("stick 0 0");
        Assert.Null(GameObject.FindWithTag("SpecialItem"));
        // Seed 1 rolls the special pick, which holds the game until one is chosen.
        Assert.Equal(new[] { false, true, false, false }, pa.specials.Select(s => s.enabled));
        Assert.True(scene.canvasMainMenu.specialPick.activeSelf);
        // The guards keep their exact positions for a second, so the pick halts them as well as
        // clearing isPlaying.
        Vector3[] held = Play.Guards(scene).Select(u => u.transform.position).ToArray();
        commands.Run("wait 1");
        Assert.False(scene.main.isPlaying);
        Assert.Equal(held, Play.Guards(scene).Select(u => u.transform.position));

        // Choosing future sight leaves only index 0 on; the rolled index 1 turns off.
        commands.Run("click EnableFutureSight");
        commands.Run("wait 0.017");
        Assert.True(scene.main.isPlaying);
        Assert.False(scene.canvasMainMenu.specialPick.activeSelf);
        Assert.Equal(new[] { true, false, false, false }, pa.specials.Select(s => s.enabled));

        // Every arrowLength (3 s) each arrow starts again from its guard and runs ahead of it,
        // also while the guard waits at the end of a leg.
        Unit[] guards = Play.Guards(scene);
        // Each cycle takes 8 × 0.017 + 1 + 1.867 = 3.003 s, one arrowLength, so its first eight
        // frames span the restart, when every arrow must come within 0.5 of its guard, and a
        // second later at least one arrow is more than 3 ahead.
        foreach (int cycle in Enumerable.Range(0, 4)) {
            float[] nearest = guards.Select(u => float.MaxValue).ToArray();
            for (int frame = 0; frame < 8; frame++) {
                commands.Run("wait 0.017");
                for (int g = 0; g < guards.Length; g++)
                    nearest[g] = Mathf.Min(nearest[g], (guards[g].arrow.position - guards[g].transform.position).magnitude);
            }
            Assert.All(nearest, d => Assert.True(d < 0.5f, $"cycle {cycle}: an arrow did not start from its guard"));
            commands.Run("wait 1");
            Assert.Contains(guards, u => (u.arrow.position - u.transform.position).magnitude > 3);
            commands.Run("wait 1.867");
        }
        Assert.Equal("future sight", pa.buttons[0].GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void ReachingTheExitScoresAndTheNextLevelSlidesInWithItsGuards() {
        Commands commands = Level1(out GameScene scene);
        MapGenerator2 first = scene.mapMaker.currentMap;
        // (21, 23) lies past the exit at (21, 21), so a single 0.05 s step scores it.
        Place(scene, 21, 23);
        string said = Play.Output(() => commands.Run("wait 0.05"));
        Assert.Equal("1", scene.main.inGameScoreBoard.text);
        Assert.Equal("1", scene.main.inMenuScoreBoard.text);
        Assert.Contains("achievement ACHIEVEMENT_KILLS_ID: 100", said);
        Assert.Contains("achievement ACHIEVEMENT_COUNTER_3_ID: 1", said);
        // Generation runs right after scoring; after 3 s it has finished and the first map is
        // destroyed.
        Assert.True(scene.mapMaker.Generating);

        commands.Run("wait 3");
        Assert.False(scene.mapMaker.Generating);
        Assert.False(first);
        MapGenerator2 next = scene.mapMaker.currentMap;
        Assert.Equal(0, next.transform.parent.position.z + 30, 3); // slid back by the old exit z 24 + 2 tiles
        // The new level grows toward -x from x 21, so its grid starts at 21 - (width - 1) * 3.
        Grid grid = scene.grid;
        Assert.Equal(next.mapSize, new Vector2(grid.grid.GetLength(0), grid.grid.GetLength(1)));
        // A width of 8, like the first level's, would give 21 - 7 × 3 = 0.
        Assert.Equal(21 - (next.mapSize.x - 1) * 3, grid.grid[0, 0].worldPosition.x);
        Assert.Equal(new Vector3(21, 1, -3), scene.player.transform.position);
        // Each guard's targets must be on walkable tiles of the new grid and no further east than
        // x 21.
        Assert.All(Play.Guards(scene), u => Assert.True(u.targetLocations.All(p => grid.NodeFromWorldPoint(p).walkable && p.x <= 21)));
        Vector3[] spawned = Play.Guards(scene).Select(u => u.transform.position).ToArray();
        Assert.All(spawned, p => Assert.Equal(1, p.y, 3)); // on the ground, as on the first level
        commands.Run("wait 3");
        Assert.NotEqual(spawned, Play.Guards(scene).Select(u => u.transform.position));
        Assert.Equal(1, scene.main.score);
    }

    [Fact]
    public void DeathClearsTheSaveKeepsTheHighscoreShowsAnAdAndBringsBackTheMenu() {
        Commands commands = Level1(out GameScene scene);
        Main main = scene.main;
        main.score = 2;
        // A chance of 1 makes the ad certain; save is set to 1 so its clearing can be seen.
        main.chanceForAds = 1;
        PlayerPrefs.SetInt("save", 1);
        MapGenerator2 old = scene.mapMaker.currentMap;
        scene.controller.Damage(scene.player.transform.position, Vector3.forward);
        // One hit at starting health kills: the player is hidden and a particle system appears.
        Assert.False(scene.player.activeSelf);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ParticleSystem>());

        string said = Play.Output(() => {
            // 0.6 s covers the death: the save is cleared, the highscore 2 stored, the ad shown,
            // and the player back with health 1 and a menu score of 0.
            commands.Run("wait 0.6");
            commands.Run("click OpenLeaderboard");
        });
        Assert.Equal(0, PlayerPrefs.GetInt("save"));
        Assert.Equal(2, PlayerPrefs.GetInt("highscore"));
        Assert.Contains("Ad shown", said);
        Assert.Contains("Leaderboard LEADERBOARD_HIGHSCORE_ID: best 2", said);
        Assert.True(scene.player.activeSelf);
        Assert.Equal(1, scene.controller.health);
        Assert.Equal("0", main.inMenuScoreBoard.text);

        // 0.3 s later the menu is up, with the restart icon, highscore 2, the description, and no
        // game canvas.
        commands.Run("wait 0.3");
        CanvasMainMenu menu = scene.canvasMainMenu;
        Assert.Equal("restart", menu.playImage.sprite.name);
        Assert.Equal("2", menu.highscoreText.text);
        Assert.True(menu.playImage.gameObject.activeSelf && menu.descriptionBox.gameObject.activeSelf);
        Assert.False(scene.gameCanvas.activeSelf);
        Assert.True(main.inMenu);
        commands.Run("wait 3");
        Assert.False(old);
        Assert.NotNull(scene.mapMaker.currentMap);
        Assert.False(scene.mapMaker.Generating);
    }

    [Fact]
    public void NoAdOnceAdsAreRemovedAndALowerScoreKeepsTheHighscore() {
        // This Start clears the prefs file; the values saved next are read by the second Start
        // through keepPrefs.
        Play.Start(out _, seed: 1);
        PlayerPrefs.SetInt("adsRemoved", 1);
        PlayerPrefs.SetInt("highscore", 5);
        PlayerPrefs.Save();
        Commands commands = Play.Start(out GameScene scene, seed: 1, keepPrefs: true);
        commands.Run("click Play");
        scene.main.score = 3;
        scene.main.chanceForAds = 1;
        // A score of 3 is below the stored 5, so the highscore stays 5, and with ads removed no ad
        // plays even at chance 1.
        scene.controller.Damage(Vector3.zero, Vector3.forward);
        string said = Play.Output(() => {
            commands.Run("wait 0.6");
            commands.Run("click OpenLeaderboard");
        });
        Assert.DoesNotContain("Ad shown", said);
        Assert.Contains("LEADERBOARD_HIGHSCORE_ID: no score", said);
        Assert.Equal(5, PlayerPrefs.GetInt("highscore"));
        Assert.Equal("5", scene.canvasMainMenu.highscoreText.text);
        Assert.Equal("restart", scene.canvasMainMenu.playImage.sprite.name); // at once, with no ad

        // An ad that never gets ready holds the menu back for 3 s only.
        commands.Run("click Play");
        // Ads are allowed again but never get ready; the game canvas still shows after 1 s and is
        // gone after 4, with no ad, and finally restores ready.
        scene.main.adsRemoved = false;
        Advertisement.ready = false;
        try {
            scene.controller.Damage(Vector3.zero, Vector3.forward);
            said = Play.Output(() => commands.Run("wait 1"));
            Assert.True(scene.gameCanvas.activeSelf);
            said += Play.Output(() => commands.Run("wait 3"));
        } finally {
            Advertisement.ready = true;
        }
        Assert.DoesNotContain("Ad shown", said);
        Assert.False(scene.gameCanvas.activeSelf);
    }

    [Fact]
    public void StartSpecialPicksOnlyDisabledSpecialsAndStopsWithNoneLeft() {
        Level1(out GameScene scene);
        PlayerAbilities pa = scene.playerAbilities;
        // Over 40 seeds, with specials 0 and 2 on, StartSpecial turns on exactly one of 1 and 3
        // and leaves 0 and 2 alone.
        for (int seed = 0; seed < 40; seed++) {
            UnityEngine.Random.InitState(seed);
            for (int i = 0; i < 4; i++) pa.specials[i].enabled = i == 0 || i == 2;
            pa.StartSpecial();
            Assert.True(pa.specials[0].enabled && pa.specials[2].enabled);
            Assert.True(pa.specials[1].enabled ^ pa.specials[3].enabled);
        }
        // With all four on there is nothing left to pick; the call returns and changes nothing.
        for (int i = 0; i < 4; i++) pa.specials[i].enabled = true;
        pa.StartSpecial();
        Assert.All(pa.specials, s => Assert.True(s.enabled));
    }

    [Fact]
    public void IconsPackFromTheFirstButtonAndStonesStopAtTen() {
        Commands commands = Level1(out GameScene scene);
        PlayerAbilities pa = scene.playerAbilities;
        // "-" marks a button with no sprite.
        string Icons() => string.Join(",", pa.buttons.Select(b => b.GetComponent<Image>().sprite?.name ?? "-"));
        commands.Run("click EnableArmor");
        commands.Run("click EnableMute");
        commands.Run("wait 0.05");
        Assert.Equal("armor,mute,-", Icons());
        // Turning off armor (index 2) moves mute to the first button; a used button is white and
        // an empty one clear.
        pa.specials[2].enabled = false;
        commands.Run("wait 0.05");
        Assert.Equal("mute,-,-", Icons());
        Assert.Equal(Color.white, pa.buttons[0].GetComponent<Image>().color);
        Assert.Equal(Color.clear, pa.buttons[1].GetComponent<Image>().color);

        // Twelve adds stop at ten.
        for (int i = 0; i < 12; i++) pa.AddStone();
        Assert.Equal(10, pa.stoneCount);
        Assert.Equal("10", pa.stoneCountBoard.text);
    }

    [Fact]
    public void ArmorTakesTwoHitsAndMuteQuartersTheHearRange() {
        Commands commands = Level1(out GameScene scene);
        PlayerAbilities pa = scene.playerAbilities;
        Controller c = scene.controller;
        commands.Run("click EnableArmor");
        commands.Run("click EnableMute");
        commands.Run("wait 0.05");
        Assert.Equal(3, c.health);
        // Mute gives 2, and with it off the range is 8, a factor of four.
        Assert.Equal(2, pa.adjHearRange);
        // The first hit with armor takes health from 3 to 2 and leaves the armor on.
        c.Damage(Vector3.zero, Vector3.forward);
        commands.Run("wait 0.05");
        Assert.Equal(2, c.health);
        Assert.True(pa.specials[2].enabled);
        c.Damage(Vector3.zero, Vector3.forward);
        commands.Run("wait 0.05");
        Assert.Equal(1, c.health); // the armor is gone, so health is not refilled
        Assert.False(pa.specials[2].enabled);
        pa.specials[3].enabled = false;
        commands.Run("wait 0.05");
        Assert.Equal(8, pa.adjHearRange);
        // At health 1 with no armor, the third hit kills.
        c.Damage(Vector3.zero, Vector3.forward);
        Assert.False(scene.player.activeSelf);
    }
}
