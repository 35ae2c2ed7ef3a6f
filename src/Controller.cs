/*
 * Moves the player from on-screen joysticks. Update turns the left joystick's offset into a
 * velocity, FixedUpdate applies it through the Rigidbody, and LateUpdate pins the height and makes
 * the camera follow during play. The right joystick steers lookRot, the field-of-view offset and
 * the aim weight, depending on playerAbilities.dualState. Two coroutines run alongside: GetSpeed
 * measures distance moved every 0.2 seconds for the animator and velocityFloat, and Walking uses
 * that value to emit footsteps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Is used for controlling the player.
public class Controller : MonoBehaviour {
    public float moveSpeed = 6f; //Speed of the player.

    /// <summary>
    /// Damage treats a value of 2 as holding the extra life from specials[2], and reaching 0 leads
    /// to Die.
    /// </summary>
    public int health = 1; //Default health of the player.
    public ParticleSystem deathEffect; //Death effect
    public Transform joyStick; //The first joystick.
    private Rigidbody _rigidbody; //Rigidbody to prefrom movements with.

    private Camera viewCamera;

    //Vector to set the players next movement.
    public Vector3 velocity;
    //Script for player hearing.

    public SoundVisualizer soundVisualizer;

    private PlayerAbilities playerAbilities;

    private Main main;
    private float velocityFloat;
    public Animator anim;
    public Transform leftJoystick;
    public Transform rightJoystick;
    public Transform lookRot;
    public Transform player;
    public AimIK aimIK;

    private Quaternion targetRotation;

    //Set's the defaults.
    void Start() {
        playerAbilities = GetComponent<PlayerAbilities>();
        main = GameObject.FindWithTag("Main").GetComponent<Main>();
        _rigidbody = GetComponent<Rigidbody>();
        viewCamera = Camera.main;
        
        // Reset calls playerAbilities.Reset, so playerAbilities must be fetched first.
        Reset();
    }

    //Reset all the player's variables.
    public void Reset() {
        // GetInt returns 0 for a missing key, so without a save the player goes back to the origin
        // with 1 health; with a save, position and health are kept.
        if(PlayerPrefs.GetInt("save") == 0) {
            transform.position = Vector3.zero;
            health = 1;
        }
        
        
        playerAbilities.Reset();
        // Stopping each coroutine before starting it keeps only one copy running when Reset is
        // called more than once.
        StopCoroutine("Walking");
        StartCoroutine("Walking");
        StopCoroutine("GetSpeed");
        StartCoroutine("GetSpeed");
    }

    /* Damage(hitpoint, normalized hit direction)
     * Called when dealing health damage to the player
     * To prevent death, check for special abilities before calling.
     */
    public void Damage(Vector3 hitPoint, Vector3 hitDirection) {
        // At health 2 this hit uses up the extra life, so that special is switched off before
        // health falls to 1.
        if(health == 2) {
            playerAbilities.specials[2].enabled = false;
        }
        health -= 1;
        if (health <= 0) {
            Die(hitPoint, hitDirection);
        }
    }

    public void StopCos() {
        StopCoroutine("Walking");
        StopCoroutine("GetSpeed");
    }

    public void StartCos() {
        StartCoroutine("Walking");
        StartCoroutine("GetSpeed");
    }

    //Calculate players speed.
    IEnumerator GetSpeed() {
        Vector3 prevPos = transform.position;
        while(true) {
            // Distance over one 0.2s sample divided by 0.2 gives units per second, so moving 1.2
            // units gives 6.
            float speed = Mathf.Sqrt((prevPos - transform.position).sqrMagnitude) / 0.2f;
            prevPos = transform.position;
            velocityFloat = speed;

            // While the model is flipped by 180 degrees, the animator is given a negative speed.
            if(player.localEulerAngles.y == 180) {
                anim.SetFloat("Speed", -speed);
            } else {
                anim.SetFloat("Speed", speed);
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    //Called when the player dies.
    void Die(Vector3 hitPoint, Vector3 hitDirection) {
        // While invincible nothing happens here, so health stays at or below zero and the player
        // stays active.
        if(!playerAbilities.invincable) {
            var effect = Instantiate(deathEffect.gameObject, hitPoint, Quaternion.FromToRotation(Vector3.forward, hitDirection));
            Destroy(effect, deathEffect.startLifetime);
            // Main's Died runs halfway through the effect's lifetime, and deactivating this object
            // also stops its coroutines.
            main.Invoke("Died", deathEffect.startLifetime / 2);
            soundVisualizer.Reset();
            gameObject.SetActive(false);
        }
        
    }

    void LateUpdate() {
        transform.position = new Vector3(transform.position.x, 1, transform.position.z);

        if(!main.inMenu && main.isPlaying) {
            // The camera's own Y is part of the lerp, so its height settles where y = 0.2y + 0.8 +
            // 10, which gives 13.5.
            viewCamera.transform.position = Vector3.Lerp(viewCamera.transform.position, transform.position, 0.8f) + Vector3.up * 10;
        }
    }

    //Make shure the player hears while walking.
    IEnumerator Walking() {
        while (true) {
            // A footstep is sent at most every 0.75s and only while GetSpeed reports motion;
            // otherwise the loop waits one frame.
            if(velocityFloat != 0 && soundVisualizer.gameObject.activeInHierarchy) {
                soundVisualizer.Footstep(playerAbilities.hearRange * 2, 1.5f, false);
                yield return new WaitForSeconds(0.75f);
            } else {
                yield return null;
            }
        }
    }

    void Update() {
        //Joystick movement
        if(main.isPlaying && !main.dead) {
            // The offset gives the direction, and its length is clamped to 100 and divided by 80,
            // so full deflection gives 1.25 × moveSpeed (7.5 at 6) and an offset of 40 gives half
            // of moveSpeed.
            velocity = new Vector3(leftJoystick.localPosition.x, 0, leftJoystick.localPosition.y).normalized * Mathf.Clamp(Mathf.Sqrt(Mathf.Pow(leftJoystick.localPosition.x, 2) + Mathf.Pow(leftJoystick.localPosition.y, 2)), 0, 100) / 80 * moveSpeed;

            // With dualState 1 the right stick always aims; with 2 it aims only while off centre.
            if(playerAbilities.dualState == 1 || (playerAbilities.dualState == 2 && rightJoystick.localPosition != Vector3.zero)) {
                Vector3 lookDir = new Vector3(rightJoystick.localPosition.x, 0, rightJoystick.localPosition.y).normalized;
                // A centred stick keeps the last targetRotation instead of looking along a zero
                // vector.
                if (lookDir != Vector3.zero) {
                    targetRotation = Quaternion.LookRotation(lookDir);
                }
                aimIK.lookWeight = 1;
                lookRot.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(lookRot.eulerAngles.y, targetRotation.eulerAngles.y, 800 * Time.deltaTime);

                GetComponent<FieldOfView>().angleOffset = Mathf.MoveTowardsAngle(GetComponent<FieldOfView>().angleOffset, targetRotation.eulerAngles.y, 800 * Time.deltaTime);
                // An aim more than 90 degrees from the body flips the model to face it.
                if (lookRot.localEulerAngles.y < 270 && lookRot.localEulerAngles.y > 90) {
                    player.localEulerAngles = Vector3.up * 180;
                } else {
                    player.localEulerAngles = Vector3.zero;
                }
            }
            

            if (velocity != Vector3.zero) {
                
                Quaternion targetRot = Quaternion.LookRotation(velocity);
                transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetRot.eulerAngles.y, 800 * Time.deltaTime);

                
                // Without right-stick aiming, the aim eases back to forward and the field of view
                // follows the movement heading.
                if (playerAbilities.dualState == 0 || (playerAbilities.dualState == 2 && rightJoystick.localPosition == Vector3.zero)) {
                    lookRot.localEulerAngles = Vector3.up * Mathf.MoveTowardsAngle(lookRot.localEulerAngles.y, 0, 800 * Time.deltaTime);
                    GetComponent<FieldOfView>().angleOffset = Mathf.MoveTowardsAngle(GetComponent<FieldOfView>().angleOffset, transform.eulerAngles.y, 800 * Time.deltaTime);
                    player.localEulerAngles = Vector2.zero;
                    aimIK.lookWeight = 0;
                }
                
                GetComponent<PlayerAbilities>().isWalking = true;
                // Hearing range grows with measured speed; at rest velocityFloat is zeroed, which
                // stops the footsteps.
                playerAbilities.hearRange = playerAbilities.adjHearRange * velocityFloat;
            } else {
                velocityFloat = 0;
                GetComponent<PlayerAbilities>().isWalking = false;
            }
        }
    }

    void FixedUpdate() {
        if(main.isPlaying && !main.dead) {
            _rigidbody.MovePosition(_rigidbody.position + velocity * Time.fixedDeltaTime);
        }
    }
}
