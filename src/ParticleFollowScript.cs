/*
 * Pulls a particle system's particles toward a target after a short free flight. Emit places the
 * emitter, records the target's position and emits. Each LateUpdate, which also runs in edit mode,
 * reads the live particles into a reused buffer. It then steers those older than a set share of
 * their lifetime toward the recorded point and ends any that come close.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleFollowScript : MonoBehaviour
{
    public ParticleSystem particle;
    public Transform followTarget;
    public float followSpeed = 15;
    public float followAfterTime = 0.25f;
    public float distanceToKill = 0.025f;
    public float timeToKill = 0.025f;
    public float localZ;

    private ParticleSystem.Particle[] m_Particles;

    private int numOfParticles;
    private Vector3 targetPos;
    float startLifetime;

    public void SetTarget(Transform t)
    {
        followTarget = t;
    }

    public void Emit(int count, Vector3 from, Transform target = null)
    {
        ParticleSystem.MainModule mainCofig = particle.main;
        startLifetime = mainCofig.startLifetimeMultiplier;
        transform.position = new Vector3(from.x, from.y, transform.position.z);
        if (localZ != 0) transform.SetLocalZ(localZ);
        if (target != null) followTarget = target;
        // The point is stored doubled and halved wherever it is used. It is fixed at emit time, so
        // a target that moves later is not followed.
        targetPos = followTarget.GetPosition() * 2;
        particle.Emit(count);
    }

    void LateUpdate()
    {

        InitializeIfNeeded();

        // GetParticles is allocation free because we reuse the m_Particles buffer between updates
        numOfParticles = particle.GetParticles(m_Particles);

        // Example: 0.25 seconds over a 1 second lifetime means particles start following after a
        // quarter of their life.
        float timeToFollow = ((followAfterTime / startLifetime));

        for (int i = 0; i < numOfParticles; i++)
        {
            float currTime = ((startLifetime - m_Particles[i].remainingLifetime) / startLifetime);

            if (currTime > timeToFollow)
            {
                // Doubled target minus p is the particle mirrored through the target, so stepping
                // toward it heads straight at the target. The step grows with age past the
                // threshold.
                Vector3 pos = Vector2.MoveTowards(m_Particles[i].position, (targetPos - m_Particles[i].position), (currTime - timeToFollow) * followSpeed * Time.deltaTime);
                if (localZ != 0) pos.z = localZ; else pos.z = m_Particles[i].position.z;
                m_Particles[i].position = pos;
                
            }

            // The distance is checked in x and y only. A particle that is close enough is snapped
            // onto the target and left timeToKill seconds to live.
            if (Vector2.Distance(targetPos * 0.5f, m_Particles[i].position) < distanceToKill)
            {
                m_Particles[i].position = targetPos * 0.5f;
                m_Particles[i].remainingLifetime = timeToKill;
            }
            
        }
        particle.SetParticles(m_Particles, numOfParticles);
    }

    void InitializeIfNeeded()
    {
        // The buffer grows to the system's maximum and is kept, so allocation only happens when
        // that maximum rises.
        if (m_Particles == null || m_Particles.Length < particle.main.maxParticles)
            m_Particles = new ParticleSystem.Particle[particle.main.maxParticles];
    }
}
