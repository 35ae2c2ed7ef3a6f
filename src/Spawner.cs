/*
 * Owns a fixed set of enemies, gives them start points and patrol routes, and raises an alert when
 * the player stays seen. Start must run before the other methods, because it creates the
 * enemyAmount instances they index. If Recover runs before SpawnEnemys, spawning keeps the
 * restored positions and routes; SpawnEnemys clears that flag afterward. Enemies report sightings
 * through inSight, and Update alerts when Main still flags the player seen but no sighting has
 * come in for waitTime seconds.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour {

	public Enemy enemy;
	Enemy[] enemys;
	public int enemyAmount;
	public float locationRange;
	public float enemyRange;
	public MapGenerator2 map;
	private Main main;
	public bool alerted;
	private float lastSeenTime;
	public float waitTime;
	bool recover;

	void Start() {
		main = GameObject.FindWithTag("Main").GetComponent<Main>();
		enemys = new Enemy[enemyAmount];
		for (int i = 0; i < enemyAmount; i++) {
		enemys[i] = Instantiate(enemy, new Vector3(0, 1, 0), Quaternion.identity);
		enemys[i].transform.parent = transform;
		enemys[i].spawner = this;
		}
	}

	public void SpawnEnemys() {
		for (int i = 0; i < enemyAmount; i++) {
		SpawnEnemy(i);
		}
		StartCoroutine(StartUnits());
		recover = false;
	}

	public void Save() {
		for (int i = 0; i < enemys.Length; i++) {
			// Stores each enemy's position, route index, route length and every route point, under
			// keys suffixed by enemy index and then point index; Recover reads the same keys.
			PlayerPrefs.SetString("enemyLocation" + i, enemys[i].transform.position.ToString());
			PlayerPrefs.SetInt("targetIndex" + i, enemys[i].GetComponent<Unit>().targetLocationIndex);
			PlayerPrefs.SetInt("enemyTargetLocAmount" + i, enemys[i].GetComponent<Unit>().targetLocations.Length);
			for (int j = 0; j < enemys[i].GetComponent<Unit>().targetLocations.Length; j++) {
				PlayerPrefs.SetString("enemyTargetLoc" + i + j, enemys[i].GetComponent<Unit>().targetLocations[j].ToString());
			}
		}
	}

	public void Recover() {
		if (PlayerPrefs.HasKey("save") && PlayerPrefs.GetInt("save") == 1) {
			Debug.Log("recover");
			recover = true;
			for (int j = 0; j < enemys.Length; j++) {
				enemys[j].transform.position = Utility.StringToVector3(PlayerPrefs.GetString("enemyLocation" + j));
				// The route index falls back to the enemy's current value if its key is missing.
				enemys[j].GetComponent<Unit>().targetLocationIndex = PlayerPrefs.GetInt("targetIndex" + j, enemys[j].GetComponent<Unit>().targetLocationIndex);
				enemys[j].GetComponent<Unit>().targetLocations = new Vector3[PlayerPrefs.GetInt("enemyTargetLocAmount" + j)];
				for (int k = 0; k < PlayerPrefs.GetInt("enemyTargetLocAmount" + j); k++) {
					enemys[j].GetComponent<Unit>().targetLocations[k] = Utility.StringToVector3(PlayerPrefs.GetString("enemyTargetLoc" + j + k));
				}
			}
		}
	}

	/// <summary>
	/// Clears playerSeen, then stops each unit and zeroes its speed, one unit per frame. It then
	/// restarts StartRoutine on each unit 0.5 s apart. alerted stays true until every unit has
	/// restarted, so Update cannot start another alert in the meantime.
	/// </summary>
	IEnumerator ResetUnits() {
		main.playerSeen = false;
		for (int i = 0; i < enemys.Length; i++) {
			enemys[i].GetComponent<Unit>().StopCoroutine("FollowPath");
			enemys[i].GetComponent<Unit>().speed = 0;
			yield return null;
		}
		for (int i = 0; i < enemys.Length; i++) {
			enemys[i].GetComponent<Unit>().StartCoroutine("StartRoutine");
			yield return new WaitForSeconds(0.5f);
		}
		alerted = false;
	}
	public void inSight() {
		lastSeenTime = Time.time;
	}

	void Update() {
		// Example: with waitTime 3 and the last inSight at 10 s, the alert fires on the first
		// frame after 13 s if playerSeen is still set.
		if (Time.time > lastSeenTime + waitTime && main.playerSeen && !alerted) {
			Debug.Log("Alert");
			main.playerAlert = true;
			StartCoroutine("ResetUnits");
			alerted = true;
		}
	}

	void SpawnEnemy(int index) {
		if (!recover) {
			Vector3 newPos = map.GetRandomOpenTile(Vector3.zero, locationRange, enemyRange);
			enemys[index].transform.position = newPos + Vector3.up;
			Debug.Log("newPos");
			Vector3 lastPos = newPos;
			// Integer Random.Range excludes its maximum, so each route has 3 or 4 points; each
			// point is drawn near the previous one, starting from the spawn tile.
			int randPointNum = Random.Range(3, 5);
			enemys[index].GetComponent<Unit>().targetLocations = new Vector3[randPointNum];
			enemys[index].GetComponent<Unit>().targetLocationIndex  = 0;
			for (int i = 0; i < randPointNum;  i++) {
				Vector3 pointPos = map.GetRandomOpenTile(lastPos, locationRange, enemyRange);
				enemys[index].GetComponent<Unit>().targetLocations[i] = pointPos;
				lastPos = pointPos;
		}
		}
		// Runs for recovered enemies too, after their positions were restored.
		enemys[index].Reset();
	}

	/// <summary>
	/// If special 0 is on, it is switched off for 0.2 s first. Units then start 0.5 s apart, so
	/// three enemies start at 0.5, 1.0 and 1.5 s, each 0.2 s later in that case. These coroutines
	/// run on the spawner, not on the units.
	/// </summary>
	IEnumerator StartUnits() {
		if (main.playerAbilities.specials[0].enabled) {
			main.playerAbilities.specials[0].enabled = false;
			yield return new WaitForSeconds (0.2f);
			main.playerAbilities.specials[0].enabled = true;
		}
		yield return new WaitForSeconds(0.5f);
		for (int i = 0; i < enemys.Length; i++) {
			StartCoroutine(enemys[i].GetComponent<Unit>().StartRoutine());
			yield return new WaitForSeconds(0.5f);
		}
	}
}
