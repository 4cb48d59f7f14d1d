// The host's pointer (not a Unity type): what a test or the start uses to click, press, drag and
// type on UI objects. Events go to the components of the object, or of its nearest parent that
// handles them, as Unity's event system sends them; exceptions in handlers are logged.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Stubs
{
    public static class Pointer
    {
        private static PointerEventData pressed;
        private static GameObject overObject;
        private static Vector3 overPosition;

        static Pointer() { Engine.Resetting += () => { pressed = null; overObject = null; }; }

        /// <summary>Pointer down, up and click on the object; false when no click handler took it
        /// (the object is inactive, nothing handles clicks, or the handler is not interactable).</summary>
        public static bool Click(GameObject go)
        {
            if (!Reachable(go)) return false;
            Vector3 pos = ScreenPosition(go);
            Input.mousePosition = pos;
            PointTo(go, pos);
            return Release(go, Press(go, pos));
        }

        /// <summary>Pointer down on the object; Input sees the touch begin on the next frame.</summary>
        public static void Down(GameObject go)
        {
            if (!Reachable(go)) return;
            Vector3 pos = ScreenPosition(go);
            Input.PressPointer(true, pos);
            PointTo(go, pos);
            pressed = Press(go, pos);
        }

        /// <summary>Pointer up on the object (a click when it went down on the same click handler);
        /// Input sees the touch end on the next frame. Run a frame between Down and Up.</summary>
        public static void Up(GameObject go)
        {
            Vector3 pos = go ? ScreenPosition(go) : Input.mousePosition;
            Input.PressPointer(false, pos);
            PointerEventData data = pressed;
            pressed = null;
            if (!Reachable(go)) { if (data?.pointerPress) Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data)); return; }
            PointTo(go, pos);
            Release(go, data ?? NewData(pos));
        }

        /// <summary>Begin-drag, drag by delta (screen pixels) and end-drag, sent to the object or its
        /// nearest parent that handles dragging (a ScrollRect, say).</summary>
        public static void Drag(GameObject go, Vector2 delta)
        {
            if (!Reachable(go)) return;
            GameObject target = Handler<IDragHandler>(go);
            if (target == null) return;
            Vector3 pos = ScreenPosition(go);
            PointerEventData data = NewData(pos);
            data.pointerDrag = target;
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            data.dragging = true;
            data.delta = delta;
            data.position = (Vector2)pos + delta;
            Send<IDragHandler>(target, h => h.OnDrag(data));
            Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
            data.dragging = false;
        }

        /// <summary>Types text into the object's InputField: sets its text (onValueChanged) and ends the
        /// edit (onEndEdit); on a Dropdown, picks the option of that text (onValueChanged); on a Slider,
        /// sets the value of that number as a drag would (onValueChanged). False when there is no
        /// active, interactable InputField, Dropdown option or Slider.</summary>
        public static bool Type(GameObject go, string text)
        {
            if (!Reachable(go)) return false;
            if (go.GetComponent<Dropdown>() is Dropdown dd && dd.IsActive() && dd.IsInteractable())
            {
                int i = dd.options.FindIndex(o => o.text == text);
                try { if (i >= 0) dd.value = i; } catch (Exception e) { Engine.ReportException(e); }
                return i >= 0;
            }
            if (go.GetComponent<Slider>() is Slider slider && slider.IsActive() && slider.IsInteractable())
            {
                if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return false;
                try { slider.value = v; } catch (Exception e) { Engine.ReportException(e); }
                return true;
            }
            InputField field = go.GetComponent<InputField>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            PointTo(go, ScreenPosition(go));
            field.ActivateInputField();
            try { field.text = text; } catch (Exception e) { Engine.ReportException(e); }
            try { field.onEndEdit.Invoke(field.text); } catch (Exception e) { Engine.ReportException(e); }
            return true;
        }

        /// <summary>The screen position the pointer uses for an object: the centre of its rect; for a
        /// world object, where the camera of the highest depth shows it.</summary>
        public static Vector3 ScreenPosition(GameObject go)
        {
            Camera camera = IsWorld(go) ? UnityEngine.Object.FindObjectsOfType<Camera>().OrderByDescending(x => x.depth).FirstOrDefault() : null;
            if (camera)
            {
                Vector3 s = camera.WorldToScreenPoint(go.transform.position);
                return new Vector3(s.x, s.y, 0f);
            }
            var rt = (RectTransform)go.transform;
            Vector2 c = rt.rect.center;
            Vector3 w = rt.TransformPoint(new Vector3(c.x, c.y, 0f));
            return new Vector3(w.x, w.y, 0f);
        }

        /// <summary>EventSystem.IsPointerOverGameObject: the pointer last went to a UI object (a Graphic or
        /// Selectable, what a raycast hits) through this class, that object is still active, and Input's
        /// pointer has not moved since.</summary>
        internal static bool IsOverUI()
        {
            return overObject && overObject.activeInHierarchy && Input.mousePosition == overPosition;
        }

        /// <summary>A world object (drawn by a Renderer, not a UI Graphic).</summary>
        private static bool IsWorld(GameObject go) { return go.GetComponent<Renderer>() != null && go.GetComponent<Graphic>() == null; }

        private static void PointTo(GameObject go, Vector3 pos) { overObject = go.GetComponent<Graphic>() != null || go.GetComponent<Selectable>() != null ? go : null; overPosition = pos; }

        private static PointerEventData NewData(Vector3 pos)
        {
            return new PointerEventData(EventSystem.current) { position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left, clickCount = 1 };
        }

        private static PointerEventData Press(GameObject go, Vector3 pos)
        {
            PointerEventData data = NewData(pos);
            GameObject down = Handler<IPointerDownHandler>(go);
            if (down != null) Send<IPointerDownHandler>(down, h => h.OnPointerDown(data));
            data.pointerPress = down ?? Handler<IPointerClickHandler>(go);
            return data;
        }

        private static bool Release(GameObject go, PointerEventData data)
        {
            GameObject press = data.pointerPress;
            if (press) Send<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            GameObject click = Handler<IPointerClickHandler>(go);
            if (click == null || click != press) return false;
            bool takes = !(click.GetComponent<Selectable>() is Selectable s) || (s.IsActive() && s.IsInteractable());
            Send<IPointerClickHandler>(click, h => h.OnPointerClick(data));
            return takes;
        }

        private static bool Reachable(GameObject go) { return go && go.activeInHierarchy && CanvasGroup.Allows(go.transform, false); }

        private static bool Handles<T>(Component c) { return c is T && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled); }

        /// <summary>The object itself or its nearest parent with an active component handling T.</summary>
        internal static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.components)
                    if (Handles<T>(c)) return t.gameObject;
            return null;
        }

        /// <summary>Sends to every active component of the object that handles T; exceptions are logged.</summary>
        internal static bool Send<T>(GameObject target, Action<T> call)
        {
            bool any = false;
            foreach (Component c in target.components.ToArray())
            {
                if (!Handles<T>(c)) continue;
                any = true;
                try { call((T)(object)c); } catch (Exception e) { Engine.ReportException(e); }
            }
            return any;
        }
    }
}
