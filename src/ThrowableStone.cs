/*
 * A thrown stone that travels forward and raycasts each step ahead; the raycast path and
 * OnCollisionEnter run the same reaction. On impact it starts a SoundVisualizer ring of size
 * hearRange*8 that destroys the stone once the ring ends. It also hides the mesh, stops moving and
 * turns enemies within hearRange toward the impact.
 */
using UnityEngine;

[RequireComponent (typeof (SoundVisualizer))]
public class ThrowableStone : MonoBehaviour {

	public float speed = 10;
	public LayerMask collisionMask;
	TrailRenderer trail;
	float trailTime;
	public float hearRange;
	GameObject[] enemys;

	void Awake() {
		trail = GetComponent<TrailRenderer>();
		trailTime = trail.time;
		// Enemies are collected once, so only those tagged "Enemy" when the stone appears can hear
		// it.
		enemys = GameObject.FindGameObjectsWithTag("Enemy");
		GetComponent<SoundVisualizer>().mapMaker = FindObjectOfType<MapMaker>();
	}

	void ResetTrail () {
		trail.time = trailTime;
	}

	void Update () {
		float moveDistance = speed * Time.deltaTime;
		CheckCollisions (moveDistance);
		transform.Translate(Vector3.forward * Time.deltaTime * speed);
	}
	
	
	
	void CheckCollisions(float moveDistance) {
		Ray ray = new Ray(transform.position, transform.forward);
		RaycastHit hit;
		
		if (Physics.Raycast(ray, out hit, moveDistance, collisionMask)) {
			OnHitObject ();
		}
	}
	
	void OnHitObject() {
			GetComponent<SoundVisualizer>().Footstep(hearRange * 8, 2, true);
			GetComponent<Renderer>().enabled = false;
			speed = 0;
			for (int i = 0; i < enemys.Length; i++) {
				// Example with hearRange 10: an enemy 6 units away runs to the impact, one 3 units
				// away only turns toward it, and one 12 units away ignores it.
				if ((enemys[i].transform.position - transform.position).magnitude < hearRange) {
					if ((enemys[i].transform.position - transform.position).magnitude > 4) enemys[i].GetComponent<Enemy>().RunToPoint(transform.position);
					else enemys[i].GetComponent<Enemy>().RotateToPoint(transform.position);
				}

			}
	}

	void OnCollisionEnter(Collision c) {
			GetComponent<SoundVisualizer>().Footstep(hearRange * 8, 2, true);
			GetComponent<Renderer>().enabled = false;
			speed = 0;
			for (int i = 0; i < enemys.Length; i++) {
				if ((enemys[i].transform.position - transform.position).magnitude < hearRange) {
					if ((enemys[i].transform.position - transform.position).magnitude > 4) enemys[i].GetComponent<Enemy>().RunToPoint(transform.position);
					else enemys[i].GetComponent<Enemy>().RotateToPoint(transform.position);
				}
			}
	}
}
