using System.Collections;
using UnityEngine;

/// <summary>
/// A guard's sight: a few times a second, targets in range, within half the view angle of the
/// facing (angleOffset) and not behind an obstacle go to Enemy.PlayerSeen. The player's reports
/// nothing.
/// </summary>
public class FieldOfView : MonoBehaviour {

	public float viewRadius;
	[Range(0, 360)]
	public float viewAngle;

	public LayerMask targetMask;
	public LayerMask obstacleMask;

	public float angleOffset;

	void Start() {
		if (GetComponent<Enemy>() != null) {
			StartCoroutine("FindTargetsWithDelay");
		}
	}

	IEnumerator FindTargetsWithDelay() {
		while (true) {
			yield return new WaitForSeconds(.2f);
			FindVisibleTargets();
		}
	}

	void FindVisibleTargets() {
		Collider[] targetsInViewRadius = Physics.OverlapSphere(transform.position, viewRadius, targetMask);

		foreach (Collider targetCollider in targetsInViewRadius) {
			Transform target = targetCollider.transform;
			Vector3 dirToTarget = (target.position - transform.position).normalized;
			if (Vector3.Angle(DirFromAngle(angleOffset), dirToTarget) < viewAngle / 2) {
				float dstToTarget = Vector3.Distance(transform.position, target.position);
				if (!Physics.Raycast(transform.position, dirToTarget, dstToTarget, obstacleMask)) {
					GetComponent<Enemy>().PlayerSeen(target.position);
				}
			}
		}
	}

	Vector3 DirFromAngle(float angleInDegrees) {
		return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
	}
}
