// Stand-in for TextMesh Pro's text, input field and dropdown: they keep their values; a dropdown
// calls its onValueChanged when its value changes, as TMP's does.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        private int current;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public int value
        {
            get => current;
            set
            {
                if (value != current)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }
    }
}
