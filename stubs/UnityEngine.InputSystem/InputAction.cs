// Stand-in for the Input System's InputAction over the keyboard that the host presses: bindings
// such as "<Keyboard>/e" and the 2D vector composite (up, down, left, right); performed is raised
// in the frame that a bound key goes down, while the action is enabled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();
        private readonly List<(string part, KeyCode key)> bindings = new List<(string, KeyCode)>();

        public InputAction(string name = null, string binding = null)
        {
            if (binding != null)
            {
                bindings.Add((null, Key(binding)));
            }
        }

        public event Action<CallbackContext> performed;

        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        public void Enable()
        {
            if (!enabledActions.Contains(this))
            {
                enabledActions.Add(this);
            }
        }

        public void Disable() => enabledActions.Remove(this);

        /// <summary>The 2D vector composite: right minus left, up minus down.</summary>
        public TValue ReadValue<TValue>() where TValue : struct
        {
            Func<string, float> part = name => bindings.Any(b => b.part == name && Input.GetKey(b.key)) ? 1f : 0f;
            return (TValue)(object)new Vector2(part("right") - part("left"), part("up") - part("down"));
        }

        internal static void DisableAll() => enabledActions.Clear();

        internal static void Fire(HashSet<KeyCode> down)
        {
            foreach (InputAction action in enabledActions.Where(a => a.bindings.Any(b => down.Contains(b.key))).ToList())
            {
                try
                {
                    action.performed?.Invoke(new CallbackContext());
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        private static KeyCode Key(string path) => Enum.Parse<KeyCode>(path.Substring(path.LastIndexOf('/') + 1), true);

        public struct CallbackContext
        {
        }

        public struct CompositeSyntax
        {
            private readonly InputAction action;

            internal CompositeSyntax(InputAction action)
            {
                this.action = action;
            }

            public CompositeSyntax With(string name, string binding)
            {
                action.bindings.Add((name.ToLowerInvariant(), Key(binding)));
                return this;
            }
        }
    }
}
