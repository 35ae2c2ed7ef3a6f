using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

//Handeles actions in the main menu and game UI.
public class CanvasMainMenu : MonoBehaviour {
    //Tutorial messages
    public string arcademodeDescription;
    public GameObject arcademodeBox;
    public GameObject storymodeBox;
    public Text descriptionBox;

    //Play button with pause/restart icons.
    public Image playImage;

    //Dual state button visual references.
    public GameObject buttonOn;
    public GameObject buttonOff;
    public GameObject buttonAuto;


    public GameObject settingsMenu; //Canvas for the settings menu.
    public GameObject scoreShower; //Canvas for the share options.
    public GameObject saveButton; //Save button is changed while pause.
    public GameObject removeAdsButton; //Button to remove ads.

    //Change of play icon
    public Sprite playButtonIcon;
    public Sprite restartButtonIcon;
    public Sprite pauseButtonIcon;

    //Different button states taht will be used.
    public Sprite normalButton;
    public Sprite pressedButton;

    public GameObject secondJoyStick; //Second joystick that will be spawned or removed.
    private Main main;
    public Text highscoreText; //Highscore shown in main menu.
    private GameObject gameCanvas;
    private Camera cam;
    private Transform player;
    public PlayerAbilities playerAbilities; //PlayerAbilities used for stats.

    //Special pick canvas object to be activated when there are multiple entangle's
    public GameObject specialPick;
    public MapMaker mapMaker; //MapMaker used to get the current map.

    private bool isPaused; //Bool that will be true when the player is in pause.

    void Start() {
        player = GameObject.FindWithTag("Player").transform;
        cam = Camera.main;

        //GetMenu
        gameCanvas = GameObject.FindWithTag("MainCanvas");

        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        highscoreText.text = main.highscore.ToString();
        descriptionBox.text = arcademodeDescription;

        //Get the dual state button based on the saved value.
        if(PlayerPrefs.HasKey("DualState")) {
            switch(PlayerPrefs.GetInt("DualState")) {
                case 0:
                    DualOff();
                    break;
                case 1:
                    DualOn();
                    break;
                case 2:
                    DualAuto();
                    break;
                default:
                    DualOff();
                    break;
            }
        } else {
            DualOff();
        }

        //Hide all the irrelevant menu's
        settingsMenu.SetActive(false);
        saveButton.SetActive(false);
        gameCanvas.SetActive(false);
        scoreShower.SetActive(false);
        //Start camera movement.
        StartCoroutine("Startcam");
    }

    void Update() {
        //Show the special pick while that special is active and hold the game.
        if (playerAbilities.specials[1].enabled) {
            specialPick.SetActive(true);
            main.isPlaying = false;
        } else {
            specialPick.SetActive(false);
        }
    }

    //Coroutine for spawnin in the Camera.
    IEnumerator Startcam() {
        yield return new WaitForSeconds(0.1f);
        cam.transform.position = new Vector3(main.grid.gridWorldSize.x / 2 - 1.5f, 11, main.grid.gridWorldSize.y / 2 - 5);
        
        if(mapMaker.xOffset == 1) {
            cam.transform.position += Vector3.right * mapMaker.vector3Offset.x;
        } else {
            cam.transform.position += Vector3.right * (mapMaker.vector3Offset.x - (mapMaker.currentMap.mapSize.x * mapMaker.tileSize) + mapMaker.tileSize);
        }

        cam.orthographicSize = main.grid.gridWorldSize.y / 2 + 7.5f;

        cam.GetComponent<Blur>().enabled = true;
        cam.GetComponent<Blur>().iterations = 2;
    }

    //When the player dies these actions will take place.
    public void Died() {
        StartCoroutine("camToMap");
        foreach(Transform child in transform) {
            child.gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt("save") == 1) {
            playImage.sprite = playButtonIcon;
        } else {
            playImage.sprite = restartButtonIcon;
        }
        gameCanvas.SetActive(false);
        settingsMenu.SetActive(false);
        scoreShower.SetActive(false);
        foreach(Transform child in gameCanvas.transform) {
            child.gameObject.SetActive(false);
        }

        specialPick.SetActive(false);
        foreach (Transform child in saveButton.transform.parent) {
            child.gameObject.SetActive(true);
        }
        saveButton.SetActive(false);
        highscoreText.text = main.highscore.ToString();
    }

    //Coroutine for moving the camera to the whole map view.
    IEnumerator camToMap() {
        StopCoroutine("camToPlayer");
        float lerpPercent = 0;
        cam.GetComponent<Blur>().enabled = true;
        while(true) {
            lerpPercent = Mathf.Lerp(lerpPercent, 1, Time.deltaTime * 2);
            if (mapMaker.xOffset == 1) {
                cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(main.grid.gridWorldSize.x / 2 - 1.5f, 11, main.grid.gridWorldSize.y / 2 - 5) +
                     Vector3.right * mapMaker.vector3Offset.x, lerpPercent);
            } else {
                cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(main.grid.gridWorldSize.x / 2 - 1.5f, 11, main.grid.gridWorldSize.y / 2 - 5) +
                     Vector3.right * (mapMaker.vector3Offset.x - mapMaker.currentMap.mapSize.x * mapMaker.tileSize + mapMaker.tileSize), lerpPercent);
            }
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, main.grid.gridWorldSize.y / 2 + 7.5f, lerpPercent);
            cam.GetComponent<Blur>().iterations = Mathf.RoundToInt(Mathf.Lerp(cam.GetComponent<Blur>().iterations, 2, lerpPercent));
            if(lerpPercent >= 0.5f) {
                if (mapMaker.xOffset == 1) {
                    cam.transform.position = new Vector3(main.grid.gridWorldSize.x / 2 - 1.5f, 11, main.grid.gridWorldSize.y / 2 - 5) + Vector3.right * mapMaker.vector3Offset.x;
                } else {
                    cam.transform.position = new Vector3(main.grid.gridWorldSize.x / 2 - 1.5f, 11, main.grid.gridWorldSize.y / 2 - 5) + 
                        Vector3.right * (mapMaker.vector3Offset.x - mapMaker.currentMap.mapSize.x * mapMaker.tileSize + mapMaker.tileSize);
                }
                
                cam.orthographicSize = main.grid.gridWorldSize.y / 2 + 7.5f;
                cam.GetComponent<Blur>().iterations = 2;
                break;
            }
            yield return null;
        }
    }

    //Coroutine for moving the camera to the player.
    IEnumerator camToPlayer() {
        StopCoroutine("camToMap");
        float lerpPercent = 0;
        foreach (Transform child in transform) {
            child.gameObject.SetActive(false);
        }
        while (true) {
            lerpPercent = Mathf.Lerp(lerpPercent, 1, Time.deltaTime * 2);
            cam.transform.position = Vector3.Lerp(cam.transform.position, new Vector3(player.position.x, 11, player.position.z), lerpPercent);
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, 9, lerpPercent);
            cam.GetComponent<Blur>().iterations = Mathf.RoundToInt(Mathf.Lerp(cam.GetComponent<Blur>().iterations, 0, lerpPercent));
            if (lerpPercent >= 0.5f) {
                cam.transform.position = new Vector3(player.position.x, 11, player.position.z);
                cam.orthographicSize = 9;
                cam.GetComponent<Blur>().iterations = 0;
                cam.GetComponent<Blur>().enabled = false;
                break;
            }
            yield return null;
        }
    }

    //Open settings menu
    public void ToggleSettingsMenu() {
        if (!settingsMenu.activeInHierarchy) {
            settingsMenu.SetActive(true);
            if (main.adsRemoved) {
                removeAdsButton.SetActive(false);
            }
            arcademodeBox.SetActive(false);
            storymodeBox.SetActive(false);
            scoreShower.SetActive(false);
            descriptionBox.gameObject.SetActive(false);
        } else {
            settingsMenu.SetActive(false);
            if(!isPaused) {
                arcademodeBox.SetActive(true);
                storymodeBox.SetActive(true);
                descriptionBox.gameObject.SetActive(true);
            } else {
                scoreShower.SetActive(true);
            }
            
        }
    }

    //Switch to First person shooting controls
    public void DualOn() {
        buttonOn.GetComponent<Image>().sprite = pressedButton;
        buttonOff.GetComponent<Image>().sprite = normalButton;
        buttonAuto.GetComponent<Image>().sprite = normalButton;
        playerAbilities.dualState = 1;
        PlayerPrefs.SetInt("DualState", 1);
        secondJoyStick.SetActive(true);
    }

    //Switch to Third person shooting controls
    public void DualOff() {
        buttonOn.GetComponent<Image>().sprite = normalButton;
        buttonOff.GetComponent<Image>().sprite = pressedButton;
        buttonAuto.GetComponent<Image>().sprite = normalButton;
        playerAbilities.dualState = 0;
        PlayerPrefs.SetInt("DualState", 0);
        secondJoyStick.SetActive(false);
    }

    //Switch to Automatic shooting controls
    public void DualAuto() {
        buttonOn.GetComponent<Image>().sprite = normalButton;
        buttonOff.GetComponent<Image>().sprite = normalButton;
        buttonAuto.GetComponent<Image>().sprite = pressedButton;
        playerAbilities.dualState = 2;
        PlayerPrefs.SetInt("DualState", 2);
        secondJoyStick.SetActive(true);
    }

    //When the game get's paused.
    public void Pause() {
        StartCoroutine("camToMap");
        main.isPlaying = false;
        isPaused = true;

        gameCanvas.SetActive(false);
        playImage.sprite = pauseButtonIcon;

        foreach (Transform child in transform) {
            child.gameObject.SetActive(true);
        }
        foreach (Transform child in saveButton.transform.parent) {
            child.gameObject.SetActive(false);
        }
        saveButton.SetActive(true);
        settingsMenu.SetActive(false);
        arcademodeBox.SetActive(false);
        storymodeBox.SetActive(false);
        descriptionBox.gameObject.SetActive(false);
        scoreShower.SetActive(true);
    }

    //If paused the game cancles, else quit app.
    public void Quit() {
        if (!isPaused) {
            Application.Quit();
        } else {
            if (!main.playerSeen && !main.playerAlert) {
                main.Save();
                main.ToMainMenu();
                isPaused = false;
            }
        }
    }

    //Remove the save data.
    public void RemoveProgression() {
        PlayerPrefs.SetInt("save", 0);
        main.mapMaker.StartGenerating(true);
        main.canvasMainMenu.Died();
        main.Reset();
        isPaused = false;
    }

    //Either return to game or start the game.
    public void Play() {
        StartCoroutine("camToPlayer");
        main.isPlaying = true;
        main.inMenu = false;
        if (!isPaused) {
            main.StartLevel();
        }
        isPaused = false;
        gameCanvas.SetActive(true);

        //Activate all the gamecanvas buttons but the menu
        foreach(Transform child in gameCanvas.transform) {
            child.gameObject.SetActive(true);
        }

        foreach(Transform child in transform) {
            child.gameObject.SetActive(false);
        }

        
    }
}
