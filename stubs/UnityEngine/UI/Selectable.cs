// Stands in for the Unity engine's UI controls (UnityEngine.UI): Selectable, Button, InputField, Slider
// and ScrollRect. They keep their values; input reaches them only through direct calls.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>The base of the controls a user can interact with.</summary>
    public class Selectable : UIBehaviour
    {
    }

    /// <summary>A push button: a click on an active, enabled button invokes onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>The event a click raises.</summary>
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && gameObject.activeInHierarchy) m_OnClick.Invoke();
        }
    }

    /// <summary>
    /// A text entry field. Its text is filtered by the content type as the user's typing would be: an
    /// IntegerNumber field keeps only digits and a leading minus sign.
    /// </summary>
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2,
        }

        [SerializeField] string m_Text = "";
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;

        public string text
        {
            get { return m_Text; }
            set { m_Text = Validate(value ?? ""); }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; m_Text = Validate(m_Text); }
        }

        /// <summary>
        /// The graphic shown while the field is empty. A field with none set gets the child the editor's
        /// default input field has, a Text named "Placeholder", the first time it is asked for.
        /// </summary>
        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null)
                {
                    Transform child = transform.Find("Placeholder");
                    if (child != null) m_Placeholder = child.GetComponent<Graphic>();
                    if (m_Placeholder == null)
                    {
                        var go = new GameObject("Placeholder");
                        go.transform.SetParent(transform, false);
                        m_Placeholder = go.AddComponent<Text>();
                    }
                }
                return m_Placeholder;
            }
            set { m_Placeholder = value; }
        }

        string Validate(string value)
        {
            if (m_ContentType != ContentType.IntegerNumber) return value;
            var kept = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
                if ((c >= '0' && c <= '9') || (c == '-' && kept.Length == 0)) kept.Append(c);
            return kept.ToString();
        }
    }

    /// <summary>A slider whose value stays within minValue..maxValue (0..1 unless the data sets m_MinValue/m_MaxValue).</summary>
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
        }
    }

    /// <summary>A scrolling view; normalizedPosition is the scroll position, (0, 0) bottom-left to (1, 1) top-right.</summary>
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] Vector2 m_NormalizedPosition;

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }
    }
}
