/*
 * Makes a logo letter wobble by driving its ConfigurableJoint's target rotation around Z with a
 * sine wave of rotateAmount degrees at rotateSpeed radians per second.
 */
using UnityEngine;

public class StickyLogoLetter : MonoBehaviour
{
    public float rotateAmount;
    public float rotateSpeed;

    ConfigurableJoint joint;
    float rotateCounter;


    void Awake()
    {
        joint = GetComponent<ConfigurableJoint>();
        // A random starting phase keeps the letters from swinging in step.
        rotateCounter = Random.Range(-10000f, 10000f);
    }

    void Update()
    {
        rotateCounter += rotateSpeed * Time.deltaTime;
        float sin = Mathf.Sin(rotateCounter);
        float rotateZ = sin * rotateAmount;
        joint.targetRotation = Quaternion.Euler(0f, 0f, rotateZ);
    }

}
