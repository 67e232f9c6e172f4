using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//GarageCar is a pathway on level 2
public class GarageCar : MonoBehaviour
{
    public Rigidbody carBody; // Rigidbody of the main car object

    public float carReverseForce = 1000f;
    public ConfigurableJoint carReverseJoint; // Configurable joint handling the car's initial starting force in reverse
    public Transform wheel; // transform of front wheel
    public float wheelTurnSpeed = -1f;
    public ConfigurableJoint bonnetStandJoint, bonnetJoint; // Joints controlling the bonnet of the car opening// closing

    private bool isExiting;

    private void Start() {
        StartCoroutine(ExitRoutine());
    }

    private void Update()
    {
        // Rotates the front wheel 
        wheel.Rotate(0, 0, wheelTurnSpeed * carBody.velocity.x);
    }

    // Exit routine
    private IEnumerator ExitRoutine() 
    {
        // Short delay before polling, then wait out the countdown.
        yield return new WaitForSeconds(0.3f);
        while (LevelManager.Instance.isCountingDown) 
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);

        // Open bonnet
        bonnetStandJoint.angularZMotion = ConfigurableJointMotion.Limited;

        yield return new WaitForSeconds(0.5f);

        // Open bonnet
        bonnetJoint.angularZMotion = ConfigurableJointMotion.Limited;

        yield return new WaitForSeconds(2f);

        // Lock the car rotation and unlock it's movement allowing the initial starting boost to start moving the car
        carBody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        // xDrive is a struct, so it is copied, changed and assigned back; editing the copy alone
        // would do nothing.
        JointDrive drive = carReverseJoint.xDrive;
        drive.maximumForce = carReverseForce;
        carReverseJoint.xDrive = drive;
    }
}
