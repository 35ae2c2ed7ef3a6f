/*
 * Builds a sequence of procedurally generated levels, each a MapGenerator2 instance parented under
 * a shared holder object, and carries the player from one level's exit to the next level's
 * entrance. Reset starts a fresh run and generates the first map after a short delay. Reaching the
 * exit calls StartGenerating, which mirrors the next map along x, hides the player and enemies,
 * and generates that map. Update then slides the holder back along z, finishes the handover, and
 * CreateGrid rebuilds the pathfinding grid before enemies spawn. Save and Recover keep seed, size
 * and offsets in PlayerPrefs so a level can be rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapMaker : MonoBehaviour {

	public MapGenerator2 map;
	public Spawner spawner;
	/// <summary>
	/// Either 1 or -1 after Reset. StartGenerating flips it, so consecutive maps are laid out in
	/// opposite x directions.
	/// </summary>
	public int xOffset = 1;
	public Transform A;
	Main main;
	public Vector2 mapSizeX;
	public Vector2 mapSizeY;
	[Range(0, 1)]
	public float obstaclePercent;

	public float tileSize;
	public Vector3 vector3Offset;
	[Range(0, 1)]
	public float chanceToSpecialRoom;
	public Transform arrow;
	public float stoneAmount;

	Transform player;
	public Transform spawnAreaPrefab;

	public bool generate;

	/// <summary>
	/// Grid coordinates of the entrance and exit tiles. CoordToPos turns them into world positions
	/// for the player, the spawn areas and the exit arrow.
	/// </summary>
	MapGenerator2.Coord startCoord;
	MapGenerator2.Coord endCoord;

	int side;

	public bool Generating;

	Vector3 currentMapPosition;
	public MapGenerator2 currentMap;
	Transform holder;
	/// <summary>
	/// Target z for the holder. Each StartGenerating lowers it, and Update slides the holder toward
	/// it.
	/// </summary>
	float holderOffset;
	public bool began;

	int currentSeed;
	Vector2 currentMapSize;

	public Material obstacleMat;

	/// <summary>
	/// Set by Recover when saved data is loaded. It keeps GenerateMap from drawing a new size and
	/// seed and keeps the player where it is. Update clears it whenever the holder is at rest.
	/// </summary>
	bool recover;
	bool newRound;

	/// <summary>
	/// Set when the save recorded no special item, so GenerateMap deletes the one the rebuilt map
	/// brings back.
	/// </summary>
	bool destroySpecial;

	/// <summary>
	/// World position just beyond the exit tile, refreshed every Update. StartGenerating bases the
	/// next map's offset on it.
	/// </summary>
	Vector3 endPos;

	public Transform ground;

	void Start () {
		player = GameObject.FindWithTag ("Player").transform;
		main = GameObject.FindWithTag ("Main").GetComponent<Main> ();
		Reset ();
	}

	public void Reset() {
		// Destroying the old holder removes every map and spawn area of a previous run before the
		// offsets are zeroed.
		if (holder != null) {
			Destroy (holder.gameObject);
		}
		xOffset = 1;
		holder = new GameObject ("holder").transform;
		began = false;
		newRound = true;

		holderOffset = 0;
		vector3Offset = Vector3.zero;
		side = 0;

		// GenerateMap runs from ResetWait a tenth of a second later, not during this call.
		StartCoroutine ("ResetWait");

	}
		
	IEnumerator ResetWait() {
		yield return new WaitForSeconds (0.1f);
		GenerateMap ();
	}
		
	public Vector3 CoordToPos(MapGenerator2.Coord coord) {

		// Multiplying by xOffset mirrors the map across x when it is -1, and vector3Offset.x then
		// shifts it. Example: coord (3, 2), tileSize 2, xOffset -1 and vector3Offset.x 10 give (4,
		// 0, 4).
		return new Vector3 (coord.x * tileSize * xOffset, 0, coord.y * tileSize) + Vector3.right * vector3Offset.x;

	}

	void LateUpdate() {
		// Aims the arrow, parked on the player, at the same point beyond the exit that Update
		// tests the player against.
		Vector3 target = CoordToPos (endCoord) + Vector3.up + Vector3.forward * tileSize;
		Debug.DrawLine (player.position, target);
		arrow.position = player.position;
		arrow.LookAt (target);
	}

	public void Save() {
		PlayerPrefs.SetInt ("xOffset", xOffset);
		PlayerPrefs.SetInt ("seed", currentSeed);
		PlayerPrefs.SetFloat ("mapSizeX", currentMapSize.x);
		PlayerPrefs.SetFloat ("mapSizeY", currentMapSize.y);
		PlayerPrefs.SetFloat ("vector3OffsetX", vector3Offset.x);
		GameObject special = GameObject.FindWithTag ("SpecialItem");
		if (special != null) {
			PlayerPrefs.SetInt ("SpecialItem", 1);
		} else {
			PlayerPrefs.SetInt ("SpecialItem", 0);
		}
	}

	public void Recover() {
		// Nothing is loaded unless the save flag equals 1.
		if (PlayerPrefs.HasKey ("save") && PlayerPrefs.GetInt ("save") == 1) {
			recover = true;
			currentSeed = PlayerPrefs.GetInt ("seed");
			xOffset = PlayerPrefs.GetInt ("xOffset");
			vector3Offset = new Vector3 (PlayerPrefs.GetFloat ("vector3OffsetX"), vector3Offset.y, vector3Offset.z);
			currentMapSize = new Vector2 (PlayerPrefs.GetFloat ("mapSizeX"), PlayerPrefs.GetFloat ("mapSizeY"));
			if (PlayerPrefs.GetInt ("SpecialItem") == 0) {
				destroySpecial = true;
			}
		}
	}

	public void StartGenerating(bool begin) {
		
		// Flipping xOffset mirrors the new map, and vector3Offset and holderOffset are taken from
		// the old exit so the new map is placed relative to it.
		xOffset *= -1;
		newRound = begin;
		vector3Offset = endPos - Vector3.up + Vector3.forward * tileSize * 2;
		holderOffset -= endPos.z + tileSize * 2;
		main.playerSeen = false;
		main.playerAlert = false;
		// The player's collider becomes a trigger and its children, except any with a
		// SoundVisualizer, are hidden for the move. Update restores both when the holder arrives.
		player.GetComponent<CapsuleCollider> ().isTrigger = true;
		foreach (Transform child in player) {
			if (child.GetComponent<SoundVisualizer> () == null) {
				child.gameObject.SetActive (false);
			}
		}
		foreach (Transform child in spawner.transform) {
			foreach (Transform child2 in child) {
				child2.gameObject.SetActive (false);
			}
		}
		// Generating is set after GenerateMap, so Update begins the slide on its next call.
		GenerateMap ();
		Generating = true;
		main.nextLevel = true;
	}

	// Update is called once per frame
	void Update () {
		// generate works as a one-shot request: GenerateMap runs once and the flag clears itself.
		if (generate) {
			GenerateMap ();
			generate = false;
		}

		endPos = CoordToPos (endCoord) + Vector3.up + Vector3.forward * tileSize;

		// Compares squared distance, so this fires within 2 units of the exit. The Generating
		// check stops it firing again mid-transition, and began stops it before the first level.
		if ((player.position - endPos).sqrMagnitude < Mathf.Pow (2f, 2f) && !Generating && began) {
			StartGenerating (false);
			main.AddScore ();
		}
		// While the holder is still above holderOffset, with a 0.01 tolerance, it is moving.
		// Otherwise the transition is finished.
		if (holder.position.z >= holderOffset + 0.01f) {
			
			if (Generating) {

				// Holder and player both move at 40 units per second. A recovered level leaves the
				// player where it is.
				holder.position = Vector3.MoveTowards (holder.position, new Vector3 (0, 0, holderOffset), 40 * Time.deltaTime);
				if (!recover) {
					player.GetComponent<Controller> ().StopCos ();
					player.position = Vector3.MoveTowards (player.position, CoordToPos (startCoord) + Vector3.up - Vector3.forward * tileSize, 40 * Time.deltaTime);
	
					if (!main.inMenu) {
						Camera.main.transform.position = player.position + Vector3.up * 10;
					}
				}
			}
		} else {
			recover = false;
			if (Generating) {
				
				
				player.position = CoordToPos (startCoord) + Vector3.up - Vector3.forward * tileSize;
				holder.position = new Vector3 (0, 0, holderOffset);
				// Removes everything under the holder except the current map, including the
				// previous map and its spawn areas. Fresh spawn areas are then placed at the new
				// entrance and exit.
				foreach (Transform child in holder) {
					if (child != currentMap.transform) {
						Destroy (child.gameObject);
					}
				}

				Transform spawn1 = Instantiate (spawnAreaPrefab, CoordToPos (startCoord) - Vector3.forward * tileSize, Quaternion.identity);
				spawn1.parent = holder;
				Transform spawn2 = Instantiate (spawnAreaPrefab, CoordToPos (endCoord) + Vector3.forward * tileSize, Quaternion.Euler(0,180,0));
				spawn2.parent = holder;
				player.GetComponent<CapsuleCollider> ().isTrigger = false;
				player.GetComponent<Rigidbody> ().isKinematic = false;
				foreach (Transform child in player) {
					child.gameObject.SetActive (true);
				}
				foreach (Transform child in spawner.transform) {
					foreach (Transform child2 in child) {
						child2.gameObject.SetActive (true);
					}
				}
				// Grid building and enemy spawning are deferred to CreateGrid. Clearing Generating
				// lets the exit check fire again.
				StartCoroutine (CreateGrid ());
				main.playerSeen = false;
				player.GetComponent<Controller> ().StartCos ();
				Generating = false;
			}
		}

	}
	/// <summary>
	/// Waits 0.1 seconds, then sizes the Grid on A to the map in world units. A mirrored map grows
	/// toward negative x, so its grid origin moves left by (mapSize.x - 1) * tileSize. For
	/// mapSize.x 10, tileSize 2 and vector3Offset.x 0, that origin is -18.
	/// </summary>
	IEnumerator CreateGrid() {
		
		yield return new WaitForSeconds (0.1f);
		A.GetComponent<Grid> ().gridWorldSize = new Vector2 (currentMap.mapSize.x * tileSize, currentMap.mapSize.y * tileSize);
		if (xOffset == 1) {
			A.GetComponent<Grid> ().CreateGrid (vector3Offset.x);
		} else {
			A.GetComponent<Grid> ().CreateGrid (vector3Offset.x - currentMap.mapSize.x * tileSize + tileSize);
		}
		// Enemies spawn only for a level that StartGenerating began, and the flag is cleared
		// afterwards.
		if (main.nextLevel) {
			spawner.SpawnEnemys ();
		}
		main.nextLevel = false;
	}
	void GenerateMap() {
		// newRound is set by Reset and cleared below, so saved data is loaded only for the first
		// map of a run.
		if (newRound) {
			Recover ();
			spawner.Recover ();
		}
		MapGenerator2 newMap = Instantiate (map, Vector3.zero, Quaternion.identity);

		currentMap = newMap;
		newMap.transform.parent = holder;

		if (!recover) {
			// The float from Random.Range is truncated to a whole number of tiles. A recovered run
			// keeps the saved size and seed instead.
			currentMapSize = new Vector2 ((int)Random.Range (mapSizeX.x, mapSizeX.y), (int)Random.Range (mapSizeY.x, mapSizeY.y));
		}
		newMap.mapSize = currentMapSize;

		newMap.obstaclePercent = obstaclePercent;

		if (!recover) {
			currentSeed = Random.Range (0, 1000000);
		}
		newMap.seed = currentSeed;
		newMap.chanceForSecretRoom = chanceToSpecialRoom;
		newMap.tileSize = tileSize;
		newMap.main = main;
		newMap.stoneAmount = stoneAmount;
		spawner.map = newMap;

		// With side 0 the entrance is corner tile (0, 0) and the exit the opposite corner. A 10 by
		// 8 map gives an exit of (9, 7).
		if (side == 0) {
			startCoord = new MapGenerator2.Coord (0, 0);
			endCoord = new MapGenerator2.Coord ((int)newMap.mapSize.x - 1, (int)newMap.mapSize.y - 1);

		}
		// Centres the ground under the map, using the same mirrored shift as CreateGrid when
		// xOffset is -1.
		if (xOffset == 1) {
			ground.position = new Vector3 (currentMap.mapSize.x * tileSize / 2 - 1.5f, 0, currentMap.mapSize.y * tileSize / 2 - 5) + Vector3.right * vector3Offset.x;
		} else {
			ground.position = new Vector3 (currentMap.mapSize.x * tileSize / 2 - 1.5f, 0, currentMap.mapSize.y * tileSize / 2 - 5) + Vector3.right * (vector3Offset.x - currentMap.mapSize.x * tileSize + tileSize);
		}

		// Only the first map of a run places the player and spawn areas here. Later maps get them
		// from Update when the transition ends.
		if (!began) {
			newMap.spawner = spawner;
			newMap.A = A;
			if (!recover) {
				player.position = CoordToPos (startCoord) - Vector3.forward * tileSize ;
			}
			Transform spawn1 = Instantiate (spawnAreaPrefab, CoordToPos (startCoord) - Vector3.forward * tileSize, Quaternion.identity);
			spawn1.parent = holder;
			Transform spawn2 = Instantiate (spawnAreaPrefab, CoordToPos (endCoord) + Vector3.forward * tileSize, Quaternion.Euler(0,180,0));
			spawn2.parent = holder;
			began = true;
		}
		newRound = false;
		newMap.GenerateMap (vector3Offset, startCoord, endCoord, xOffset);

		// The special item is looked up after the map is generated, so one restored with a
		// recovered seed can be removed when the save recorded none.
		GameObject special = GameObject.FindWithTag ("SpecialItem");

		if (special != null && destroySpecial) {
			
			Destroy (special);
		}
		destroySpecial = false;
	}
}
