// Stand-in for Unity's engine API: UnityEvent, the UI components (Text, Image, Button...) and EventSystem.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        sealed class PersistentCall
        {
            public Object target;
            public string method;
            public object[] args;
        }

        readonly List<UnityAction> calls = new List<UnityAction>();
        readonly List<PersistentCall> persistent = new List<PersistentCall>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        // Like Unity: removes the listeners added from code, not the scene wiring.

        // Scene wiring (what Unity's inspector stores): a method by name on an Object, with fixed arguments.
        public void AddPersistentListener(Object target, string method, params object[] args)
        {
            if (target != null && EngineHost.Find(target.GetType(), method, args, out _) == null)
                throw new ArgumentException("No method " + method + " taking " + args.Length + " argument(s) on " + target.GetType().Name);
            persistent.Add(new PersistentCall { target = target, method = method, args = args });
        }

        public void Invoke()
        {
            foreach (var p in persistent.ToArray())
            {
                if (p.target == null) continue;
                var m = EngineHost.Find(p.target.GetType(), p.method, p.args, out var converted);
                try { m.Invoke(p.target, converted); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            foreach (var call in calls.ToArray()) call();
        }

        // A copy for Instantiate: the scene wiring with targets mapped, no runtime listeners.
        internal UnityEvent CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (var p in persistent)
                copy.persistent.Add(new PersistentCall { target = p.target == null ? p.target : remap(p.target), method = p.method, args = p.args });
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        public static EventSystem current
        {
            // When no EventSystem has been set, this stub creates a bare one that has no
            // GameObject. Unity returns null until an EventSystem has been enabled.
            get { if (_current == null) _current = new EventSystem(); return _current; }
            set => _current = value;
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() => current = this;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = string.Empty;
        public virtual string text { get => _text; set => _text = value ?? string.Empty; }
    }

    public class Image : MaskableGraphic
    {
        float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
            disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        string _text = string.Empty;
        public Text textComponent { get; set; }

        // Like Unity, the displayed Text follows the field's value.
        public string text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                if (textComponent != null) textComponent.text = _text;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class HorizontalLayoutGroup : UIBehaviour { }
}
