// Stand-in for Unity UI (Canvas, CanvasGroup, UnityEngine.UI, EventSystems, UnityEvents) and TextMesh Pro,
// written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object target;
        [SerializeField] internal string methodName;
        [SerializeField] internal object[] args;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>();

        // host-only: a call that Instantiate copies and remaps, as Unity's persistent calls
        public void AddPersistentListener(Object target, string methodName, params object[] args) =>
            m_Calls.Add(new PersistentCall { target = target, methodName = methodName, args = args });

        internal void InvokePersistent(object[] dynamicArgs)
        {
            foreach (var call in m_Calls.ToArray())
            {
                if (!call.target) continue;
                object[] a = call.args.Length > 0 ? call.args : dynamicArgs;
                var m = call.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                            .FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length == a.Length)
                        ?? throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try { m.Invoke(call.target, a.Length == 0 ? null : a); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>
        /// Creates an event system on first read when none is set; Unity's current is null while no
        /// EventSystem is enabled.
        /// </summary>
        public static EventSystem current { get => _current ?? (_current = new EventSystem()); set => _current = value; }

        // active graphics under the point whose canvas groups block raycasts (and canvases are enabled), topmost (last in hierarchy order) first
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var order = new List<GameObject>();
            foreach (var g in EngineHost.all)
                if (!g.destroyed && !g.asset && g.transform.parent == null) Walk(g, order);
            Vector2 p = eventData.position;
            for (int i = order.Count - 1; i >= 0; i--)
            {
                var g = order[i];
                var gr = g.GetComponent<UI.Graphic>();
                if (gr == null || !gr.enabled || !gr.raycastTarget || !(g.transform is RectTransform rt)) continue;
                Vector3 c = rt.position;
                // The hit box is sizeDelta centred on the world position, so pivot, anchors, scale
                // and rotation are ignored, which Unity's graphic raycaster takes into account
                // through the rect; results also come in reverse hierarchy order rather than
                // Unity's depth and sorting order.
                if (Math.Abs(p.x - c.x) <= rt.sizeDelta.x / 2f && Math.Abs(p.y - c.y) <= rt.sizeDelta.y / 2f && Blocks(g.transform))
                    raycastResults.Add(new RaycastResult { gameObject = g });
            }
        }

        static void Walk(GameObject g, List<GameObject> order)
        {
            if (!g.activeSelf) return;
            order.Add(g);
            foreach (var c in g.transform.children) Walk(c.go, order);
        }

        static bool Blocks(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var cg = t.go.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled && !cg.blocksRaycasts) return false;
                var canvas = t.go.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        internal float crossFadeAlpha = 1f;
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// ignoreTimeScale is ignored: the fade runs on scaled time, and the alpha only goes to a
        /// field of this stub rather than to the canvas renderer as in Unity.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) =>
            DG.Tweening.ShortcutExtensions.To(this, duration, () => { float s = crossFadeAlpha; return e => crossFadeAlpha = s + (alpha - s) * e; });
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize = 14;
        /// <summary>
        /// Estimates height as newline count times fontSize times 1.15, with no wrapping; Unity's
        /// Text measures the laid-out text. Example: two lines at size 14 give 2 * 14 * 1.15 =
        /// 32.2.
        /// </summary>
        public float preferredHeight => m_Text.Split('\n').Length * fontSize * 1.15f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public bool isFocused { get; private set; }
        public void Select() { }   // selection shows nothing here; focus is ActivateInputField's
        public void ActivateInputField() => isFocused = true;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor = 1f;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] string m_text = "";
        public string text { get => m_text; set => m_text = value ?? ""; }
    }
}
