using UnityEngine;

//Renders a line connecting points of multiple joints
public class JointLineRenderer : MonoBehaviour
{
    public ConfigurableJoint[] joints;
    private LineRenderer lineRenderer;

    private void Awake() 
    {
        lineRenderer = GetComponent<LineRenderer>();
        // One line point per joint, in array order.
        lineRenderer.positionCount = joints.Length;
    }

    private void OnValidate() 
    {
        // OnValidate runs in the editor, so the line previews outside play mode.
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = joints.Length;
        UpdateRenderer();
    }

    private void Update() 
    {
        UpdateRenderer();
    }

    // Update the positions of the lines to match the joints
    private void UpdateRenderer()
    {   
        for (int index = 0; index < joints.Length; index++)
        {
            // The joint anchor is in the joint's local space, so it is converted to a world
            // position.
            lineRenderer.SetPosition(index, joints[index].transform.TransformPoint(joints[index].anchor));
        }
    }
}
