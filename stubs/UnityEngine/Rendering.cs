// Stand-in for Unity's assets and render, physics and particle components: they keep what they are given.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Hold the values set on them and do nothing more; the Material copy constructor and
    /// Renderer.material hold the only logic.
    /// </summary>
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4 }

    public class Shader : Object { }
    public class Texture : Object { }
    public class Sprite : Object { }
    public class Mesh : Object { }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags;
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies shader, render queue and name only; Unity's copy also carries every other
        /// setting, such as the GI flags.
        /// </summary>
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; name = source.name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        // Reading material gives the renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                if (sharedMaterial && !ownMaterial) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }
        private bool ownMaterial;
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class Collider : Component { }
    public class SphereCollider : Collider { public float radius = 0.5f; }
    public class CapsuleCollider : Collider { public float radius = 0.5f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; }
    public class ConstantForce : Behaviour { public Vector3 force; }
    public class Collision { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private string playingState;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => playingState = stateName;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

// The namespaces below are named in using directives only; each gets one small type.
namespace UnityEngine.UI
{
    public class Image : Behaviour { }
}

namespace UnityEngine.Events
{
    public class UnityEvent { }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance { }
}
