/*
 * Keeps the run's state (dead, playing, in-menu, score, highscore) and saves it to PlayerPrefs so
 * a paused run can be resumed. While the player is seen or alerted, it also pulses the camera
 * background, the ground and a shared unlit material. Awake reads the stored flags, creates the
 * bullet pool, finds the player and camera, then calls Recover, so a run saved under the "save"
 * flag is restored at startup. Died clears that flag, records a new highscore, picks between an ad
 * and the death menu, and then calls Reset, which puts the fields back and calls Recover again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class Main : MonoBehaviour {
    public bool dead;
    public bool isPlaying;
    public int score;
    public int highscore;
    public Renderer ground;
    public GameObject bulletPrefab;
    public int bulletAmount;

    static Main _instance;
    /// <summary>
    /// Looked up once with FindObjectOfType and cached, so callers can use it before this object's
    /// Awake has run.
    /// </summary>
    public static Main instance {
        get {
            if (!_instance) {
                _instance = GameObject.FindObjectOfType<Main>();
            }
            return _instance;
        }
    }

    [Range(0, 1)]
    public float chanceForAds;

    public Color standardBackgroundColor;
    public Color playerSeenBackgroundColor;
    public Color playerAlertBackgroundColor;
    public Material blackUnlit;

    public bool nextLevel;

    void Awake() {
        // GetInt returns 0 for a missing key, so ads count as removed only once the key has been
        // stored as 1.
        if (PlayerPrefs.GetInt("adsRemoved") == 1) {
            adsRemoved = true;
        } else {
            adsRemoved = false;
        }

        // Five bullets are pooled up front from bulletPrefab.
        PoolManager.instance.CreatePool(bulletPrefab, 5);
        
        player = GameObject.FindWithTag("Player");
        cam = Camera.main;

        if (PlayerPrefs.HasKey("highscore")) {
            highscore = PlayerPrefs.GetInt("highscore");
        } else {
            highscore = 0;
        }

        dead = false;
        isPlaying = true;
        playerSeen = false;
        firstSeen = false;
        inMenu = true;
        score = 0;

        // Captured before Recover and before any tint, so Update can go back to this color;
        // MapGenerator2 overwrites it with the generated map's ground color.
        firstGroundColor = ground.material.color;

        Recover();
    }

    void Start() {
    }

    public Text inGameScoreBoard;
    public Text inMenuScoreBoard;
    public CanvasMainMenu canvasMainMenu;

    public bool playerSeen;
    public bool playerAlert;
    bool firstSeen;
    float currentTime;

    public PlayerAbilities playerAbilities;
    public Grid grid;
    public MapMaker mapMaker;
    public Spawner spawner;

    public bool inMenu;

    Camera cam;
    GameObject player;
    public bool reset;

    public Color firstGroundColor;
    public ColorCombination[] colorCombinations;
    [Serializable]
    public struct ColorCombination {
        public Color obstacleColor;
        public Color groundColor;

        public ColorCombination(Color _color1, Color _color2) {
            obstacleColor = _color1;
            groundColor = _color2;
        }
    }

    /// <summary>
    /// Sets inMenu back to true and sets score to 0 on both boards, then calls Recover; after Died
    /// has cleared the save flag, that call changes nothing.
    /// </summary>
    public void Reset() {
        reset = true;
        dead = false;
        isPlaying = true;
        playerSeen = false;
        playerAlert = false;
        firstSeen = false;
        inMenu = true;
        score = 0;
        inGameScoreBoard.text = score.ToString();
        inMenuScoreBoard.text = score.ToString();

        player.SetActive(true);
        player.GetComponent<Controller>().Reset();

        Recover();

        // Started by name, so it can also be stopped by name; reset stays true for only 0.05 s,
        // one pulse other scripts can poll for.
        StartCoroutine("ResetTimer");
    }

    public void Save() {
        // Marks a resumable run; Recover acts only when this is 1, and Died sets it back to 0.
        PlayerPrefs.SetInt("save", 1);
        PlayerPrefs.SetInt("playerSeen", playerSeen ? 1 : 0);
        PlayerPrefs.SetInt("playerAlert", playerAlert ? 1 : 0);
        PlayerPrefs.SetInt("score", score);
        PlayerPrefs.SetString("playerPosition", player.transform.position.ToString());
        PlayerPrefs.SetInt("playerHealth", player.GetComponent<Controller>().health);

        mapMaker.Save();
        spawner.Save();
        playerAbilities.Save();
    }

    public void Recover() {
        if (PlayerPrefs.HasKey("save")) {
            if (PlayerPrefs.GetInt("save") == 1) {
                // A recovered run starts not playing; the other fields come straight from the
                // stored keys.
                isPlaying = false;
                playerSeen = PlayerPrefs.GetInt("playerSeen") == 1;
                playerAlert = PlayerPrefs.GetInt("playerAlert") == 1;
                score = PlayerPrefs.GetInt("score");
                inGameScoreBoard.text = score.ToString();
                inMenuScoreBoard.text = score.ToString();
                player.transform.position = Utility.StringToVector3(PlayerPrefs.GetString("playerPosition"));
                player.GetComponent<Controller>().health = PlayerPrefs.GetInt("playerHealth");
            }
        }
    }

    public void StartLevel() {
        // With a save present nothing changes here, so the recovered score and flags carry into
        // the level.
        if (PlayerPrefs.GetInt("save") == 0) {
            dead = false;
            isPlaying = true;
            playerSeen = false;
            playerAlert = false;
            firstSeen = false;
            inMenu = false;
            score = 0;
        }
    }

    IEnumerator ResetTimer() {
        yield return new WaitForSeconds(0.05f);
        reset = false;
    }

    void ToMenu() {
        inMenu = true;
    }

    void Update() {
        if (playerSeen || playerAlert) {
            // currentTime marks the first frame of detection, so the pulse starts from the
            // standard color rather than at some point mid-cycle.
            if (!firstSeen) {
                currentTime = Time.time;
                firstSeen = true;
            }
            // Alert takes precedence over seen when both are set.
            if (playerAlert) {
                // PingPong(t, 1) goes 0→1→0 every 2 s: 0.5 s after detection the blend is 0.5, at
                // 1 s it is fully the alert color, and at 1.5 s it is back to 0.5.
                cam.backgroundColor = Color.Lerp(standardBackgroundColor, playerAlertBackgroundColor, Mathf.PingPong(Time.time - currentTime, 1));
                ground.material.color = Color.Lerp(firstGroundColor, playerAlertBackgroundColor, Mathf.PingPong(Time.time - currentTime, 1));
                blackUnlit.color = Color.Lerp(standardBackgroundColor, playerAlertBackgroundColor, Mathf.PingPong(Time.time - currentTime, 1));
            } else {
                cam.backgroundColor = Color.Lerp(standardBackgroundColor, playerSeenBackgroundColor, Mathf.PingPong(Time.time - currentTime, 1));
                ground.material.color = Color.Lerp(firstGroundColor, playerSeenBackgroundColor, Mathf.PingPong(Time.time - currentTime, 1));
                blackUnlit.color = Color.Lerp(standardBackgroundColor, playerSeenBackgroundColor, Mathf.PingPong(Time.time - currentTime, 1));
            }
        } else {
            // Clearing firstSeen lets the next detection restart the pulse from zero.
            firstSeen = false;
            cam.backgroundColor = standardBackgroundColor;
            ground.material.color = firstGroundColor;
            blackUnlit.color = standardBackgroundColor;
        }
    }

    public void Died() {
        // Clearing the save flag first means the Recover call inside Reset below restores nothing.
        PlayerPrefs.SetInt("save", 0);
        mapMaker.StartGenerating(true);
        dead = true;

        if (score > highscore) {
            highscore = score;
            PlayerPrefs.SetInt("highscore", highscore);
            // The score is sent to the leaderboard only for a signed-in user; the local highscore
            // is stored in either case.
            if (Social.localUser.authenticated) {
                Social.ReportScore(highscore, CONSTANTSCLASS.leaderboard_highscore, (bool success) => { });
            }
        }

        // Range(int, int) excludes the upper bound, so chanceForAds 0.25 gives Range(0, 4) and a
        // 1-in-4 ad; 0.3 truncates 3.33 to 3, giving 1 in 3.
        int rand = UnityEngine.Random.Range(0, (int)(1f / chanceForAds));
        Debug.Log(rand);
        if (rand == 0 && !adsRemoved) {
            StartCoroutine(ShowAd());
        } else {
            canvasMainMenu.Died();
        }
        // Runs at once, while ShowAd is still waiting, so the game state is reset before the death
        // menu appears.
        Reset();
    }

    public void ToMainMenu() {
        mapMaker.StartGenerating(true);
        canvasMainMenu.Died();
        Reset();
    }

    public void AddScore() {
        Social.ReportProgress("ACHIEVEMENT_KILLS_ID", 100.0f, (bool success) => { });
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_COUNTER_1_ID", 1, (bool success) => { });
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_COUNTER_2_ID", 1, (bool success) => { });
            GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_COUNTER_3_ID", 1, (bool success) => { });
        // Score goes up by one and both boards show the new value.
        score++;
        inGameScoreBoard.text = score.ToString();
        inMenuScoreBoard.text = score.ToString();
    }

    public IEnumerator ShowAd() {
        // Waits at most 3 s for an ad, so the menu comes back without one.
        float giveUpTime = Time.time + 3f;
        while (!Advertisement.IsReady() && Time.time < giveUpTime) {
            yield return null;
        }
        if (Advertisement.IsReady()) Advertisement.Show();
        // After Show, or after giving up, waits 0.3 s before the death menu opens.
        yield return new WaitForSeconds(0.3f);
        canvasMainMenu.Died();
    }
    bool firstAd;

    public bool adsRemoved;

    void OnApplicationPause(bool pauseStatus) {
        // Only a pause in the middle of a run counts: the pause menu opens, the highscore is
        // stored, and the full save runs once the map generator has begun.
        if (pauseStatus && !inMenu) {
            canvasMainMenu.Pause();
            if (score > highscore) {
                highscore = score;
                PlayerPrefs.SetInt("highscore", highscore);
            }
            if (mapMaker.began) {
                Save();
            }
        }
    }
}
