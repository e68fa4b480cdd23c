// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events, TMPro):
// controls that hold their values and raise their events when clicked or changed. Nothing is drawn.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        /// <summary>
        /// A clone keeps listeners added by AddListener, retargeted to the copied objects; Unity
        /// serializes only persistent listeners, so its copies drop the runtime ones.
        /// </summary>
        internal abstract UnityEventBase CloneRemapped(Dictionary<Object, Object> map);
        internal static D Remap<D>(D d, Dictionary<Object, Object> map) where D : Delegate
        {
            return d.Target is Object o && o && map.TryGetValue(o, out Object to) ? (D)Delegate.CreateDelegate(typeof(D), to, d.Method) : d;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> mCalls = new List<UnityAction>();
        public void AddListener(UnityAction call) { mCalls.Add(call); }
        // As in Unity, a listener's exception is logged and the others still run.
        public void Invoke() { foreach (var c in mCalls.ToList()) try { c(); } catch (Exception e) { Debug.LogException(e); } }
        internal override UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType());
            e.mCalls = mCalls.Select(c => Remap(c, map)).ToList();
            return e;
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
        public void Invoke(T0 arg) { foreach (var c in mCalls.ToList()) try { c(arg); } catch (Exception e) { Debug.LogException(e); } }
        internal override UnityEventBase CloneRemapped(Dictionary<Object, Object> map)
        {
            var e = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            e.mCalls = mCalls.Select(c => Remap(c, map)).ToList();
            return e;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem sCurrent;
        /// <summary>
        /// Searches the scene when none was set; Unity sets current when an EventSystem is enabled.
        /// </summary>
        public static EventSystem current { get { return sCurrent ? sCurrent : FindObjectOfType<EventSystem>(); } set { sCurrent = value; } }
    }

    /// <summary>
    /// The eventSystem argument is dropped here.
    /// </summary>
    public class BaseEventData { public BaseEventData(EventSystem eventSystem) { } }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 pressPosition;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string mText = "";
        public FontStyle fontStyle;
        public virtual string text { get { return mText; } set { mText = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Nothing here checks interactable or turns pointer input into a click; a click is stood
        /// for by calling onClick.Invoke, whereas Unity invokes onClick from a pointer click on an
        /// interactable button.
        /// </summary>
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal List<Toggle> Toggles = new List<Toggle>();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool mIsOn;
        [SerializeField] ToggleGroup mGroup;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return mGroup; }
            set { if (mGroup) mGroup.Toggles.Remove(this); mGroup = value; if (value && !value.Toggles.Contains(this)) value.Toggles.Add(this); }
        }

        /// <summary>Setting it on turns the others of its group off; it raises onValueChanged when it changes.</summary>
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value) return;
                if (!value && mGroup && !mGroup.allowSwitchOff && mGroup.Toggles.Count(t => t.isOn) == 1 && isActiveAndEnabled) return;
                mIsOn = value;
                if (value && mGroup)
                    foreach (Toggle t in mGroup.Toggles.ToList()) if (t != this && t.mIsOn) { t.mIsOn = false; t.onValueChanged.Invoke(false); }
                onValueChanged.Invoke(value);
            }
        }

        void Awake() { if (mGroup && !mGroup.Toggles.Contains(this)) mGroup.Toggles.Add(this); }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int mValue;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;

        public int value
        {
            get { return mValue; }
            set
            {
                value = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (value == mValue) return;
                mValue = value;
                if (captionText) captionText.text = options[value].text;
                onValueChanged.Invoke(value);
            }
        }
        public void AddOptions(List<string> names) { options.AddRange(names.Select(n => new OptionData(n))); }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float mValue;
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float value
        {
            get { return mValue; }
            set { value = Mathf.Clamp01(value); if (value == mValue) return; mValue = value; onValueChanged.Invoke(value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform viewport;
        /// <summary>
        /// Setting it moves nothing here; in Unity it scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// A plain field, so setting it raises no event; Unity's InputField raises onValueChanged
        /// when its text is set.
        /// </summary>
        public string text = "";
        public Text textComponent;
    }

    public class LayoutGroup : UIBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class ContentSizeFitter : UIBehaviour { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        [UnityEngine.SerializeField] string mText = "";
        public virtual string text { get { return mText; } set { mText = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
