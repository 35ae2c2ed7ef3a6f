using UnityEngine;

/// <summary>
/// Fires pooled bullets from Main's bulletPrefab, at most one every msBetweenShots.
/// </summary>
public class GunController : MonoBehaviour {

	public float msBetweenShots;
	public float muzzleVelocity;
	float nextShotTime;

	public void Shoot(Vector3 target) {
		if (Time.time >= nextShotTime) {
			nextShotTime = Time.time + msBetweenShots / 1000;
			Vector3 direction = target - transform.position;
			direction.y = 0;
			PoolManager.instance.ReuseObject(Main.instance.bulletPrefab, transform.position, Quaternion.LookRotation(direction), muzzleVelocity);
		}
	}

	public void Reset() {
		nextShotTime = 0;
	}
}
