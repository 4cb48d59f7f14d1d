// Stand-in for UnityEngine.ParticleSystem (Unity engine): a small working simulation on the frame
// loop. Play / Stop / Pause, emission by rate and by Emit; particles start at the system's world
// position, fly in a random direction of the x-y plane at the start speed, age and are removed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private static readonly List<ParticleSystem> systems = new List<ParticleSystem>();
        private static System.Random random = new System.Random(1);

        static ParticleSystem()
        {
            Stubs.Engine.Updating += () =>
            {
                systems.RemoveAll(s => s.destroyed);
                foreach (ParticleSystem s in systems.ToArray()) s.Tick(Time.deltaTime);
            };
            Stubs.Engine.Resetting += () => { systems.Clear(); random = new System.Random(1); };
        }

        // Settings, with Unity's defaults for a new system (Instantiate copies them).
        private float duration = 5f, simulationSpeed = 1f;
        private bool loop = true, playOnAwake = true, emissionEnabled = true;
        private int maxParticles = 1000;
        private MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rateOverTime = 10f;
        private MinMaxGradient startColor = Color.white;

        // Run-time state, in an object of its own so that a clone starts afresh.
        private readonly State state = new State();

        private sealed class State
        {
            public readonly List<Particle> particles = new List<Particle>();
            public bool playing, paused, emitting, wasActive;
            public float time, toEmit;
        }

        public ParticleSystem() { systems.Add(this); }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return state.playing && !state.paused; } }
        public bool isPaused { get { return state.paused; } }
        public bool isStopped { get { return !state.playing && !state.paused; } }
        public int particleCount { get { return state.particles.Count; } }

        // Play on awake happens when the object first becomes active; a call made before the next
        // frame sees that first, so a Stop in Awake or Start holds, as in Unity.
        private void CheckActivation()
        {
            if (state.wasActive || go == null || !go.activeInHierarchy) return;
            state.wasActive = true;
            if (playOnAwake) PlayOne();
        }

        private void ForTree(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (ParticleSystem s in GetComponentsInChildren<ParticleSystem>(true)) act(s);
        }

        public void Play(bool withChildren = true) { ForTree(withChildren, s => { s.CheckActivation(); s.PlayOne(); }); }

        private void PlayOne()
        {
            state.paused = false;
            if (!state.playing || !state.emitting) { state.time = 0f; state.toEmit = 0f; }
            state.playing = state.emitting = true;
        }

        /// <summary>Stops emitting; the particles alive live out their lifetime.</summary>
        public void Stop(bool withChildren = true)
        {
            ForTree(withChildren, s =>
            {
                s.CheckActivation();
                s.state.emitting = s.state.paused = false;
                if (s.state.particles.Count == 0) s.state.playing = false;
            });
        }

        public void Pause(bool withChildren = true) { ForTree(withChildren, s => { s.CheckActivation(); s.state.paused = true; }); }

        public void Clear(bool withChildren = true) { ForTree(withChildren, s => s.state.particles.Clear()); }

        /// <summary>Emits count particles now, whether or not the system plays.</summary>
        public void Emit(int count)
        {
            CheckActivation();
            Vector3 at = go != null ? transform.position : Vector3.zero;
            for (int i = 0; i < count && state.particles.Count < maxParticles; i++)
            {
                double angle = random.NextDouble() * 2 * Math.PI;
                float lifetime = startLifetime.Sample(random);
                state.particles.Add(new Particle
                {
                    position = at,
                    velocity = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f) * startSpeed.Sample(random),
                    startLifetime = lifetime,
                    remainingLifetime = lifetime,
                    startSize = startSize.Sample(random),
                    startColor = startColor.color,
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, state.particles.Count);
            state.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        /// <summary>Replaces the particles with the first size of the array (all when size is -1);
        /// those left without lifetime die on the next frame.</summary>
        public void SetParticles(Particle[] particles, int size = -1)
        {
            int n = size < 0 ? particles.Length : Math.Min(size, particles.Length);
            state.particles.Clear();
            for (int i = 0; i < n && i < maxParticles; i++) state.particles.Add(particles[i]);
        }

        private void Tick(float dt)
        {
            if (go == null || !go.activeInHierarchy)
            {
                // A deactivated system loses its particles and stops; it plays again on waking.
                if (state.wasActive) { state.wasActive = state.playing = state.paused = false; state.particles.Clear(); }
                return;
            }
            CheckActivation();
            if (state.paused) return;
            dt *= simulationSpeed;

            List<Particle> list = state.particles;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Particle p = list[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { list.RemoveAt(i); continue; }
                p.position += p.velocity * dt;
                list[i] = p;
            }

            if (state.playing && state.emitting)
            {
                state.time += dt;
                if (emissionEnabled)
                {
                    state.toEmit += rateOverTime.Sample(random) * dt;
                    int n = (int)state.toEmit;
                    state.toEmit -= n;
                    Emit(n);
                }
                if (state.time >= duration)
                {
                    if (loop && duration > 0f) state.time %= duration;
                    else state.emitting = false;
                }
            }
            if (state.playing && !state.emitting && list.Count == 0) state.playing = false;
        }

        /// <summary>The main settings; a copy writes through to its system, as in Unity.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }

            /// <summary>The largest start lifetime; setting it scales the lifetime to that.</summary>
            public float startLifetimeMultiplier
            {
                get { return ps.startLifetime.constantMax; }
                set { ps.startLifetime = ps.startLifetime.Scaled(value); }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            /// <summary>Particles emitted per second while the system plays.</summary>
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
        }

        /// <summary>A value that is a constant or random between two constants.</summary>
        public struct MinMaxCurve
        {
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

            internal float Sample(System.Random r) { return constantMin + (constantMax - constantMin) * (float)r.NextDouble(); }

            internal MinMaxCurve Scaled(float max)
            {
                if (constantMax == 0f) return new MinMaxCurve(max);
                float k = max / constantMax;
                return new MinMaxCurve(constantMin * k, max);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }
    }
}
