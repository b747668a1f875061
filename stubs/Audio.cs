// Stand-in for UnityEngine's audio (AudioSource, AudioClip, AudioMixer) and ParticleSystem: a source
// prints a line for each play and keeps its playing state; no sound, no particles are simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        float playingUntil = -1;

        /// <summary>From Play until Stop or Pause, or until a non-looping clip's length has passed.</summary>
        public bool isPlaying => playingUntil >= 0 && (loop || Time.time < playingUntil);

        public void Play()
        {
            playingUntil = Time.time + (clip != null ? clip.length : 0);
            Console.WriteLine($"[audio] play {clip?.name}{(loop ? " (loop)" : "")}{(mute ? " (muted)" : "")}");
        }
        public void Stop()
        {
            if (playingUntil >= 0) Console.WriteLine($"[audio] stop {clip?.name}");
            playingUntil = -1;
        }
        public void Pause()
        {
            playingUntil = -1;
            Console.WriteLine($"[audio] pause {clip?.name}");
        }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1)
        {
            if (oneShot != null && Time.time + oneShot.length > playingUntil && !loop) playingUntil = Time.time + oneShot.length;
            Console.WriteLine($"[audio] one-shot {oneShot?.name}{(mute ? " (muted)" : "")}");
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
        public Vector3 velocity;
    }

    public class ParticleSystem : Component
    {
        public int maxParticles = 1000;
        public Vector3 shapeScale = Vector3.one;

        /// <summary>Module views that read and write through to the system.</summary>
        public struct MainModule
        {
            internal ParticleSystem ps;
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }
        public MainModule main => new MainModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };

        public void Play() => Console.WriteLine($"[particles] play {name}");

        /// <summary>No particles are simulated, so none collide.</summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            return collisionEvents.Count;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
