// Stand-in for the Unity engine, which is not here: its UI (texts, images, buttons, scrolling
// and layout), its pointer events, events wired in the editor, scene loading and the analytics
// service, with only what the game's scripts and the example host use. Nothing is drawn; the
// analytics service prints each event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added in code, and calls wired in the editor (an object and a method name) that a copy points at its own parts.</summary>
    public abstract class UnityEventBase
    {
        internal List<KeyValuePair<Object, string>> persistentCalls = new List<KeyValuePair<Object, string>>();

        internal void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new KeyValuePair<Object, string>(target, methodName));
        }

        internal UnityEventBase CloneMapped(Dictionary<object, object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistentCalls = persistentCalls.Select(p => new KeyValuePair<Object, string>((Object)Engine.Remap(p.Key, map), p.Value)).ToList();
            return copy;
        }

        protected void InvokePersistent()
        {
            foreach (KeyValuePair<Object, string> call in persistentCalls.ToList())
            {
                if (call.Key == null) continue;
                // Only public instance methods without parameters are found here. Unity's
                // persistent calls can also pass a fixed argument or the event's own argument.
                MethodInfo m = call.Key.GetType().GetMethod(call.Value, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                try { m.Invoke(call.Key, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (UnityAction<T0> call in listeners.ToList()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class Outline : Behaviour { }

    public struct SpriteState
    {
        public Sprite pressedSprite;
    }

    public class Button : MonoBehaviour
    {
        public SpriteState spriteState;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class LayoutElement : Behaviour
    {
        public float minWidth;
    }

    /// <summary>Scrolls its content sideways; its own rectangle is the viewport.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;

        private float ContentOffset(out float range)
        {
            Vector3[] view = new Vector3[4], inner = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(view);
            content.GetWorldCorners(inner);
            range = (inner[2].x - inner[0].x) - (view[2].x - view[0].x);
            return view[0].x - inner[0].x;
        }

        public float horizontalNormalizedPosition
        {
            get { float range; float offset = ContentOffset(out range); return range <= 0 ? 0 : offset / range; }
            set
            {
                float range;
                float offset = ContentOffset(out range);
                float target = range <= 0 ? 0 : Mathf.Clamp01(value) * range;
                content.position = content.position + new Vector3(offset - target, 0, 0);
            }
        }

        /// <summary>
        /// This is an empty body. Unity's ScrollRect.StopMovement sets the scroll velocity to zero,
        /// but this stub has no inertia to stop.
        /// </summary>
        public void StopMovement() { }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing;
    }

    public class GridLayoutGroup : Behaviour
    {
        /// <summary>
        /// Unity's enum also has FixedColumnCount between these two values. So FixedRowCount is 1
        /// here but 2 in Unity, and this stub cannot fix the column count.
        /// </summary>
        public enum Constraint { Flexible, FixedRowCount }

        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the children of the layout groups from the innermost out: a grid fills its cells row by row, a row puts its children side by side and grows to hold them.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            List<RectTransform> items = layoutRoot.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf && !c.isDestroyed).ToList();
            foreach (RectTransform child in items) ForceRebuildLayoutImmediate(child);
            GridLayoutGroup grid = layoutRoot.GetComponent<GridLayoutGroup>();
            if (grid != null) ArrangeGrid(layoutRoot, grid, items);
            HorizontalLayoutGroup row = layoutRoot.GetComponent<HorizontalLayoutGroup>();
            if (row != null) ArrangeRow(layoutRoot, row, items);
        }

        private static void ArrangeGrid(RectTransform rt, GridLayoutGroup grid, List<RectTransform> items)
        {
            Vector2 cell = grid.cellSize, gap = grid.spacing;
            int columns = grid.constraint == GridLayoutGroup.Constraint.FixedRowCount
                ? Math.Max(1, (items.Count + grid.constraintCount - 1) / grid.constraintCount)
                : Math.Max(1, (int)((rt.rect.width + gap.x) / (cell.x + gap.x)));
            if (grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, items.Count == 0 ? 0 : columns * (cell.x + gap.x) - gap.x);
            }
            Rect area = rt.rect;
            for (int i = 0; i < items.Count; i++)
            {
                RectTransform item = items[i];
                item.anchorMin = item.anchorMax = new Vector2(0.5f, 0.5f);
                item.sizeDelta = cell;
                item.localPosition = new Vector3(area.x + (i % columns) * (cell.x + gap.x) + cell.x / 2, -area.y - (i / columns) * (cell.y + gap.y) - cell.y / 2, 0);
            }
        }

        private static void ArrangeRow(RectTransform rt, HorizontalLayoutGroup row, List<RectTransform> items)
        {
            float total = items.Sum(c => c.rect.width) + row.spacing * Math.Max(0, items.Count - 1);
            LayoutElement element = rt.GetComponent<LayoutElement>();
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            // Unlike Unity's HorizontalLayoutGroup, which places its children but leaves its own
            // rectangle to its parent or a ContentSizeFitter, this stub widens the row itself. It
            // sets the row to its children's total width or minWidth, whichever is larger, and
            // keeps the left edge in place.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Math.Max(total, element == null ? 0 : element.minWidth));
            Vector3[] resized = new Vector3[4];
            rt.GetWorldCorners(resized);
            rt.position = rt.position + new Vector3(corners[0].x - resized[0].x, 0, 0);
            float x = rt.rect.x;
            foreach (RectTransform item in items)
            {
                item.localPosition = new Vector3(x + item.rect.width / 2, 0, 0);
                x += item.rect.width + row.spacing;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's EventTriggerType has more kinds, such as click, drag, drop and scroll. This stub
    /// keeps only these four, which hold the same first four values as in Unity.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp }

    public class BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }

    /// <summary>Finds what a touch is over, sends pointer events to triggers and drags scroll views.</summary>
    public class EventSystem : MonoBehaviour
    {
        private ScrollRect dragged;
        private float dragStartX, contentStartX;

        public static EventSystem current { get; private set; }

        private void Awake() { current = this; }

        public bool IsPointerOverGameObject(int pointerId)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (t.fingerId == pointerId) return IsOverUI(t.position);
            }
            return false;
        }

        internal static bool IsOverUI(Vector2 point)
        {
            return Engine.LiveComponents().OfType<Graphic>().Any(g => g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.Contains(point));
        }

        internal static void SendPointer(GameObject target, EventTriggerType type)
        {
            foreach (EventTrigger trigger in target.components.OfType<EventTrigger>().ToList())
            {
                foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == type).ToList()) entry.callback.Invoke(new BaseEventData());
            }
        }

        private void Update()
        {
            if (Input.touchCount == 0) return;
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                dragged = Engine.LiveComponents().OfType<ScrollRect>().FirstOrDefault(s => s.enabled && ((RectTransform)s.transform).Contains(touch.position));
                dragStartX = touch.position.x;
                if (dragged != null) contentStartX = dragged.content.position.x;
            }
            else if (touch.phase == TouchPhase.Moved && dragged != null)
            {
                Vector3 p = dragged.content.position;
                dragged.content.position = new Vector3(contentStartX + touch.position.x - dragStartX, p.y, p.z);
                dragged.horizontalNormalizedPosition = dragged.horizontalNormalizedPosition;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                dragged = null;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the frame, as in the engine.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// This always returns Ok and only writes the event to the console. Unity's CustomEvent
        /// sends it to the analytics service and can return other results.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string data = eventData == null ? string.Empty : " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value).ToArray());
            Console.WriteLine("[analytics] " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }
}
