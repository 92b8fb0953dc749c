// Stand-in for the parts of Unity's drawing, particles, animation and UI that the game's scripts
// touch. Unity is the host and is not rebuilt: nothing is drawn, each of these only holds its state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth;
        public RenderTexture targetTexture;
        public int cullingMask = -1;
    }

    public class RenderTexture : Object
    {
        public RenderTexture(int width, int height, int depth)
        {
        }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    /// <summary>One material per renderer.</summary>
    public class MeshRenderer : Component
    {
        private Material _material;

        public Material material => _material ??= new Material();
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) => _parameters[name] = value;
        public void SetFloat(string name, float value) => _parameters[name] = value;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}
