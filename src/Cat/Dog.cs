/*
 * Makes a body walk toward the nearest cat and jump at it. Update finds the closest cat body, sets
 * the sideways push direction and starts jumps when that cat is higher up. FixedUpdate applies the
 * push and swings the jaw joint back and forth. A jump only happens while the body is near a
 * Surface that is not part of a Dog, or near a LiquidVolume.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Photon.Pun;
using UnityEngine;
using Random = UnityEngine.Random;

public class Dog : MonoBehaviour
{
	public Rigidbody mainBodySegment;
	public float dragForce;
	public float jumpForce;
	public float jumpTorque;
	public float jumpCooldown;
	
	public Rigidbody jaw;
	public ConfigurableJoint jawJoint;
	public float jawFlapAmount;
	public float jawFlapSpeed;

	public float uprightForce;
	public float uprightTorque;

	private Vector2 input;
	private float jawFlap;
	private List<Transform> catTransforms;
	private Transform closestCat;
	private float jumpCooldownTimer;

	private bool testIsCloseToSurface;

	void Start()
	{
		input = Vector2.zero;
	}

	void Update()
	{
		// The Exists check catches cats destroyed since the last scan. With no cats in the scene
		// the list stays empty, so this rescans every frame and input keeps its previous value.
		if (catTransforms == null || catTransforms.Count == 0 || catTransforms.Exists(t => t == null))
		{
			FindCats();
		}
		
		Transform chosenClosestCat = null;
		// Cats 100000 units or more away are never chosen.
		float closestCatDistance = 100000;
		for (int i = 0; i < catTransforms.Count; i++)
		{
			var catDistance = Vector3.Distance(mainBodySegment.position, catTransforms[i].position);
			if (catDistance < closestCatDistance)
			{
				closestCatDistance = catDistance;
				chosenClosestCat = catTransforms[i];
			}
		}

		var closestCatPosDifference = chosenClosestCat != null ? chosenClosestCat.position - mainBodySegment.position : Vector3.zero;

		if (chosenClosestCat != null)
		{
			// Only the sign is kept, so the push does not grow with distance. Mathf.Sign returns 1
			// for 0, so a cat straight above pushes to the right.
			input.x = Mathf.Sign(closestCatPosDifference.x);
		}

		jumpCooldownTimer -= Time.deltaTime;
		
		// Example: a cat 2 units higher gives Jump(0.5), 3 units gives Jump(1), and under 1.5
		// there is no jump. If Jump refuses because the body is airborne, the timer stays at or
		// below zero and the check runs again next frame.
		if (jumpCooldownTimer <= 0)
		{
			if (closestCatPosDifference.y >= 2.5f)
			{
				Jump(1);
			}
			else if (closestCatPosDifference.y >= 1.5f)
			{
				Jump(0.5f);
			}
		}

		jawFlap += Time.deltaTime * jawFlapSpeed;
		
		testIsCloseToSurface = IsCloseToSurface();
	}

	private void FixedUpdate()
	{
		mainBodySegment.AddForce(input * dragForce);

		jawJoint.targetRotation = Quaternion.Euler(0, 0, Mathf.Sin(jawFlap) * jawFlapAmount);
	}

	private bool IsCloseToSurface()
	{
		// Radius 0.5 around the main body. Surfaces under any Dog hierarchy, this one included,
		// are skipped so the body cannot count itself as ground.
		var objectsUnder = Physics.OverlapSphere(mainBodySegment.transform.position, 0.5f);
		foreach (var objectUnder in objectsUnder)
		{
			var surface = objectUnder.GetComponent<Surface>();
			if (surface != null)
			{
				var dogSurfaceCheck = surface.GetComponentInParent<Dog>();
				if (dogSurfaceCheck == null)
				{
					return true;
				}
			}

			if (objectUnder.GetComponent<LiquidVolume>() != null)
			{
				return true;
			}
		}

		return false;
	}

	private void FindCats()
	{
		catTransforms = new List<Transform>();
		var cats = FindObjectsOfType<Cat>();
		foreach (var cat in cats)
		{
			catTransforms.Add(cat.body.transform);
		}
	}

	private void Jump(float multiplier = 1)
	{
		if (!IsCloseToSurface())
		{
			return;
		}

		mainBodySegment.AddForce(Vector3.up * jumpForce * multiplier, ForceMode.Impulse);
		mainBodySegment.AddTorque(Vector3.forward * jumpTorque * multiplier, ForceMode.Impulse);
		jumpCooldownTimer = jumpCooldown;
	}
}
