/*
 * Flips a ConfigurableJoint's target rotation between its starting value and switchRotation every
 * switchInterval seconds.
 */
using UnityEngine;

//Oscillates a joint between two angles at set intervals
public class Oscillator : MonoBehaviour
{
    public float switchInterval;
    public Vector3 switchRotation;

    private ConfigurableJoint joint;
    private Vector3 defaultRotation;
    private float switchTimer;
    /// <summary>
    /// Starting at 1 means the first flip, after one interval, goes to switchRotation.
    /// </summary>
    private int switchPosition = 1;

    private void Awake()
    {
        joint = GetComponent<ConfigurableJoint>();
        defaultRotation = joint.targetRotation.eulerAngles;
    }

    private void Update()
    {
        switchTimer += Time.deltaTime;
        if (switchTimer >= switchInterval)
        {
            switchPosition *= -1;
            // Subtracting the interval rather than zeroing the timer keeps the leftover time, so
            // the rhythm doesn't drift.
            switchTimer -= switchInterval;
            joint.targetRotation = Quaternion.Euler(switchPosition == 1 ? defaultRotation : switchRotation);
        }
    }
}
