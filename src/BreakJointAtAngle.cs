/*
 * Breaks this object's ConfigurableJoint once the object tilts too far around its local z axis.
 */
using UnityEngine;

//Used to destroy joints between objects at specified angles
public class BreakJointAtAngle : MonoBehaviour
{
    public float angleThreshold = 60f;

    private ConfigurableJoint joint;
    private Vector3 startingDirection;

    private void Awake()
    {
        joint = GetComponent<ConfigurableJoint>();
    }

    private void FixedUpdate()
    {
        // localEulerAngles.z runs from 0 to 360, so a threshold of 60 breaks the joint for any z
        // from 60 to 300, which is a tilt of 60 degrees or more either way.
        if (joint != null && Mathf.Abs(transform.localEulerAngles.z) >= angleThreshold && Mathf.Abs(transform.localEulerAngles.z) <= 360f - angleThreshold)
        {
            Destroy(joint);
            joint = null;
        }
    }
}
