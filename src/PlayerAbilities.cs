/*
 * Tracks the player's specials and throwable stones, and handles stone aiming. Each frame, Update
 * does four things: it offers the stone button while stones remain, starts Aim on a nearby click
 * or touch, applies enabled specials to the joysticks, health and hearing range, and calls
 * SetIcons to sync the buttons. Specials turn on through StartSpecial or the Enable methods, and
 * Save, Recover and Reset keep them and the stone count in PlayerPrefs. Start must run first,
 * because it captures the Main reference and the base hearing range.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerAbilities : MonoBehaviour {

	public float playerViewRadius;
	[Range(0,360)]
	public float playerViewAngle;
	[HideInInspector]
	public float hearRange;
	public float adjHearRange;
	private float beginHearRange;
	public bool isWalking;
	/// <summary>
	/// Indices carry meaning in this class: 0 is cleared while Main reports the player seen, 2
	/// restores health, 3 quarters adjHearRange, and 1 is turned off by each Enable method.
	/// </summary>
	public Special[] specials;
	public GameObject[] buttons;
	public int dualState;
	public bool invincable;
	private Main main;
	public Transform joystickLeft;
	public Transform joystickRight;
	public Text stoneCountBoard;
	public RectTransform stoneImage;
	public int stoneCount;
	bool leftSet;
	bool rightSet;
// Throw mechanics
	public float throwWaitTime;
	private float throwCurrentTime;
	private bool throwWait;
	private bool aiming;
	public Transform dots;
	public Transform throwableStone;
	private bool cancelAiming;
	private int touchIndex;

	/// <summary>
	/// Special is a struct, so changes stick only when made through specials[i] itself;
	/// specials[i].Enable() works because an array element is a variable, but a local copy would
	/// not.
	/// </summary>
	[System.Serializable]
	public struct Special {
		public string name;
		public bool enabled;
		[Range(0,1)]
		public float chance;
		public Sprite icon;
		public GameObject attachedButton;
		public Vector2 iconSize;

		public Special(bool _enabled, float _chance, string _name, Sprite _icon, GameObject _attachedButton, Vector2 _iconSize) {
			enabled = _enabled;
			chance = _chance;
			name = _name;
			icon = _icon;
			attachedButton = _attachedButton;
			iconSize = _iconSize;
		}

		public void Enable() {
			enabled = true;
		}

	}

	void Start() {
		beginHearRange = adjHearRange;
		joystickLeft.gameObject.SetActive(true);
		main = GameObject.FindWithTag("Main").GetComponent<Main>();
	}

	public void Save() {
		for (int i = 0; i < specials.Length; i++) {
			PlayerPrefs.SetInt("special" + i, specials[i].enabled ? 1: 0);
		}
		PlayerPrefs.SetInt("stoneCount", stoneCount);
	}

	public void Recover() {
		if (PlayerPrefs.HasKey("save") && PlayerPrefs.GetInt("save") == 1) {
			for (int i = 0; i < specials.Length; i++) {
			specials[i].enabled = PlayerPrefs.GetInt("special" + i) == 1;
			}
			stoneCount = PlayerPrefs.GetInt("stoneCount");
			stoneCountBoard.text = stoneCount.ToString();
		}
	}

	/// <summary>
	/// Clears the specials, the aim and the stone count, then calls Recover, so when a save exists
	/// the saved state replaces the cleared one.
	/// </summary>
	public void Reset() {
		for (int i = 0; i < specials.Length; i++) {
			specials[i].enabled = false;
		}
		dots.localScale = Vector3.zero;
		aiming = false;
		stoneImage.anchoredPosition = new Vector2(1202, 315);
		stoneCount = 0;
		stoneCountBoard.text = stoneCount.ToString();
		Recover();
	}

	/// <summary>
	/// Rolls 0..100 and walks the specials in a cycle, giving each disabled one a band of
	/// chance*100 that starts where the last disabled band ended; each miss adds that band to
	/// combChance and, once combChance passes 1, also adds 1 to randValue. Example: four disabled
	/// specials at 0.25 and a roll of 60. Special 0 spans 0..25 and misses, giving 25 and 61.
	/// Special 1 spans 25..50 and misses, giving 50 and 62. Special 2 spans 50..75, so it is
	/// enabled.
	/// </summary>
	public void StartSpecial() {
		float randValue = Random.Range(0f, 100f);
		float combChance = 0f;
		int i = 0;
		while(true) {
			if (randValue >= combChance && randValue <= combChance + specials[i].chance * 100 && !specials[i].enabled) {
				specials[i].Enable();
				break;
			} else {
				if (!specials[i].enabled) combChance += specials[i].chance * 100;
				if (combChance > 1) randValue++;
			}
		// After a miss, the loop ends without enabling anything once at most one special is still
		// disabled.
		int enabledCount = 0;
		for (int j = 0; j < specials.Length; j++)  {
		if (specials[j].enabled) enabledCount++;
		}
		if (enabledCount >= specials.Length - 1) break;
			i++;
			if (i == specials.Length) i = 0;
		}
	}

	void Update() {
		if (stoneCount > 0 && !aiming) {
			stoneImage.anchoredPosition = new Vector2(1200f, 277f);
			stoneImage.gameObject.SetActive(true);
			Vector2 inputPos = ToLayout(Input.mousePosition);
			if ((inputPos - stoneImage.anchoredPosition).magnitude < 50 && Input.GetMouseButtonDown(0)) {
				StartCoroutine(Aim (-1, false));
			}
			for (int i = 0; i < Input.touchCount; i++) {
				if ((ToLayout(Input.touches[i].position) - stoneImage.anchoredPosition).magnitude < 50	 && !aiming && Input.touches[i].phase == TouchPhase.Began && !aiming) {
				aiming = true;
				StartCoroutine(Aim(i, true));
				break;
				}
			if (aiming) break;
			}
		} else {
			stoneImage.gameObject.SetActive(false);
		}

		// For a touch aim, lifting that finger raises cancelAiming; Aim then leaves its loop and
		// still throws.
		if (touchIndex >= 0 &&
		    Input.touches.Length > touchIndex && 
		    aiming &&
		    Input.touches[touchIndex].phase == TouchPhase.Ended) {
			cancelAiming = true;
		}

		//cancel future sight if saw
		if (main.playerSeen) specials[0].enabled = false;
		if (dualState == 1 || dualState == 2) {
			joystickRight.gameObject.SetActive(true);
		}
		if (dualState == 0) {
			joystickRight.gameObject.SetActive(false);
		}
		SetIcons();
		// While special 2 is on, health that drops to 1 is raised back to 3 on the next frame.
		if (specials[2].enabled && GetComponent<Controller>().health == 1) GetComponent<Controller>().health = 3;
		adjHearRange = specials[3].enabled ? beginHearRange / 4 : beginHearRange;
	}

	// A screen point in the 1280x720 layout of anchoredPosition, whatever the screen's shape.
	static Vector2 ToLayout(Vector2 screenPoint) {
		return new Vector2(screenPoint.x / Screen.width * 1280f, screenPoint.y / Screen.height * 720f);
	}

	/// <summary>
	/// Loops while the mouse button is held or any touch is down; each frame it casts from the
	/// camera through the pointer, sets a flat throw direction and stretches the dots along it.
	/// Whether the loop ends by release or by cancelAiming, it then spawns a stone facing throwDir,
	/// takes one stone from the count and clears both aiming flags.
	/// </summary>
	IEnumerator Aim(int _touchIndex, bool withTouch) {
		touchIndex = _touchIndex;
		Debug.Log("aiming");
		aiming = true;
		Vector3 throwDir = Vector3.zero;
		while (Input.GetMouseButton(0) || Input.touchCount > 0) {
			if (cancelAiming) break;
			if (!withTouch) {
				Ray camRay = Camera.main.ScreenPointToRay(Input.mousePosition);
				stoneImage.anchoredPosition = ToLayout(Input.mousePosition);
				RaycastHit camHit;
				if (Physics.Raycast(camRay, out camHit)) {
				throwDir = (camHit.point - transform.position).normalized;
				throwDir = new Vector3(throwDir.x, 0, throwDir.z);
				}
			}
			if (withTouch && touchIndex < Input.touchCount) {
				Ray camRay = Camera.main.ScreenPointToRay(Input.touches[touchIndex].position);
				stoneImage.position = Input.touches[touchIndex].position;
				RaycastHit camHit;
				if (Physics.Raycast(camRay, out camHit)) {
					throwDir = (camHit.point - transform.position).normalized;
					throwDir = new Vector3(throwDir.x, 0, throwDir.z);
				}
			}
			// The dots run from the player to the first obstacle along throwDir: length
			// hit.distance, texture tiled three times per unit, centred halfway, and laid flat by
			// the 90-degree turn on x.
			Ray ray = new Ray(transform.position, throwDir);
			Quaternion targetDirection = Quaternion.LookRotation(throwDir);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				dots.localScale = new Vector3(.3f, hit.distance, 1);
				dots.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1, dots.localScale.y * 3);
				dots.position = transform.position + throwDir * hit.distance / 2;
				dots.eulerAngles = Vector3.up * targetDirection.eulerAngles.y + Vector3.right * 90;
			}
			yield return null;
		}
		dots.localScale = Vector3.zero;
		Instantiate(throwableStone, transform.position, Quaternion.LookRotation(throwDir));
		stoneCount--;
		stoneCountBoard.text = stoneCount.ToString();
		aiming = false;
		cancelAiming = false;
	}

	/// <summary>
	/// Keeps the icons packed from button 0. For each special, an enabled, unattached special with
	/// an icon takes the first button with no sprite, and a disabled one is detached. An attached
	/// one is also detached if button 0 is empty, or if button 1 is empty and it is not on button
	/// 0, and it is attached again on the next call. Example: with icons on buttons 0 and 1,
	/// disabling the first clears button 0, so the second leaves button 1 and moves to button 0 on
	/// the next frame.
	/// </summary>
	void SetIcons () {
		for (int i = 0; i < specials.Length; i++) {
			if (specials[i].icon != null && specials[i].enabled && specials[i].attachedButton == null) {
				for (int j = 0; j < buttons.Length; j++) {
					if (buttons[j].GetComponent<Image>().sprite == null) {
					buttons[j].GetComponent<Image>().sprite = specials[i].icon;
					buttons[j].GetComponent<Image>().color = Color.white;
					buttons[j].GetComponent<RectTransform>().sizeDelta = specials[i].iconSize;
					specials[i].attachedButton = buttons[j];
					break;
					}
				}
			}
			if (specials[i].attachedButton != null) {
				if (specials[i].enabled == false) {
					specials[i].attachedButton.GetComponent<Image>().color = Color.clear;
					specials[i].attachedButton.GetComponent<Image>().sprite = null;
					specials[i].attachedButton = null;
				}
			}
			if (specials[i].attachedButton != null) {
				if (buttons[0].GetComponent<Image>().sprite == null ||
				    (buttons[1].GetComponent<Image>().sprite == null && specials[i].attachedButton != buttons[0])) {
					specials[i].attachedButton.GetComponent<Image>().color = Color.clear;
					specials[i].attachedButton.GetComponent<Image>().sprite = null;
					specials[i].attachedButton = null;
				}
			}
		}
	}

	public void EnableFutureSight() {
		specials[0].enabled = true;
		specials[1].enabled = false;
		main.isPlaying = true;
	}

	public void EnableArmor() {
		specials[2].enabled = true;
		specials[1].enabled = false;
		main.isPlaying = true;
	}

	public void EnableMute() {
		specials[3].enabled = true;
		specials[1].enabled = false;
		main.isPlaying = true;
	}

	public void AddStone() {
		// The count is capped at 10 stones; further calls change nothing.
		if (stoneCount < 10) {
			stoneCount++;
			stoneCountBoard.text = stoneCount.ToString();
		}
	}
}
