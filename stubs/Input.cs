// Stand-in for Unity's Input System package (PlayerInput, InputActionAsset, InputAction): a
// device stand-in whose values and presses the host feeds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        public InputActionAsset actions { get; set; }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputAction> m_actions;

        public InputActionAsset(params InputAction[] actions)
        {
            m_actions = actions.ToList();
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction action = m_actions.FirstOrDefault(a => a.name == actionNameOrId);
            if (action == null && throwIfNotFound)
            {
                throw new System.ArgumentException($"No action '{actionNameOrId}'");
            }
            return action;
        }
    }

    public class InputAction
    {
        private object m_value;
        private int m_pressedFrame = -1;

        public InputAction(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public TValue ReadValue<TValue>() where TValue : struct => m_value is TValue value ? value : default;

        public bool WasPressedThisFrame() => m_pressedFrame == Time.frameCount;

        /// <summary>Host side: the value the device reports from now on.</summary>
        public void SetValue(object value) => m_value = value;

        /// <summary>Host side: a press that lasts the next frame.</summary>
        public void Press() => m_pressedFrame = Time.frameCount + 1;
    }
}
