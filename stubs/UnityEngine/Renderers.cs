// Stand-in for the Unity engine: renderers, lights, animators, particles, colliders and the camera. Nothing is
// drawn: each keeps its state and shows it through ToString().
using System;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Renderer : Behaviour { }

    public class SpriteRenderer : Renderer
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
        public override string ToString() => $"SpriteRenderer {color}" + (sprite == null ? "" : " " + sprite.name) + (enabled ? "" : " disabled");
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public float startWidth = 1, endWidth = 1;
        public Color startColor = new Color(1, 1, 1, 1), endColor = new Color(1, 1, 1, 1);
        Vector3[] positions = new Vector3[2];

        public void SetVertexCount(int count) => Array.Resize(ref positions, count);
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public override string ToString() =>
            $"LineRenderer width {startWidth:F2}..{endWidth:F2} {startColor}..{endColor}{(enabled ? "" : " disabled")} " + string.Join(" ", positions);
    }

    public class Light : Behaviour
    {
        public float range = 10;
        public override string ToString() => $"Light range {range:F2}";
    }

    public class Animator : Behaviour
    {
        string state = "";
        /// <summary>
        /// Layer and normalizedTime are ignored here; Unity uses them to pick the layer and the
        /// start time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        public void StopPlayback() { }
        public override string ToString() => $"Animator {(enabled ? "on" : "off")} {state}";
    }

    // plays from the start; emits rateOverTime particles a second while playing, which stay until Clear()
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public bool isPaused { get; private set; }
        float rate = 10, emitted;

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rateOverTime { get => system.rate; set => system.rate = value; }
        }
        public EmissionModule emission => new EmissionModule { system = this };

        /// <summary>
        /// withChildren is ignored in this stub, whereas Unity also affects child particle systems.
        /// </summary>
        public void Play(bool withChildren = true) { isPlaying = true; isPaused = false; }
        public void Pause(bool withChildren = true) { isPlaying = false; isPaused = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; isPaused = false; }
        public void Clear(bool withChildren = true) => emitted = 0;
        /// <summary>
        /// Particles never expire in this stub, unlike Unity, where each one dies after its
        /// lifetime.
        /// </summary>
        internal override void tick() { if (isPlaying) emitted += rate * PlayerLoop.frame_time; }
        public override string ToString() =>
            $"ParticleSystem {(isPlaying ? "playing" : isPaused ? "paused" : "stopped")} rate {rate} emitted {emitted:F1}";
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
        public override Bounds bounds => new Bounds(transform.position + offset, size);
    }

    // orthographic: orthographicSize is half the view's height in world units
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 960, pixelHeight = 540;
        /// <summary>
        /// Takes the first camera of any tag, unlike Unity, which needs the MainCamera tag.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float units = 2 * orthographicSize / pixelHeight;
            var origin = transform.position;
            // Camera rotation is ignored here, unlike Unity.
            return new Vector3(origin.x + (position.x - pixelWidth / 2f) * units, origin.y + (position.y - pixelHeight / 2f) * units, origin.z + position.z);
        }
    }
}

// rayman.cs says `using UnityEngine.UI;` and uses nothing of it
namespace UnityEngine.UI
{
    static class Nothing { }
}
