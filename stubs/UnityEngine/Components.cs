// Plain stand-ins for Unity's device, renderer and physics components that src/ calls: audio that
// plays in silence, an Animator that only keeps its parameters, renderers and materials that keep
// colours, box colliders and a CharacterController whose overlaps raise OnTriggerEnter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float seconds;
        public float length => seconds;

        /// <summary>A silent clip of lengthSamples samples.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, seconds = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        [NonSerialized] float playingUntil = -1;

        public bool isPlaying => Time.time < playingUntil;
        public void Play() => playingUntil = clip ? Time.time + clip.length / MathF.Max(MathF.Abs(pitch), 0.01f) : -1;
        public void Stop() => playingUntil = -1;
        /// <summary>
        /// PlayOneShot does nothing in this stub; Unity plays the given clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public bool GetBool(string name) => GetFloat(name) != 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name);
    }

    public class ParticleSystem : Component
    {
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find always gives a new shader here, even for a name no shader has; Unity returns null
        /// for an unknown name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) => name = shader?.name;

        public Material(Material source) : this((Shader)null)
        {
            name = source.name;
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials;
        [NonSerialized] bool ownsMaterials;

        /// <summary>The first read gives this renderer its own copies of its materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownsMaterials) sharedMaterials = sharedMaterials.Select(m => new Material(m)).ToArray();
                ownsMaterials = true;
                return sharedMaterials;
            }
        }

        public Material material { get => materials[0]; set => sharedMaterials[0] = value; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2;
        [NonSerialized] Vector3 lastVelocity;
        static HashSet<(CharacterController, Collider)> touching = new HashSet<(CharacterController, Collider)>();

        public Vector3 velocity => lastVelocity;
        public override Bounds bounds =>
            new Bounds(transform.position + Vector3.up * (height / 2), new Vector3(radius * 2, height, radius * 2));

        /// <summary>Moves the transform, never below the ground at y = 0.</summary>
        public void Move(Vector3 motion)
        {
            // Move here only keeps y at or above the ground and passes through every collider,
            // while Unity's CharacterController stops at colliders and returns CollisionFlags.
            if (!enabled) return;
            var from = transform.position;
            var to = from + motion;
            to.y = MathF.Max(to.y, 0);
            transform.position = to;
            lastVelocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
        }

        /// <summary>Sends OnTriggerEnter to each trigger that a controller has started to overlap.</summary>
        internal static void CheckTriggers()
        {
            var colliders = FrameRunner.All<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(CharacterController, Collider)>();
            foreach (var controller in colliders.OfType<CharacterController>())
            foreach (var trigger in colliders.Where(c => c.isTrigger && c.bounds.Intersects(controller.bounds)))
            {
                now.Add((controller, trigger));
                if (!touching.Contains((controller, trigger)))
                    trigger.SendMessage("OnTriggerEnter", controller, SendMessageOptions.DontRequireReceiver);
            }
            touching = now;
        }
    }
}
