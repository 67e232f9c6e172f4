/*
 * Stretches a leg sprite between this transform and a target. The sprite sits at a point along the
 * line set by positionRatio and turns to follow the line. Its length comes from its scale or its
 * sprite size. It redraws every frame and whenever inspector values change.
 */
using UnityEngine;

public class LegRenderer : MonoBehaviour
{
	public SpriteRenderer sprite;
	public Transform target;
	public bool stretchSprite;
	public float positionRatio = 0.5f;
	public float stretchLengthMultiplier;

	private void Update()
	{
		UpdateSprite();
	}

	private void OnValidate()
	{
		UpdateSprite();
	}

	[ContextMenu("Update Sprite")]
	public void UpdateSprite()
	{
		float distance = Vector3.Distance(transform.position, target.position);

		// A positionRatio of 0.5 puts the sprite at the midpoint, 0 at this transform and 1 at the
		// target.
		sprite.transform.position = Vector3.Lerp(transform.position, target.position, positionRatio);
		
		Vector3 direction = (transform.position - target.position).normalized;
		// The angle is measured from world up to the direction from the target toward this
		// transform, around the z axis, so the sprite's y axis lies along the leg.
		sprite.transform.rotation = Quaternion.Euler(0, 0, Vector3.SignedAngle(Vector3.up, direction, Vector3.forward));

		if (stretchSprite)
		{
			Vector3 newScale = Vector3.one;
			// Example: distance 0.8 with a multiplier of 2 gives y scale 1.6. The x and z scales
			// are reset to 1.
			newScale.y = distance * stretchLengthMultiplier;
			sprite.transform.localScale = newScale;
		}
		else
		{
			Vector3 newSize = sprite.size;
			// Without stretching only the sprite's drawn size changes, so its length in world
			// units matches the distance.
			newSize.y = distance;
			sprite.size = newSize;
		}
	}

	[ContextMenu("Position by target anchor")]
	public void PositionByTargetAnchor()
	{
		var targetFixedJoint = target.GetComponent<ConfigurableJoint>();
		if (targetFixedJoint != null)
		{
			// Moves this end onto the target joint's anchor, turned from the target's local space
			// into world space.
			transform.position = target.TransformPoint(targetFixedJoint.anchor);
			UpdateSprite();
		}
	}
}
