/*
 * Checks saving on pause, resuming from the prefs file, the menu's Quit and RemoveProgression
 * buttons, the leaderboard output, and the Utility helpers. Each run goes through Play.Start,
 * which the tests drive with text commands. A resume is shown by building a second scene with a
 * different seed and keepPrefs, after PlayerPrefs.Save has written the file. A level's identity is
 * compared through the flattened walkable flags and per-guard strings of position and targets.
 * Assertions read both the scene state and the raw PlayerPrefs keys.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveResumeAndServiceTests {
    /// <summary>
    /// Turns each guard into one string of its position and patrol targets, so a whole set of
    /// guards compares with a single Equal.
    /// </summary>
    static string[] Enemies(GameScene s) =>
        s.spawner.transform.Cast<Transform>().Select(e => e.position + " " + string.Join(" ", e.GetComponent<Unit>().targetLocations)).ToArray();

    /// <summary>
    /// Flattens the walkable flags in grid order, so two levels match only if they have the same
    /// size and the same wall on every tile.
    /// </summary>
    static bool[] Walls(GameScene s) => s.grid.grid.Cast<Node>().Select(n => n.walkable).ToArray();

    // Plays a little, then `pause`, which saves; the host writes the prefs file at the end of a run.
    static Commands PlayAndPause(out GameScene s, int seed) {
        Commands c = Play.Start(out s, seed);
        c.Run("click Play");
        c.Run("wait 0.5");
        c.Run("stick 0 80");
        c.Run("wait 1");
        c.Run("stick 0 0");
        c.Run("pause");
        return c;
    }

    [Fact]
    public void PauseShowsTheSaveButtonAndSavesTheRun() {
        PlayAndPause(out GameScene s, 1);
        CanvasMainMenu menu = s.canvasMainMenu;
        Assert.True(menu.saveButton.activeSelf);
        Assert.Equal(menu.pauseButtonIcon, menu.playImage.sprite);
        Assert.False(s.gameCanvas.activeSelf);
        Assert.False(s.main.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("save"));
        Assert.Equal(s.mapMaker.currentMap.seed, PlayerPrefs.GetInt("seed"));
        Assert.Equal(s.mapMaker.currentMap.mapSize.x, PlayerPrefs.GetFloat("mapSizeX"));
        Assert.Equal(s.player.transform.position.ToString(), PlayerPrefs.GetString("playerPosition"));
        // "(0.0, 1.0, -3.0)" is the start spot of a fresh run, as the recover test checks, so this
        // shows the stick moved the player before the save.
        Assert.NotEqual("(0.0, 1.0, -3.0)", PlayerPrefs.GetString("playerPosition"));
        Transform e0 = s.spawner.transform.GetChild(0);
        Assert.Equal(e0.position.ToString(), PlayerPrefs.GetString("enemyLocation0"));
        // Each guard's keys end in its child index under the spawner.
        Assert.Equal(e0.GetComponent<Unit>().targetLocations.Length, PlayerPrefs.GetInt("enemyTargetLocAmount0"));
        Assert.True(PlayerPrefs.HasKey("special3") && PlayerPrefs.HasKey("stoneCount"));
    }

    [Fact]
    public void ResumeRebuildsTheSavedLevelPlayerAndGuards() {
        Commands c = Play.Start(out GameScene s, 1);
        c.Run("click Play");
        c.Run("wait 0.5");
        // These values are set by hand to ones a fresh run never has, so each can return only
        // through the save.
        s.main.score = 4;
        s.playerAbilities.specials[2].enabled = true; // armor, hit once
        s.controller.health = 2;
        s.playerAbilities.AddStone();
        s.playerAbilities.AddStone();
        c.Run("stick 0 80");
        c.Run("wait 1");
        c.Run("stick 0 0");
        c.Run("pause");
        int seed = s.mapMaker.currentMap.seed;
        Vector2 size = s.mapMaker.currentMap.mapSize;
        bool[] walls = Walls(s);
        string player = s.player.transform.position.ToString();
        string[] enemies = Enemies(s);
        // A Unity object converts to bool, giving false when no item with the tag exists.
        bool special = GameObject.FindWithTag("SpecialItem");
        // Save writes the file now, because the next Start reads it before this run would end.
        PlayerPrefs.Save();

        // Seed 77 differs from 1, so a matching seed, size and walls can only come from the save;
        // keepPrefs stops Start from deleting the file.
        Commands c2 = Play.Start(out GameScene s2, 77, keepPrefs: true);
        Assert.Equal(seed, s2.mapMaker.currentMap.seed);
        Assert.Equal(size, s2.mapMaker.currentMap.mapSize);
        Assert.Equal(walls, Walls(s2));
        Assert.Equal(special, (bool)GameObject.FindWithTag("SpecialItem"));
        Assert.Equal(player, s2.player.transform.position.ToString());
        Assert.Equal(2, s2.controller.health);
        Assert.Equal(4, s2.main.score);
        Assert.Equal("4", s2.main.inGameScoreBoard.text);
        Assert.True(s2.playerAbilities.specials[2].enabled);
        Assert.Equal(2, s2.playerAbilities.stoneCount);
        Assert.Equal(enemies, Enemies(s2));

        c2.Run("click Play");
        c2.Run("wait 2");
        Assert.True(s2.main.isPlaying);
        Assert.Equal(4, s2.main.score);
        Assert.Equal(seed, s2.mapMaker.currentMap.seed);
        // After two seconds of play the guards have left their saved spots, showing the restored
        // run is live.
        Assert.NotEqual(enemies, Enemies(s2));
    }

    [Fact]
    public void ResumeDropsTheSpecialItemThatWasGone() {
        Commands c = Play.Start(out GameScene s, 1);
        GameObject item = GameObject.FindWithTag("SpecialItem");
        Assert.NotNull(item);
        // The item is destroyed before play, so the pause records it as gone (0) and the resume
        // must not bring it back.
        UnityEngine.Object.Destroy(item);
        c.Run("click Play");
        c.Run("wait 0.2");
        c.Run("pause");
        Assert.Equal(0, PlayerPrefs.GetInt("SpecialItem"));
        PlayerPrefs.Save();

        Play.Start(out GameScene s2, 77, keepPrefs: true);
        Assert.Equal(s.mapMaker.currentMap.seed, s2.mapMaker.currentMap.seed);
        Assert.Null(GameObject.FindWithTag("SpecialItem"));
    }

    [Fact]
    public void RecoverDoesNothingUnlessSaveIsOne() {
        // Both 0 and 2 are rejected, so the check is for exactly 1, not for any non-zero value.
        foreach (int save in new[] { 0, 2 }) {
            PlayAndPause(out GameScene s, 1);
            int seed = s.mapMaker.currentMap.seed;
            // A planted score of 6 would show up on a resume; instead the run gets a new seed from
            // 77, a score of 0, the start spot, and play running at once.
            PlayerPrefs.SetInt("score", 6);
            PlayerPrefs.SetInt("save", save);
            PlayerPrefs.Save();

            Play.Start(out GameScene s2, 77, keepPrefs: true);
            Assert.NotEqual(seed, s2.mapMaker.currentMap.seed);
            Assert.Equal(0, s2.main.score);
            Assert.Equal("(0.0, 1.0, -3.0)", s2.player.transform.position.ToString());
            Assert.True(s2.main.isPlaying);
        }
    }

    [Fact]
    public void QuitWhenSeenDoesNothingUnseenSavesToTheMenuAndInTheMenuEndsTheRun() {
        Commands c = PlayAndPause(out GameScene s, 1);
        // "-" is a marker: a save made while the player is seen would overwrite it.
        PlayerPrefs.SetString("playerPosition", "-");
        s.main.playerSeen = true;
        c.Run("click Quit");
        Assert.False(s.main.inMenu);
        Assert.Equal("-", PlayerPrefs.GetString("playerPosition"));

        s.main.playerSeen = false;
        c.Run("click Quit");
        Assert.Equal(1, PlayerPrefs.GetInt("save"));
        Assert.Equal(s.player.transform.position.ToString(), PlayerPrefs.GetString("playerPosition"));
        Assert.True(s.main.inMenu);
        Assert.False(s.canvasMainMenu.saveButton.activeSelf);
        Assert.Equal(s.canvasMainMenu.playButtonIcon, s.canvasMainMenu.playImage.sprite);
        // The first unseen Quit only saves and returns to the menu; only a Quit from the menu
        // requests that the application exit.
        Assert.False(Application.quitRequested);

        c.Run("click Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void RemoveProgressionDropsTheSaveAndMakesANewLevel() {
        Commands c = PlayAndPause(out GameScene s, 1);
        int seed = s.mapMaker.currentMap.seed;
        // One second lets the new level generate before its seed is compared.
        c.Run("click RemoveProgression");
        c.Run("wait 1");
        Assert.Equal(0, PlayerPrefs.GetInt("save"));
        Assert.NotEqual(seed, s.mapMaker.currentMap.seed);
        Assert.Equal(s.canvasMainMenu.restartButtonIcon, s.canvasMainMenu.playImage.sprite);
        Assert.Equal(0, s.main.score);
    }

    [Fact]
    public void OpenLeaderboardSignsInFirstAndShowsTheBestScore() {
        // This Start resets the prefs file; the extra Build gives a scene that is loaded but not
        // started, so nobody is signed in yet.
        Play.Start(out GameScene _);
        GameScene fresh = GameScene.Build(); // loaded, not yet started: not signed in
        Assert.False(Social.localUser.authenticated);
        string shown = Play.Output(fresh.playGameServices.OpenLeaderboard);
        Assert.True(Social.localUser.authenticated);
        Assert.Contains("Leaderboard LEADERBOARD_HIGHSCORE_ID: no score", shown);

        Commands c = Play.Start(out GameScene s);
        c.Run("click Play");
        s.main.score = 3;
        // A single hit ends this run, and the second of waiting lets the death record 3 as the
        // highscore before the leaderboard is opened.
        s.controller.Damage(s.player.transform.position, Vector3.forward);
        c.Run("wait 1");
        Assert.Equal(3, s.main.highscore);
        Assert.Contains("Leaderboard LEADERBOARD_HIGHSCORE_ID: best 3", Play.Output(() => c.Run("click OpenLeaderboard")));
    }

    [Fact]
    public void UtilityShufflesParsesVectorsAndHashes() {
        int[] a = Enumerable.Range(0, 20).ToArray();
        // The shuffle works in place and returns the same array, keeps every value, and gives the
        // same order for the same seed 5 on a fresh copy.
        int[] shuffled = Utility.ShuffleArray(a, 5);
        Assert.Same(a, shuffled);
        Assert.Equal(Enumerable.Range(0, 20), shuffled.OrderBy(i => i));
        Assert.NotEqual(Enumerable.Range(0, 20), shuffled);
        Assert.Equal(shuffled, Utility.ShuffleArray(Enumerable.Range(0, 20).ToArray(), 5));

        Assert.Equal(new Vector3(1.5f, -2f, 30.5f), Utility.StringToVector3(new Vector3(1.5f, -2f, 30.5f).ToString()));
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, so parsing "1.5" here shows the parse
        // ignores the current culture; finally restores the culture for the tests that follow.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            Assert.Equal(new Vector3(1.5f, -2f, 30.5f), Utility.StringToVector3("(1.5, -2.0, 30.5)"));
        } finally {
            CultureInfo.CurrentCulture = culture;
        }

        // Md5Sum gives lowercase hex, while GetAndroidAdMobID gives the uppercase hex digest of
        // the ANDROID_ID variable.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utility.Md5Sum("abc"));
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Utility.Md5Sum(""));
        Environment.SetEnvironmentVariable("ANDROID_ID", "abc");
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Utility.GetAndroidAdMobID());
    }

    [Fact]
    public void AimIKGivesTheAnimatorTheLookWeightAndTargetAndTheHandGoal() {
        Commands c = Play.Start(out GameScene s);
        c.Run("click DualOn");
        c.Run("click Play");
        // Aiming along +x must put the look target more than 4 units toward +x of the player, with
        // full look and right-hand weights on the aim point.
        c.Run("aim 80 0");
        c.Run("wait 0.5");
        AimIK ik = s.controller.aimIK;
        Animator anim = ik.GetComponent<Animator>();
        Assert.Equal(1, anim.lookAtWeight);
        Assert.Equal(ik.lookObj.position, anim.lookAtPosition);
        Assert.True(ik.lookObj.position.x - s.player.transform.position.x > 4);
        Assert.Equal(1, anim.ikPositionWeights[AvatarIKGoal.RightHand]);
        Assert.Equal(ik.aimPos.position, anim.ikPositions[AvatarIKGoal.RightHand]);
        Assert.Equal(ik.aimPos.rotation, anim.ikRotations[AvatarIKGoal.RightHand]);

        // With DualOff and only the move stick held, the look weight drops to 0.
        c.Run("click DualOff");
        c.Run("stick 0 80");
        c.Run("wait 0.2");
        Assert.Equal(0, anim.lookAtWeight);
    }
}
