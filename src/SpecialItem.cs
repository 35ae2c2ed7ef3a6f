using UnityEngine;

public class SpecialItem : MonoBehaviour {

	void OnTriggerEnter(Collider c) {
		Debug.Log ("collided");
		// Grants one random special to the entering collider's PlayerAbilities, then removes the
		// item.
		c.GetComponent<PlayerAbilities>().StartSpecial();
		Destroy(gameObject);
	}
}
