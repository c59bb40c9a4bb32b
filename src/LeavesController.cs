/*
 * Applies one emission rate to every listed particle system. It then plays all of them or stops
 * all of them, depending on state.
 */
using UnityEngine;

public class LeavesController : MonoBehaviour
{
    public ParticleSystem[] particles;

    public void SetState(float amount, bool state)
    {
        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].emissionRate = amount;
            if (state)
                particles[i].Play();
            else
                particles[i].Stop();
        }
    }
}
