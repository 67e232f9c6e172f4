/*
 * Fires pooled rigidbody particles from this object's position at a steady rate. Each particle
 * gets an impulse along emissionDirection with random spread and strength. Update spends a
 * fractional accumulator on spawns, and an optional duration ends emission through Stop.
 */
using UnityEngine;

public class PhysicsParticleEmitter : ObjectPool
{
    /// <summary>
    /// Zero or less means emit until Stop is called; otherwise Update stops emission after this
    /// many seconds.
    /// </summary>
    public float emissionDuration;
    public Vector3 emissionDirection;
    /// <summary>
    /// Scales a random unit vector that is added to the normalized direction, so 0 gives no spread.
    /// </summary>
    public float directionRandomization;
    public bool emitOnStart = true;
    public float emissionRate = 100f;
    public float minEmissionForce = 1f;
    public float maxEmissionForce = 2f;
    public float particleLifetime = 1f;


    private bool isEmitting;
    private float particleSpawnTimer;
    private float emissionDurationTimer;


    private void Start()
	{
        if(emitOnStart)
        {
            Emit();
        }
    }

    private void Update()
    {
        if(isEmitting)
        {
            // Counts particles owed, in units of one particle; e.g. at 100 per second a 0.016 s
            // frame adds 1.6, spawns one and carries 0.6 into the next frame.
            particleSpawnTimer += Time.deltaTime * emissionRate;
            while (particleSpawnTimer > 1f)
            {
                particleSpawnTimer -= 1;
                Vector3 emissionPosition = transform.position;
                Vector3 emissionForce = (emissionDirection.normalized + Random.onUnitSphere * directionRandomization) * Random.Range(minEmissionForce, maxEmissionForce);

                PoolableObject particle = FetchInstance();
                particle.transform.position = emissionPosition;
                Rigidbody particleRigidbody = particle.GetComponent<Rigidbody>();
                // A fetched instance may still carry motion from earlier use, so velocity and spin
                // are cleared before the impulse.
                particleRigidbody.velocity = Vector3.zero;
                particleRigidbody.angularVelocity = Vector3.zero;
                particleRigidbody.AddForce(emissionForce, ForceMode.Impulse);

                particle.Recycle(particleLifetime);
            }

            if (emissionDuration > 0)
            {
                emissionDurationTimer += Time.deltaTime;
                if (emissionDurationTimer >= emissionDuration)
                {
                    Stop();
                }
            }
        }
    }

    /// <summary>
    /// Keeps any current duration and elapsed time; after Stop the duration is 0, so this form
    /// emits until stopped.
    /// </summary>
    public void Emit()
    {
        isEmitting = true;
    }

    public void Emit(float duration)
    {
        emissionDuration = duration;
        emissionDurationTimer = 0f;
        Emit();
    }

    public void Stop()
    {
        isEmitting = false;
        emissionDurationTimer = 0f;
        emissionDuration = 0f;
    }
}
