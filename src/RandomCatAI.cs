/*
 * Drives a Cat with random input. It walks in a random direction, jumps at random intervals of 2
 * to 6 seconds when the cat can jump, and sometimes pauses for 1 to 2 seconds.
 */
using System;
using UnityEngine;

//Cat controller for testing
public class RandomCatAI : MonoBehaviour
{
    private Cat cat;
    private Vector2 moveInput;
    private float nextJumpTime;
    private float waitTimer;

    private void Awake()
    {
        cat = GetComponent<Cat>();
    }

    private void Start()
    {
        nextJumpTime = Time.time + UnityEngine.Random.Range(1f, 3f);
    }

    private void Update()
    {
        if (waitTimer > 0f)
        {
            waitTimer -= Time.deltaTime;
            // During a pause the cat gets no input, and when the pause ends a fresh walking
            // direction is picked.
            cat.moveInput = Vector2.zero;
            if (waitTimer <= 0f)
            {
                moveInput = UnityEngine.Random.insideUnitCircle.normalized;
            }
        }
        else if (Time.time >= nextJumpTime && cat.CanJump)
        {
            moveInput = UnityEngine.Random.insideUnitCircle.normalized;
            cat.moveInput = Vector2.zero;
            cat.Jump(moveInput);

            nextJumpTime = Time.time + UnityEngine.Random.Range(2f, 6f);

            // A new walking direction is chosen after the jump, separate from the jump direction.
            moveInput = UnityEngine.Random.insideUnitCircle.normalized;

            // After a jump there is about a 20 percent chance of a pause.
            if (cat.CanJump && UnityEngine.Random.value < 0.2f)
            {
                waitTimer = UnityEngine.Random.Range(1f, 2f);
            }
        }
        else
        {
            cat.moveInput = moveInput;
        }
    }
}
