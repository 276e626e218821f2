// The start's finger and keyboard: taps, drags and typing, given to the game as Unity's event system and Input give
// them, one frame at a time (the event system sends its events in the frame whose Input shows the press or release).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Pointer
    {
        /// <summary>Pixels a finger moves before a drag begins (the event system's default).</summary>
        const float DragThreshold = 10f;

        /// <summary>Frames a drag takes from its first object to its end.</summary>
        const int DragFrames = 10;

        /// <summary>A finger on the screen: its event data, whether a lift still clicks, and the object under it.</summary>
        class Finger
        {
            public PointerEventData Data;
            public Vector2 PressedAt;
            public bool Clickable = true;
            public GameObject Over;
        }

        /// <summary>Pointer down, up and click on the object at the path, in two frames, as a finger gives them.</summary>
        public static bool Tap(string path, TextWriter output)
        {
            GameObject target = Active(path, "tap", output);
            if (target == null)
            {
                return false;
            }
            Release(Press(target, ScreenPoint(target)), target);
            return true;
        }

        /// <summary>
        /// A finger pressed on FROM, moved over several frames to TO and lifted there. TO is a path, a world point "x,y"
        /// or an offset "+dx,+dy" in screen pixels from FROM.
        /// </summary>
        public static bool Drag(string argument, TextWriter output)
        {
            string from, to;
            GameObject source = Split(argument, out from, out to) ? Active(from, "drag", output) : null;
            if (source == null)
            {
                output.WriteLine("drag: FROM TO expected, got " + argument);
                return false;
            }
            Vector2 start = ScreenPoint(source);
            Vector2 end = start;
            GameObject over = null;
            string[] xy = to.TrimStart('+').Split(',');
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                end = to.StartsWith("+") ? start + new Vector2(x, y) : (Vector2)Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
            }
            else
            {
                over = Active(to, "drag", output);
                if (over == null)
                {
                    return false;
                }
            }
            Finger finger = Press(source, start);
            for (int frame = 1; frame <= DragFrames; frame++)
            {
                // The finger goes to where the object is now, if it moves meanwhile.
                Move(finger, Vector2.Lerp(start, over != null ? ScreenPoint(over) : end, (float)frame / DragFrames), frame == DragFrames ? over : null);
            }
            Release(finger, over);
            return true;
        }

        /// <summary>An input field's text typed and its edit ended, as a keyboard gives them.</summary>
        public static bool Type(string argument, TextWriter output)
        {
            string path, text;
            GameObject target = Split(argument, out path, out text) ? Active(path, "type", output) : null;
            InputField field = target != null ? target.GetComponent<InputField>() : null;
            if (field == null)
            {
                output.WriteLine("type: no input field at the start of " + argument);
                return false;
            }
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        /// <summary>A path (whose names may hold spaces) and what follows it: split at the first space after which an object stands.</summary>
        static bool Split(string argument, out string path, out string rest)
        {
            for (int space = argument.IndexOf(' '); space > 0; space = argument.IndexOf(' ', space + 1))
            {
                path = argument.Substring(0, space);
                rest = argument.Substring(space + 1).Trim();
                if (EngineHost.FindPath(path) != null)
                {
                    return true;
                }
            }
            path = argument;
            rest = "";
            return EngineHost.FindPath(path) != null;
        }

        static GameObject Active(string path, string command, TextWriter output)
        {
            GameObject found = EngineHost.FindPath(path);
            if (found == null || !found.activeInHierarchy)
            {
                output.WriteLine(command + ": no active object at " + path);
                return null;
            }
            return found;
        }

        /// <summary>
        /// Where an object is on the screen: seen by its root canvas's camera, or by the main camera for a world object; on
        /// a canvas without a camera (an overlay), its pixels from the canvas's centre, which is the screen's.
        /// </summary>
        static Vector2 ScreenPoint(GameObject target)
        {
            Canvas root = target.GetComponentInParent<Canvas>();
            root = root != null ? root.rootCanvas : null;
            Camera camera = root != null ? root.worldCamera : Camera.main;
            if (camera != null)
            {
                return camera.WorldToScreenPoint(target.transform.position);
            }
            Vector2 offset = root != null ? (target.transform.position - root.transform.position) / root.transform.lossyScale.x : Vector3.zero;
            return new Vector2(Screen.width / 2f, Screen.height / 2f) + offset;
        }

        /// <summary>Runs one frame in which the event system sends what the action sends.</summary>
        static void InFrame(System.Action action)
        {
            EngineHost.Post(action);
            EngineHost.Frame();
        }

        static Finger Press(GameObject target, Vector2 at)
        {
            Finger finger = new Finger { PressedAt = at, Over = target };
            finger.Data = new PointerEventData(EventSystem.current) { position = at, pointerEnter = target };
            Input.mousePosition = at;
            Input.Queue(KeyCode.Mouse0, true);
            InFrame(() =>
            {
                // A press on other than the selected object first clears the selection, as the input module does.
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(target) != EventSystem.current.currentSelectedGameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null, finger.Data);
                }
                ExecuteEvents.ExecuteHierarchy(target, finger.Data, ExecuteEvents.pointerEnterHandler);
                finger.Data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, finger.Data, ExecuteEvents.pointerDownHandler)
                    ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
                finger.Data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            });
            return finger;
        }

        /// <summary>The finger moved to a point, over an object or none; the drag begins past the threshold and goes to whoever holds it now.</summary>
        static void Move(Finger finger, Vector2 to, GameObject over)
        {
            Input.mousePosition = to;
            InFrame(() =>
            {
                PointerEventData data = finger.Data;
                data.delta = to - data.position;
                data.position = to;
                Hover(finger, over);
                if (data.pointerDrag == null)
                {
                    return;
                }
                if (!data.dragging && (to - finger.PressedAt).magnitude >= DragThreshold)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                    data.dragging = true;
                }
                if (data.dragging)
                {
                    // A drag handed to another object ends the press on the first: it no longer clicks.
                    if (data.pointerPress != data.pointerDrag)
                    {
                        ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                        finger.Clickable = false;
                        data.pointerPress = null;
                    }
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
            });
        }

        /// <summary>The finger lifted over an object (or none): pointer up, a click where it was pressed, the drag's end.</summary>
        static void Release(Finger finger, GameObject over)
        {
            Input.Queue(KeyCode.Mouse0, false);
            InFrame(() =>
            {
                PointerEventData data = finger.Data;
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                if (finger.Clickable && data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
                }
                data.pointerPress = null;
                if (data.pointerDrag != null && data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                }
                data.dragging = false;
                data.pointerDrag = null;
                Hover(finger, null);
            });
        }

        /// <summary>Pointer exit on what the finger leaves, pointer enter on what comes under it.</summary>
        static void Hover(Finger finger, GameObject over)
        {
            if (finger.Over == over)
            {
                return;
            }
            ExecuteEvents.ExecuteHierarchy(finger.Over, finger.Data, ExecuteEvents.pointerExitHandler);
            finger.Over = over;
            finger.Data.pointerEnter = over;
            ExecuteEvents.ExecuteHierarchy(over, finger.Data, ExecuteEvents.pointerEnterHandler);
        }
    }
}
