using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Actions when an enemy dies, the enemy types, the enemy ai, etc.
[RequireComponent(typeof(Unit))]
[RequireComponent(typeof(GunController))]
public class Enemy : MonoBehaviour {
    
    private State currentState;
    private Unit pathfinder;
    public float waitTime;

    GameObject player; //Player that will be followed and murdered.
    private Main main;

    private float currentTime;
    private bool pathfinderHasStopped;
    private GunController gunController;
    public Animator anim;
    public Spawner spawner;

    void Start() {
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        gunController = GetComponent<GunController>();
        player = GameObject.FindWithTag("Player");
        pathfinder = GetComponent<Unit>();
        currentState = State.Walking;

        //Get's the speed of the enemy, used for
        //the walking animation.
        StartCoroutine("GetSpeed");
    }

    //Resets all the needed variables of the enemy.
    public void Reset() {
        currentState = State.Walking;
        pathfinder.speed = 0;
        gunController.Reset();
        pathfinder.arrow.GetComponent<TrailRenderer>().time = -1;
        pathfinder.targetLocationIndex = 0;
        pathfinder.StopCoroutine("FutureArrow");
        
    }

    //Get the enemy his movespeed
    IEnumerator GetSpeed() {
        Vector3 prevPos = transform.position;
        while (true) {
            float speed = Mathf.Sqrt((prevPos - transform.position).sqrMagnitude) / 0.2f;
            prevPos = transform.position;
            anim.SetFloat("Speed", speed);
            yield return new WaitForSeconds(0.2f);
        }
    }

    //Enters the player death state.
    public void PlayerSeen(Vector3 playerPosition) {

        /*If the enemy sees the player shoot at it.
         * Make the player set playerSeen to true 
         * So that the next enemies will spawn for sure.
         */
        if (main.isPlaying && !main.dead) {
            gunController.Shoot(playerPosition);
            spawner.inSight();
            main.playerSeen = true;
        }
        
       
    }

    void Update() {
        GetComponent<FieldOfView>().angleOffset = transform.eulerAngles.y;
        if (main.playerSeen && !main.dead && !spawner.alerted) { //If player is seen don't hear, run to player
            GetComponent<Unit>().RunToPlayer();
            currentState = State.Action;
        }

        if (player != null) { //If there is a player present and is walking, look at it.
            if((player.transform.position - transform.position).sqrMagnitude <= Mathf.Pow(player.GetComponent<PlayerAbilities>().hearRange, 2) && player.GetComponent<PlayerAbilities>().isWalking && !main.playerSeen) {
                RotateToPoint(player.transform.position);
            }
        }
        if (Time.time > currentTime + waitTime && pathfinderHasStopped) { //Continue walking at a set interval.
            GetComponent<Unit>().heardSth = false;
            if (pathfinder.enabled == true && currentState != State.Action) {
                pathfinder.speed = 2;
                pathfinderHasStopped = false;
                currentState = State.Walking;
            }
        }
        pathfinder.enabled = main.isPlaying;
    }

    //Run to a given point when not in player death state.
    public void RunToPoint(Vector3 pointToRun) {
        if(!main.playerSeen && !main.playerAlert) {
            StartCoroutine(pathfinder.RunToPoint(pointToRun));
        }
    }

    //Rotate in direction of the point, remember time while there.
    public void RotateToPoint(Vector3 pointToRotate) {
        currentState = State.Idle;

        //To shure it won't start, clip onto point.
        if (!pathfinderHasStopped) {
            pathfinder.speed = 0;
            pathfinderHasStopped = true;
        }
        GetComponent<Unit>().targetObjectRotation = pointToRotate;
        GetComponent<Unit>().heardSth = true;
        currentTime = Time.time;
    }


    //State of an enemy.
    public enum State { Walking, Idle, Action }
}
