/*
 * A stone pickup that shows its children only while the player is within minPlayerDis, while
 * circle spins every frame. A tap or click whose ray hits this object's collider adds a stone and
 * destroys the pickup. Touches are checked first; the mouse counts only when no touch is down.
 */
using UnityEngine;

public class Stone : MonoBehaviour {

	PlayerAbilities playerAbilities;
	public Transform circle;
	public float minPlayerDis;
	public LayerMask stoneLayerMask;
	bool clicked;
	// Use this for initialization

	void Start () {
		playerAbilities = GameObject.FindWithTag("Player").GetComponent<PlayerAbilities>();
		foreach (Transform child in transform) {
			child.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		circle.localEulerAngles += Vector3.forward * Time.deltaTime * 15;
		// Compares squared lengths. Example: with minPlayerDis 3, a player 2.9 units away counts
		// as near, since 8.41 < 9.
		if ((playerAbilities.transform.position - transform.position).sqrMagnitude < Mathf.Pow(minPlayerDis, 2)) {
			foreach (Transform child in transform) {
				child.gameObject.SetActive(true);
			}
			if (Input.touchCount > 0) {
				for (int i = 0; i < Input.touchCount; i++) {
					if (Input.touches[i].phase == TouchPhase.Began) {
						Ray ray = Camera.main.ScreenPointToRay(Input.touches[i].position);
						RaycastHit hit;
						// clicked and the break stop a second touch in the same frame from adding
						// another stone, since the destroyed object lingers until the frame ends.
						if (Physics.Raycast (ray, out hit, 100, stoneLayerMask) && !clicked) {
							if (hit.collider.gameObject == gameObject) {
								clicked = true;
								playerAbilities.AddStone();
								Destroy(gameObject);
								break;
							}
						}
					}
				}
			} else if (Input.GetMouseButtonDown(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast (ray, out hit, 100, stoneLayerMask)) {
					if (hit.collider.gameObject == gameObject) {
						// The pickup is destroyed even when AddStone's cap of 10 leaves the count
						// unchanged.
						playerAbilities.AddStone();
						Destroy(gameObject);
					}
				}
			}
		} else {
			foreach (Transform child in transform) {
				child.gameObject.SetActive(false);
			}
		}
	}
}
