/*
 * Draws expanding, fading rings from a pool of four circle children, used round robin. Footstep
 * starts a ring through the SoundLerp coroutine. While the MapMaker is generating, rings stop
 * early and Update rebuilds the pool every frame, so mapMaker must be set before Update runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundVisualizer : MonoBehaviour {

	public Transform circlePrefab;
	Transform[] circles;
	int circleIndex;

	public int size;
	public float barSize;
	public float barSpeed;
	public bool footstep;

	Queue<RectTransform> shuffledBars;
	public MapMaker mapMaker;

	// Use this for initialization
	void Start () {
		Reset ();
	}

	/// <summary>
	/// Destroys every child, including earlier circles, before making four new ones at zero scale.
	/// </summary>
	public void Reset () {
		foreach (Transform child in transform) {
			Destroy(child.gameObject);
		}

		circles = new Transform[4];
		for (int i = 0; i < 4; i++) {
			circles[i] = Instantiate(circlePrefab, transform.position, Quaternion.Euler(90, 0, 0));
			circles[i].localScale = Vector3.zero;
			circles[i].parent = transform;
		}

	}

	// Update is called once per frame
	void Update () {
		if (mapMaker.Generating) Reset();

		if (footstep) {
		Footstep(barSize, barSpeed, false);
			footstep = false;
		}
	}

	public void Footstep(float _barSize, float _barSpeed, bool destroy) {
		if (!mapMaker.Generating) {
			circles[circleIndex].GetComponent<Renderer>().material.color = Color.white;
			StartCoroutine(SoundLerp(circleIndex, _barSpeed, _barSize, destroy));
			circleIndex++;
			if (circleIndex == 4) circleIndex = 0;
		}
	}

	IEnumerator SoundLerp (int i, float _barSpeed, float _barSize, bool destroy){
		float lerpPercent = 0;
		Material circleMat = circles[i].GetComponent<Renderer>().material;
		Color initialColor = circleMat.color;
		while (true) {
			// Closes a fixed fraction of the gap to 1 each frame. Example: with barSpeed 2 and
			// 0.02 s frames, each step closes 4%, so reaching 0.95 takes about 74 frames.
			lerpPercent = Mathf.Lerp(lerpPercent, 1, _barSpeed * Time.deltaTime);
			circles[i].localScale = Vector3.one * _barSize * lerpPercent;
			circleMat.color = Color.Lerp(initialColor, Color.clear, lerpPercent);
			if (lerpPercent >= .95f || mapMaker.Generating) {
				break;
			}
			yield return null;
		}
		// With destroy set, the whole object goes when the ring ends; the scale reset below still
		// runs, because Destroy takes effect later.
		if (destroy) Destroy(gameObject);
		circles[i].localScale= Vector3.zero;
	}
}
