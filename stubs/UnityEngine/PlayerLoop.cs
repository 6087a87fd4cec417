// Stand-in for the Unity engine: the player loop that sends the scripts their messages and runs their coroutines,
// one frame = 0.02 s, and the input, time and application state that the scripts read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float frame_time = 0.02f;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float until;
            public int frame;
        }
        static List<Routine> routines = new List<Routine>();
        static Collider2D hovered, pressed;
        static bool button_was_down;

        // one frame: Start, FixedUpdate, mouse messages, Update, coroutines; then audio, particles and time advance
        public static void RunFrame()
        {
            MonoBehaviour unstarted;
            while ((unstarted = behaviours().FirstOrDefault(b => !b.started)) != null)
            {
                unstarted.started = true;
                send(unstarted, "Start");
            }
            foreach (var b in behaviours()) send(b, "FixedUpdate");
            mouse();
            foreach (var b in behaviours()) send(b, "Update");
            resume(false);
            resume(true);
            foreach (var component in Object.FindObjectsOfType<Component>()) component.tick();
            SceneManager.tick();
            Input.pressedKeys.Clear();
            Time.frameCount++;
            Time.time = Time.frameCount * frame_time;
        }

        // a new run: an empty scene and every setting as the engine starts it
        public static void Reset()
        {
            foreach (var g in GameObject.scene.ToList()) Object.Destroy(g);
            routines.Clear();
            SceneManager.loading.Clear();
            hovered = pressed = null;
            button_was_down = Input.mouseButton = Application.hasQuit = false;
            Input.heldKeys.Clear();
            Input.mousePosition = new Vector3(0, 0, 0);
            Time.time = Time.frameCount = QualitySettings.antiAliasing = 0;
            AudioListener.volume = 1;
            Cursor.visible = true;
        }

        static IEnumerable<MonoBehaviour> behaviours() =>
            Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled && b != null);

        // a Unity message, found by reflection; an exception is logged and the run goes on, as in Unity
        static void send(MonoBehaviour behaviour, string message)
        {
            if (behaviour == null || (message != "Start" && !behaviour.started)) return;
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }

        // the messages that Unity sends to the collider under the pointer
        static void mouse()
        {
            var point = Camera.main == null ? new Vector3(0, 0, 0) : Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var over = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c =>
            {
                var b = c.bounds;
                return b.min.x <= point.x && point.x <= b.max.x && b.min.y <= point.y && point.y <= b.max.y;
            });
            if (over != hovered)
            {
                if (hovered != null) send_all(hovered, "OnMouseExit");
                if (over != null) send_all(over, "OnMouseEnter");
                hovered = over;
            }
            if (over != null) send_all(over, "OnMouseOver");
            if (Input.mouseButton && !button_was_down && over != null)
            {
                pressed = over;
                send_all(over, "OnMouseDown");
            }
            if (!Input.mouseButton && button_was_down && pressed != null) send_all(pressed, "OnMouseUp");
            button_was_down = Input.mouseButton;
        }

        static void send_all(Collider2D collider, string message)
        {
            foreach (var b in collider.gameObject.GetComponents<MonoBehaviour>()) send(b, message);
        }

        // a coroutine runs to its first yield at once
        internal static void start_coroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            step(routine);
        }

        // null and WaitForSeconds resume in a later frame after Update, WaitForEndOfFrame at the end of the frame
        static void resume(bool end_of_frame)
        {
            foreach (var routine in routines.ToList())
            {
                var wait = routine.body.Current;
                if (routine.owner == null) routines.Remove(routine);
                else if (end_of_frame ? wait is WaitForEndOfFrame
                    : wait is not WaitForEndOfFrame && routine.frame < Time.frameCount && Time.time >= routine.until - 0.001f)
                    step(routine);
            }
        }

        static void step(Routine routine)
        {
            routine.frame = Time.frameCount;
            try
            {
                if (!routine.body.MoveNext())
                {
                    routines.Remove(routine);
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                routines.Remove(routine);
                return;
            }
            routine.until = routine.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        public static float time;
        public static int frameCount;
    }

    public enum KeyCode { None, Space, Escape, A, UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Input
    {
        // set by the host: the pointer in screen pixels, the left button, the keys held and those that went down this frame
        public static Vector3 mousePosition;
        public static bool mouseButton;
        public static HashSet<KeyCode> heldKeys = new HashSet<KeyCode>(), pressedKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressedKeys.Contains(key);
    }

    public static class Application
    {
        public static bool hasQuit;
        public static void Quit() => hasQuit = true;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
    }
}
