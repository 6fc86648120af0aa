// Stand-in for Unity's rendering, sound, animation, UI and event types (Mesh, MeshFilter,
// Renderer, MeshRenderer, Material, ParticleSystem, AudioSource, Animator, UI.Image,
// TMPro.TextMeshProUGUI, UnityEvent). Nothing is drawn or played: they only keep their state.
// A text stands for the drawn text by writing each new value to the log.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Vector2[] uv { get; set; }

        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
    }

    public class ParticleSystem : Component
    {
        private bool m_emissionEnabled = true;

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>Writes through to its particle system, as in Unity.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public bool enabled
            {
                get => m_system.m_emissionEnabled;
                set => m_system.m_emissionEnabled = value;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        private string m_text;

        public string text
        {
            get => m_text;
            set
            {
                if (value != m_text)
                {
                    m_text = value;
                    UnityEngine.Debug.Log(value);
                }
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in m_listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Placeholder so that the scripts' "using UnityEngine.UIElements" resolves; none of its types
    /// is used.
    /// </summary>
    internal static class Placeholder
    {
    }
}
