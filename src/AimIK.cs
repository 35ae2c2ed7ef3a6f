using UnityEngine;

public class AimIK : MonoBehaviour {
    private Animator anim;

    /// <summary>
    /// The position that the eyes look at.
    /// </summary>
    public Transform lookObj = null;

    /// <summary>
    /// The position that the hands or effectors look at.
    /// </summary>
    public Transform aimPos = null;

    /// <summary>
    /// Weight of the lookObj
    /// </summary> 
    public float lookWeight = 0.0f;

    /// <summary>
    /// Weight of the aimPos
    /// </summary>
    public float aimLerp = 0.0f;

    void Start()
    {
        //Get the Animator attached to the GameObject
        anim = GetComponent<Animator>();
    }

    void Update()
    {
     
    }

    //a callback for calculating IK
    void OnAnimatorIK()
    {
        if (lookObj != null)
        {
            anim.SetLookAtWeight(lookWeight);
            anim.SetLookAtPosition(lookObj.position);
        }
        if (aimPos != null)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, aimLerp);
            anim.SetIKRotationWeight(AvatarIKGoal.RightHand, aimLerp);
            anim.SetIKPosition(AvatarIKGoal.RightHand, aimPos.position);
            anim.SetIKRotation(AvatarIKGoal.RightHand, aimPos.rotation);
        }
    }
}
