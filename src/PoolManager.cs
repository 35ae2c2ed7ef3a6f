/*
 * Pools are keyed by prefab and used round robin: each reuse takes the front object, puts it
 * straight back at the end, activates it, places it and calls its PoolObject's OnObjectReuse.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of a prefab and hands them out in turn instead of instantiating.
/// </summary>
public class PoolManager : MonoBehaviour {

	Dictionary<GameObject, Queue<GameObject>> poolDictionary = new Dictionary<GameObject, Queue<GameObject>>();

	static PoolManager _instance;
	public static PoolManager instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType<PoolManager>();
			}
			return _instance;
		}
	}

	public void CreatePool(GameObject prefab, int poolSize) {
		// A second CreatePool for the same prefab changes nothing, even with a larger size.
		if (!poolDictionary.ContainsKey(prefab)) {
			poolDictionary.Add(prefab, new Queue<GameObject>());

			GameObject poolHolder = new GameObject(prefab.name + " pool");
			poolHolder.transform.parent = transform;

			for (int i = 0; i < poolSize; i++) {
				GameObject newObject = Instantiate(prefab);
				newObject.SetActive(false);
				newObject.transform.parent = poolHolder.transform;
				poolDictionary[prefab].Enqueue(newObject);
			}
		}
	}

	public void ReuseObject(GameObject prefab, Vector3 position, Quaternion rotation, float speed) {
		// A prefab without a pool does nothing; with a pool of 3, the fourth reuse takes back the
		// first object even if it is still in use.
		if (poolDictionary.ContainsKey(prefab)) {
			GameObject objectToReuse = poolDictionary[prefab].Dequeue();
			poolDictionary[prefab].Enqueue(objectToReuse);

			objectToReuse.SetActive(true);
			objectToReuse.transform.position = position;
			objectToReuse.transform.rotation = rotation;
			objectToReuse.GetComponent<PoolObject>().OnObjectReuse(speed);
		}
	}
}
