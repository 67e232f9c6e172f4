/*
 * Moves the camera rig toward the cats' average x position each frame when tracking is on. When a
 * zoom target is set, it also pulls the rig onto that target and eases the camera's orthographic
 * size toward zoomOrthographicSize.
 */
using UnityEngine;

//Moves and zooms the camera
public class CameraController : MonoBehaviour
{
    // Public fields
    public Camera camera;
    public bool trackCats = false;
    public float moveSpeed;
    public float zoomSpeed;
    public float zoomOrthographicSize;
    [HideInInspector] public Transform zoomTarget;

    // Private fields
    private Vector3 averagedPosition;

    private void Update()
    {
        if (trackCats)
        {
            transform.position = Vector3.Lerp(transform.position, GetCameraTargetPosition(), moveSpeed * Time.deltaTime);
        }

        if (zoomTarget != null)
        {
            Vector3 newPosition = zoomTarget.position;
            // Subtracting the child camera's local height puts the camera itself level with the
            // target, rather than the rig.
            newPosition.y -= camera.transform.localPosition.y;
            // Unscaled time keeps the zoom moving even when Time.timeScale is slowed or zero.
            transform.position = Vector3.Lerp(transform.position, newPosition, (moveSpeed * 10f) * Time.unscaledDeltaTime);

            camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, zoomOrthographicSize, zoomSpeed * Time.unscaledDeltaTime);
        }
    }

    // Returns the position that the camera wants to move towards
    private Vector3 GetCameraTargetPosition()
    {
        // Track all the cats
        int cats = LevelManager.Instance.cats.Count;
        // With no cats, returning the current position makes the Lerp do nothing and avoids
        // dividing by zero.
        if (cats == 0)
        {
            return transform.position;
        }

        averagedPosition = Vector3.zero;
        for (int index = 0; index < cats; index++)
        {
            averagedPosition += LevelManager.Instance.cats[index].body.transform.position;
        }
        averagedPosition /= cats;
        Vector3 target = averagedPosition;
        // Only x is followed, because y and z are forced to zero.
        target.y = 0f;
        target.z = 0f;
        return target;
    }
}
