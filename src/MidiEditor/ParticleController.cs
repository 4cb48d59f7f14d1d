/*
 * Shows tap feedback by emitting one particle from either the complete or the perfect system.
 */
using UnityEngine;

namespace MidiEditor
{
    public class ParticleController : YoExts.Singleton<ParticleController>
    {
        [SerializeField] private ParticleSystem particleComplete;
        [SerializeField] private ParticleSystem particlePerfect;

        public void showComplete()
        {
            particleComplete.Emit(1);
        }

        public void showPerfect()
        {
            particlePerfect.Emit(1);
        }
    }
}
