/*
 * Keeps this object at a fixed world-space offset from its parent's position, every frame and in
 * the editor.
 */
using UnityEngine;

//Used for implementing pseudo-shadows by offsetting objects
public class ShadowTransform : MonoBehaviour
{
    public Vector2 offset = new Vector2(0.03f, -0.015f);

    private void LateUpdate()
    {
        UpdateShadowPosition();
    }

    private void OnValidate() 
    {
        UpdateShadowPosition();
    }

    private void UpdateShadowPosition()
    {
        // Resetting the local position first stops the offset from adding up every frame.
        transform.localPosition = Vector3.zero;
        transform.position = transform.position + new Vector3(offset.x, offset.y);
    }
}
