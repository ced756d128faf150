// Stand-in for the engine's UI and events (UnityEngine.UI, UnityEngine.Events): components that keep
// what a player would see, and events with persistent listeners (set in a scene, copied with an
// instantiated prefab) and runtime ones (AddListener).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        class PersistentCall { public Object target; public string method; public object argument; }
        List<PersistentCall> persistent = new List<PersistentCall>();

        // Wires a handler by name, as a scene's persistent listener does; argument is its fixed value.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistent.Add(new PersistentCall { target = target, method = methodName, argument = argument });
        }

        public int GetPersistentEventCount() { return persistent.Count; }
        public string GetPersistentMethodName(int index) { return persistent[index].method; }
        public Object GetPersistentTarget(int index) { return persistent[index].target; }

        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (PersistentCall call in persistent)
            {
                Object target;
                if (!map.TryGetValue(call.target, out target)) target = call.target;
                copy.persistent.Add(new PersistentCall { target = target, method = call.method, argument = call.argument });
            }
            return copy;
        }

        protected void InvokeAll(object[] args, List<Delegate> runtime)
        {
            foreach (PersistentCall call in persistent.ToArray())
            {
                if (!call.target) continue;
                object[] given = call.argument != null ? new[] { call.argument } : args;
                MethodInfo m = null;
                foreach (MethodInfo mi in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                    if (mi.Name == call.method && (mi.GetParameters().Length == given.Length || mi.GetParameters().Length == 0)) { m = mi; break; }
                if (m == null) { Debug.LogError("Missing persistent handler " + call.target.GetType().Name + "." + call.method); continue; }
                Run(() => m.Invoke(call.target, m.GetParameters().Length == 0 ? null : given));
            }
            foreach (Delegate d in runtime.ToArray()) Run(() => d.DynamicInvoke(args));
        }

        static void Run(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { InvokeAll(new object[0], calls); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }, calls); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();
        public void AddListener(UnityAction<T0, T1> call) { calls.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(new object[] { arg0, arg1 }, calls); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        Sprite m_OverrideSprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        // Clamped to [0, 1], as in the engine.
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn = true;
        // Fires onValueChanged when the value changes.
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public float minValue = 0f, maxValue = 1f;
        [SerializeField] float m_Value;
        public float value { get { return m_Value; } set { m_Value = Math.Max(minValue, Math.Min(maxValue, value)); } }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity;
        public void StopMovement() { velocity = Vector2.zero; }
    }
}
