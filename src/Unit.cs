/*
 * Drives an enemy that patrols targetLocations and can chase the object tagged Player. Routes
 * arrive from PathRequestManager.RequestPath through OnPathFound: path is the segment being
 * walked, nextPath the one after it, and the setNext flag chosen in SetDestination decides whether
 * a result shifts nextPath into path or only replaces path. StartRoutine builds both segments,
 * FollowPath steps through waypoints and requests the next segment on arrival, and Update turns
 * and moves the unit; the action flag marks a chase begun by RunToPlayer. While the first special
 * in main.playerAbilities is on, FutureTimer repeatedly sends an arrow ahead along both segments.
 */
using UnityEngine;
using System.Collections;

public class Unit : MonoBehaviour {
	
	public float speed = 2;
	public bool showGizmos;
	/// <summary>
	/// Segment currently walked; the last point of nextPath is where the following patrol request
	/// starts.
	/// </summary>
	public Vector3[] path = new Vector3[1];
	public Vector3[] nextPath = new Vector3[1];
	public Vector3[] targetLocations;
	/// <summary>
	/// Patrol requests aim at targetLocations[targetLocationIndex+1], so the value -1 is used to
	/// wrap round to the first target.
	/// </summary>
	public int targetLocationIndex;
	int targetIndex;
	Transform player;
	Vector3 waypointdirection;
	Vector3 arrowWaypointdirection;
	int arrowIndex;
	private bool action;
	public bool heardSth;
	
	public float arrowLength;
	public float arrowSpeed;
	public Transform arrow;
	Main main;
	
	public float trailTime;
	bool shrinking;
	
	bool setNext;
	bool futureSightRunning;
	
	public Vector3 targetObjectRotation;
	bool futureTimerRunning;

	void Start() {
		player = GameObject.FindWithTag ("Player").transform;
		main = GameObject.FindWithTag ("Main").GetComponent<Main>();
		path = new Vector3[1];
		// Replaces the assigned arrow reference with a scene instance that this unit moves.
		arrow = Instantiate (arrow);
	}

	public void RunToPlayer() {
		main.playerAlert = false;
		// The action guard keeps repeated calls during a chase from restarting RunPlayer.
		if(!action) {
			print("ran");
			speed = 6;
			action = true;
			StopCoroutine("StartRoutine");
			StartCoroutine("RunPlayer");
		}
	}

	public IEnumerator StartRoutine() {
		// Emptying both segments makes FollowPath idle, since it advances only while both are
		// non-empty, and lets the loop below detect that no path has arrived.
		path = new Vector3[0];
		nextPath = new Vector3[0];
		StopCoroutine("FollowPath");
		action = false;
		speed = 0;
		// A negative trail time keeps the arrow's trail from drawing while the patrol is rebuilt.
		arrow.GetComponent<TrailRenderer> ().time = -1;
		if (targetLocationIndex >= targetLocations.Length || targetLocationIndex < 0) {
			targetLocationIndex = 0;
		}
		// With setNext true the result lands in nextPath, which the loop below tests.
		SetDestination (transform.position, targetLocations [targetLocationIndex], true);
		yield return new WaitForSeconds (1);
		// Each second without a path, the next target is tried, wrapping to zero past the end.
		while(nextPath.Length==0) {
			targetLocationIndex++;
			if (targetLocationIndex >= targetLocations.Length || targetLocationIndex < 0) {
				targetLocationIndex = 0;
			}
			SetDestination (transform.position, targetLocations[targetLocationIndex], true);
			yield return new WaitForSeconds(1);
		}
		// For example, with 3 targets and index 2 the index becomes -1, so the request below aims
		// at target 0.
		if (targetLocationIndex >= targetLocations.Length-1 || targetLocationIndex < -1) {
			targetLocationIndex = -1;
		}
		// The path to the current target becomes the walked segment, and the next request plans on
		// from its end.
		path = nextPath;
		SetDestination (nextPath [nextPath.Length - 1], targetLocations [targetLocationIndex+1], true);
		main.playerSeen = false;
		if (!main.playerAlert) {
			speed = 2;
		}
		else {
			speed = 6;
		}
	}

	void SetDestination(Vector3 startPos, Vector3 targetPos, bool _setNext) {
		// Kept on the unit, so whichever flag the latest request set is the one OnPathFound
		// applies.
		setNext = _setNext;
		PathRequestManager.RequestPath (startPos, targetPos, OnPathFound);
	}

	public void OnPathFound(Vector3[] newPath, bool pathSuccessful) {
		if (pathSuccessful) {
			// Shifting moves the old nextPath into path; a plain replace, as in a chase or
			// RunToPoint, leaves nextPath as it was.
			if (setNext) {
				path = nextPath;
				nextPath = newPath;
			}
			else {
				path = newPath;
			}
			// Restarting sets targetIndex back to the new path's first waypoint; a failed result
			// changes nothing.
			StopCoroutine("FollowPath");
			StartCoroutine("FollowPath");
			pathSuccessful = false;
		}
	}
	
	void Update() {
		// Future sight starts once while the first special is on and no chase runs;
		// futureSightRunning stops it restarting every frame.
		if (main.playerAbilities.specials [0].enabled && !futureSightRunning && !action) {
			futureTimerRunning = true;
			StartCoroutine ("FutureTimer");
			futureSightRunning = true;
		}
		// Clearing futureTimerRunning also ends the FutureArrow and shrinkTrail loops, which check
		// it.
		if (!main.playerAbilities.specials [0].enabled && futureSightRunning && !action) {
			StopCoroutine("FutureTimer");
			futureSightRunning = false;
			futureTimerRunning = false;
		}
		if (action) {
			targetObjectRotation = player.position;
		}
		Quaternion facingRotation;
		// Faces targetObjectRotation when something was heard or a chased player is within
		// viewRadius minus 2, compared squared (viewRadius 10 gives 8 units, 64); otherwise faces
		// the current waypoint.
		if (heardSth || (action && ((player.transform.position - transform.position).sqrMagnitude < Mathf.Pow(GetComponent<FieldOfView>().viewRadius - 2, 2)))) {
			facingRotation = Quaternion.LookRotation((targetObjectRotation - transform.position).normalized);
		}
		else {
			facingRotation = Quaternion.LookRotation((waypointdirection - transform.position).normalized);
		}
		if (facingRotation.eulerAngles.y != 0 && player != null) {
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (0f, facingRotation.eulerAngles.y, 0f), 5 * Time.deltaTime);
		}
		// The unit travels one unit above each waypoint, which is why arrival checks compare
		// against the waypoint plus Vector3.up.
		transform.position = Vector3.MoveTowards(transform.position,waypointdirection + Vector3.up,speed * Time.deltaTime);
		// The arrow holds still while its trail is shrinking.
		if (futureSightRunning && !shrinking) {
			Quaternion arrowFacingRotation = Quaternion.LookRotation((waypointdirection - transform.position).normalized);
			arrow.rotation = Quaternion.Slerp (arrow.rotation, Quaternion.Euler (0f, arrowFacingRotation.eulerAngles.y, 0f), 5 * Time.deltaTime);
			arrow.position = Vector3.MoveTowards(arrow.position,arrowWaypointdirection + Vector3.up,arrowSpeed * Time.deltaTime);
			
		}
	}
	
	IEnumerator FollowPath() {
		if(path.Length > 0) {
			targetIndex = 0;
			Vector3 currentWaypoint = path[0];
			waypointdirection = currentWaypoint;
			for (;;) {
				// Waypoints advance only while both segments exist, so the unit waits at a
				// waypoint until nextPath has been found.
				if (path.Length > 0 && nextPath.Length > 0) {
					if(transform.position == currentWaypoint + Vector3.up) {
						targetIndex++;
						// Past the end of path the target index steps on, with -1 wrapping to
						// target 0, and outside a chase the unit pauses 2 seconds unless the
						// player alert is set, then requests the segment after nextPath.
						if (targetIndex >= path.Length) {
							targetLocationIndex++;
							if(targetLocationIndex >= targetLocations.Length-1) {
							
								targetLocationIndex = -1;
							}
							if (!action) {
								if (!main.playerAlert) {
									yield return new WaitForSeconds (2);
								}
								SetDestination (nextPath [nextPath.Length - 1], targetLocations [targetLocationIndex+1], true);
							}
							targetIndex = 0;
						}
						currentWaypoint = path[targetIndex];
						waypointdirection = currentWaypoint;
					}
				}
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Ending future sight here hides the arrow during a chase; Update won't restart it while
	/// action is true.
	/// </summary>
	IEnumerator RunPlayer() {
		StopCoroutine ("FutureTimer");
		StopCoroutine ("FutureArrow");
		futureSightRunning = false;
		arrow.gameObject.SetActive (false);
		while (true) {
			// Re-planning every 0.2 seconds with setNext false replaces only path, so the route
			// follows the player.
			SetDestination (transform.position, player.position, false);
			// Within this class only StartRoutine clears action, which ends this loop and stops
			// FollowPath.
			if(!action) {
				StopCoroutine("FollowPath");
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}

	}
	
	/// <summary>
	/// Runs at speed 4 until within 2 units, then goes back to patrol. A chase that begins meanwhile
	/// goes on instead.
	/// </summary>
	public IEnumerator RunToPoint(Vector3 pointToRun) {
		StopCoroutine ("FollowPath");
		speed = 4;
		// setNext false keeps nextPath, which FollowPath needs before it will advance.
		SetDestination (transform.position, pointToRun, false);
		for (;;) {
			if((transform.position - pointToRun).magnitude < 2 || action) {
				break;
			}
			yield return null;
		}
		if (action) yield break;
		speed = 2;
		StartCoroutine ("StartRoutine");
	}
	
	public IEnumerator FutureTimer() {
		arrow.gameObject.SetActive (true);
		for (;;) {
			if (!futureTimerRunning) {
				break;
			}
			// Every arrowLength seconds the arrow is sent again from the unit's position.
			StopCoroutine("FutureArrow");
			StartCoroutine("FutureArrow");
			// Stops the cycle once main reports a next level.
			if (main.nextLevel) {
				break;
			}
			yield return new WaitForSeconds(arrowLength);
		}
	}
	IEnumerator shrinkTrail() {
		// Waits until 0.8 seconds before arrowLength ends; arrowLength 3 gives 2.2 seconds after
		// ResetTrail, which runs 0.1 seconds into each arrow run.
		yield return new WaitForSeconds (arrowLength - 0.8f);
		shrinking = true;
		for (;;) {
			// Trail time drops 0.01 per frame, so the shrink depends on frame rate: a trailTime of
			// 1 lasts 100 frames.
			arrow.GetComponent<TrailRenderer>().time -= 0.01f;
			if (arrow.GetComponent<TrailRenderer>().time <= 0 || !futureTimerRunning) {
				break;
			}
			yield return null;
		}
	}
	void ResetTrail() {
		arrow.GetComponent<TrailRenderer> ().time = trailTime;
		StopCoroutine ("shrinkTrail");
		StartCoroutine ("shrinkTrail");
	}
	public IEnumerator FutureArrow() {
		
		if(path.Length > 0)
		{
			arrowIndex = targetIndex;
			shrinking = false;
			// The arrow starts at the unit's current waypoint, or at nextPath's first point once
			// targetIndex is past path's end.
			Vector3 arrowCurrentWaypoint = targetIndex < path.Length ? path[targetIndex] : nextPath[0];
			// Trail time -1 while the arrow jumps to the unit, then ResetTrail 0.1 seconds later,
			// keeps the jump from being drawn.
			arrow.GetComponent<TrailRenderer>().time = -1;
			arrow.position = transform.position;
			Invoke("ResetTrail",0.1f);
			
			arrowWaypointdirection = arrowCurrentWaypoint;
			for (;;) {
				if (!futureTimerRunning) {
					break;
				}
			if(arrow.position == arrowCurrentWaypoint + Vector3.up) {
				
					arrowIndex++;
					// Indices past path continue into nextPath: with path 4 long and nextPath 3
					// long, arrowIndex 5 maps to nextPath[1], and from 7 on the arrow holds at
					// nextPath's last point.
					if (arrowIndex >= path.Length && arrowIndex < path.Length + nextPath.Length) {
						arrowCurrentWaypoint = nextPath [arrowIndex - path.Length];
						arrowWaypointdirection = arrowCurrentWaypoint;
					}
					else if (arrowIndex >= path.Length + nextPath.Length) {
						arrowCurrentWaypoint = nextPath [nextPath.Length - 1];
						arrowWaypointdirection = arrowCurrentWaypoint;
					}
					else {
						arrowCurrentWaypoint = path[arrowIndex];
						arrowWaypointdirection = arrowCurrentWaypoint;
					}			
					
				}
				
				yield return null;
			}
		}
	}
	
	public void OnDrawGizmos() {
		if (path.Length > 0 && nextPath.Length > 0) {
			if(showGizmos) {
				// Black cubes mark the rest of path from the current waypoint, linked to the unit;
				// blue cubes mark nextPath, joined to path's last point.
				for (int i = targetIndex; i < path.Length; i ++) {
					Gizmos.color = Color.black;
					Gizmos.DrawCube(path[i], Vector3.one);
					
					if (i == targetIndex) {
						Gizmos.DrawLine(transform.position, path[i]);
					}
					else {
						Gizmos.DrawLine(path[i-1],path[i]);
					}
				}
				for (int i = 0; i < nextPath.Length; i ++) {
					Gizmos.color = Color.blue;
					Gizmos.DrawCube(nextPath[i], Vector3.one);
					if (i == 0) {
						Gizmos.DrawLine(path[path.Length-1],nextPath[i]);
					}
					else {
						Gizmos.DrawLine(nextPath[i - 1],nextPath[i]);
					}
				}
			}
		}
	}
}
