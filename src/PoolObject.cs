/*
 * Base for pooled objects: an empty reuse hook, and a Destroy that only deactivates the object.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour {
	public virtual void OnObjectReuse (float newSpeed) {

	}

	protected void Destroy() {
		gameObject.SetActive(false);
	}
}
