/*
 * A pooled bullet that moves forward each frame and raycasts its step ahead before moving, so it
 * cannot pass through a collider within one step. A hit damages a Player-tagged target and
 * deactivates the bullet for reuse.
 */
using UnityEngine;

public class Projectile : PoolObject {

	public LayerMask collisionMask;
	float speed = 10;
	TrailRenderer trail;
	float trailTime;

	void Awake() {
		trail = GetComponent<TrailRenderer>();
		trailTime = trail.time;
	}

	public override void OnObjectReuse(float newSpeed)
	{
		speed = newSpeed;
		// Hides the trail for 0.1 s after reuse; ResetTrail then restores the length captured in
		// Awake.
		trail.time = -1;
		Invoke("ResetTrail", .1f);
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
			OnHitObject (hit.collider, hit.point);
		}
	}

	void OnHitObject(Collider c, Vector3 hitPoint) {
			if (c.gameObject.tag == "Player") c.gameObject.GetComponent<Controller>().Damage(hitPoint, transform.forward);
			gameObject.SetActive(false);
	}

	void OnCollisionEnter(Collision c) {
		if (c.gameObject.tag == "Player") c.gameObject.GetComponent<Controller>().Damage(c.contacts[0].point, transform.forward);
		gameObject.SetActive(false);
	}
}
