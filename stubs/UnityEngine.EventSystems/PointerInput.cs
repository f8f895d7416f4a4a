// Stand-in for UnityEngine.EventSystems (Unity UI event system): pointer and keyboard UI input fed by the host, dispatched like Unity's input module.
using System;
using System.Globalization;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Host entry points for UI input. A target is hit only when active, not under an enabled CanvasGroup
    /// that blocks no raycasts, and its canvas's GraphicRaycaster (if any) is enabled. Event positions are
    /// the objects' transform positions (screen space for overlay canvases).
    /// </summary>
    public static class PointerInput
    {
        private static GameObject hovered;
        private static int busy;

        static PointerInput()
        {
            EngineLoop.Resetting += () =>
            {
                hovered = null;
                busy = 0;
            };
        }

        /// <summary>True while the pointer is over a hit UI object or a click/drag is being sent.</summary>
        internal static bool OverUi => busy > 0 || hovered != null && Hittable(hovered);

        /// <summary>A click: IPointerClickHandler on the target or its nearest parent handling it (Button, Toggle included).</summary>
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left, int clickCount = 1)
        {
            if (!Hittable(target))
            {
                return;
            }
            PointerEventData data = Data(target);
            data.button = button;
            data.clickCount = clickCount;
            busy++;
            try
            {
                Execute<IPointerClickHandler>(Handler<IPointerClickHandler>(target), h => h.OnPointerClick(data));
            }
            finally
            {
                busy--;
            }
        }

        /// <summary>The pointer moves onto the target: exit below the common parent, enter the target and its parents.</summary>
        public static void Enter(GameObject target)
        {
            if (Hittable(target))
            {
                MoveTo(target);
            }
        }

        /// <summary>The pointer leaves the target (when it or a child of it is the hovered object).</summary>
        public static void Exit(GameObject target)
        {
            if (hovered != null && target != null && Under(hovered, target))
            {
                MoveTo(null);
            }
        }

        /// <summary>A drag from one object onto another (or onto nothing when to is null): begin, drag, drop, end.</summary>
        public static void Drag(GameObject from, GameObject to)
        {
            if (!Hittable(from))
            {
                return;
            }
            GameObject dragged = Handler<IDragHandler>(from);
            if (dragged == null)
            {
                return;
            }
            PointerEventData data = Data(from);
            busy++;
            try
            {
                Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
                if (to != null)
                {
                    data.position = to.transform.position;
                }
                Execute<IDragHandler>(dragged, h => h.OnDrag(data));
                if (Hittable(to))
                {
                    Execute<IDropHandler>(Handler<IDropHandler>(to), h => h.OnDrop(data));
                }
                Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            }
            finally
            {
                busy--;
            }
        }

        /// <summary>Types text into an InputField (a TMP_InputField is one): the text is set (onValueChanged), then onEndEdit.
        /// On a Slider the text is a number, set as a drag sets it (clamped, onValueChanged when it changes).</summary>
        public static void Type(GameObject target, string text)
        {
            if (!Hittable(target))
            {
                return;
            }
            if (target.GetComponent<InputField>() is InputField field && field.CanUse)
            {
                Guard(() => field.text = text);
                Guard(() => field.onEndEdit.Invoke(field.text));
            }
            else if (target.GetComponent<Slider>() is Slider slider && slider.CanUse
                && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                Guard(() => slider.value = value);
            }
        }

        /// <summary>Picks an option of a Dropdown or TMP_Dropdown (value = option, onValueChanged when it changes).</summary>
        public static void Choose(GameObject target, int option)
        {
            if (!Hittable(target))
            {
                return;
            }
            if (target.GetComponent<Dropdown>() is Dropdown dropdown && dropdown.CanUse)
            {
                Guard(() => dropdown.value = option);
            }
            else if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown tmp && tmp.CanUse)
            {
                Guard(() => tmp.value = option);
            }
        }

        private static PointerEventData Data(GameObject at) =>
            new PointerEventData(EventSystem.current) { position = at.transform.position };

        private static void MoveTo(GameObject target)
        {
            GameObject old = hovered;
            hovered = target;
            Transform common = null;
            if (old != null && target != null)
            {
                for (Transform t = old.transform; t != null && common == null; t = t.parent)
                {
                    if (Under(target, t.gameObject))
                    {
                        common = t;
                    }
                }
            }
            if (old != null)
            {
                PointerEventData data = Data(old);
                for (Transform t = old.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
                }
            }
            if (target != null)
            {
                PointerEventData data = Data(target);
                for (Transform t = target.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
                }
            }
        }

        private static bool Hittable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            Canvas canvas = go.GetComponentInParent<Canvas>();
            GraphicRaycaster raycaster = canvas != null ? canvas.GetComponent<GraphicRaycaster>() : null;
            return raycaster == null || raycaster.enabled;
        }

        /// <summary>True when go is the parent object or below it.</summary>
        private static bool Under(GameObject go, GameObject parent)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t == parent.transform)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Listens(Component c) => c is not Behaviour b || b.isActiveAndEnabled;

        /// <summary>The object or nearest parent with an active handler of T, as ExecuteEvents.GetEventHandler.</summary>
        private static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (T h in t.GetComponents<T>())
                {
                    if (Listens((Component)(object)h))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>Sends the event to every active handler of T on the object; exceptions are logged.</summary>
        private static void Execute<T>(GameObject go, Action<T> send)
        {
            if (go == null)
            {
                return;
            }
            foreach (T h in go.GetComponents<T>())
            {
                if (Listens((Component)(object)h))
                {
                    Guard(() => send(h));
                }
            }
        }

        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                EngineLoop.Report(e);
            }
        }
    }
}
