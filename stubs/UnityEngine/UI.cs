// Part of the stand-in for the Unity engine: the UI components (UnityEngine.UI and CanvasGroup).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// UI components whose state is plain fields: Button and Toggle act on clicks, and ToggleGroup
    /// keeps one member on. CanvasGroup has only blocksRaycasts, without Unity's alpha or
    /// interactable.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Unity returns the target graphic as an Image; this returns the object's own Image
        /// component.
        /// </summary>
        public Image image
        {
            get { return GetComponent<Image>(); }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// eventData is ignored here and in Toggle, while Unity reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetGroup(value, true); }
        }

        // As Unity's Toggle.Set: no event when the value stays; in a group (which keeps one on),
        // turning off the last one leaves it on (and still reports it).
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled && (m_IsOn || !m_Group.AnyTogglesOn()))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                isOn = !isOn;
            }
        }

        void OnEnable()
        {
            SetGroup(m_Group, false);
        }

        void OnDisable()
        {
            SetGroup(null, false);
        }

        void SetGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null)
            {
                m_Group.toggles.Remove(this);
            }
            if (setMember)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && isActiveAndEnabled)
            {
                newGroup.toggles.Add(this);
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }
    }

    /// <summary>
    /// Has no allowSwitchOff, so it acts like Unity's default of false: the group never ends with
    /// all its toggles off.
    /// </summary>
    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        internal bool AnyTogglesOn()
        {
            return toggles.Exists(t => t.isOn);
        }

        void Start()
        {
            EnsureValidState();
        }

        void OnEnable()
        {
            EnsureValidState();
        }

        // One toggle on (the first, if none is), never two.
        void EnsureValidState()
        {
            if (!AnyTogglesOn() && toggles.Count != 0)
            {
                toggles[0].isOn = true;
            }
            Toggle first = toggles.Find(t => t.isOn);
            foreach (Toggle t in toggles.ToArray())
            {
                if (t.isOn && t != first)
                {
                    t.isOn = false;
                }
            }
        }
    }

    /// <summary>
    /// Has no onValueChanged event and no min, max or whole-number settings, unlike Unity's Slider.
    /// </summary>
    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        // From 0 to 1 (Unity's default range).
        public float value
        {
            get { return m_Value; }
            set { m_Value = value < 0f ? 0f : value > 1f ? 1f : value; }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text != value)
                {
                    m_Text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}
