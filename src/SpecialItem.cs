using UnityEngine;

public class SpecialItem : MonoBehaviour {

	void OnTriggerEnter(Collider c) {
		if (c.GetComponent<PlayerAbilities>() == null) return;
		Debug.Log ("collided");
		// Grants one random special to the entering player's PlayerAbilities, then removes the
		// item.
		c.GetComponent<PlayerAbilities>().StartSpecial();
		Destroy(gameObject);
	}
}
