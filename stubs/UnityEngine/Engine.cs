// Stand-in for the Unity player's frame loop: Awake/OnEnable/Start/Update/FixedUpdate/OnDisable
// calls, coroutines, Time, Input, scene loading (SceneManager) and AsyncOperation. Not Unity: the
// example program registers the scenes and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        public static readonly List<string> errors = new List<string>();
        private static int building;
        private static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        private static float fixedAccumulator;
        internal static string sceneToLoad;
        internal static bool quitRequested;
        public static bool Quit { get; private set; }

        /// <summary>Runs a builder; the objects it makes wake (Awake, OnEnable) once it returns, as in a scene load.</summary>
        public static GameObject Build(Func<GameObject> builder)
        {
            building++;
            GameObject made;
            try { made = builder(); }
            finally { building--; }
            if (building == 0) WakePending();
            return made;
        }

        private static void WakePending()
        {
            var list = pending.ToList();
            pending.Clear();
            foreach (var mb in list)
            {
                if (mb && mb.gameObject.activeInHierarchy && !mb.awoken) Wake(mb);
            }
        }

        internal static void Added(MonoBehaviour mb)
        {
            behaviours.Add(mb);
            if (building > 0) pending.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Wake(mb);
        }

        private static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!mb || mb.gameObject.activeInHierarchy != nowActive) continue;
                if (nowActive)
                {
                    if (building > 0) continue;
                    if (!mb.awoken) Wake(mb);
                    else if (mb.enabled) Call(mb, "OnEnable");
                }
                else if (mb.awoken)
                {
                    coroutines.RemoveAll(c => c.owner == mb);
                    if (mb.enabled) Call(mb, "OnDisable");
                }
            }
        }

        /// <summary>
        /// No OnDestroy message is sent to the destroyed scripts here, whereas Unity sends
        /// OnDestroy to each awakened script it destroys.
        /// </summary>
        internal static void DestroyObject(GameObject go)
        {
            if (go.activeInHierarchy) go.SetActive(false);
            foreach (var c in go.GetComponentsInChildren<Component>(true)) c.destroyed = true;
            foreach (var g in go.GetComponentsInChildren<Transform>(true)) g.gameObject.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            behaviours.Remove(c as MonoBehaviour);
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message method if the script has it; an exception is logged and the game goes on, as in Unity.</summary>
        public static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var method = FindMethod(mb.GetType(), name);
            if (method == null) return;
            try { method.Invoke(mb, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        public static void LogException(Exception e)
        {
            string line = e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            errors.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>Sends a message (such as OnApplicationFocus) to every active script.</summary>
        public static void SendToAll(string name, params object[] args)
        {
            foreach (var mb in behaviours.ToList())
                if (mb && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, name, args);
        }

        /// <summary>One frame of dt unscaled seconds.</summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var mb in behaviours.ToList())
            {
                if (mb && mb.awoken && !mb.started && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                SendToAll("FixedUpdate");
            }
            foreach (var mb in behaviours.ToList())
                if (mb && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "Update");
            RunCoroutines();
            DG.Tweening.DOTween.Update(Time.deltaTime);
            foreach (var op in loads.ToList()) op.Step();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                LoadNow(scene);
            }
            Input.EndFrame();
            if (quitRequested)
            {
                quitRequested = false;
                SendToAll("OnApplicationQuit");
                Quit = true;
            }
        }

        internal static void LoadNow(string scene)
        {
            // Unlike Unity, the objects not kept are destroyed before the scene name is looked up,
            // so an unregistered name leaves an empty scene; Unity logs the error and keeps the
            // current scene.
            foreach (var go in roots.ToList())
                if (!go.keep) DestroyObject(go);
            SceneManager.activeScene = scene;
            if (SceneManager.scenes.TryGetValue(scene, out var builder)) Build(builder);
            else Debug.LogError("Scene '" + scene + "' couldn't be loaded");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static IEnumerator Delayed(MonoBehaviour owner, string method, float time)
        {
            yield return new WaitForSeconds(time);
            Call(owner, method);
        }

        private static void RunCoroutines()
        {
            foreach (var c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || !Ready(c.waiting)) continue;
                Advance(c);
            }
        }

        private static bool Ready(object waiting)
        {
            switch (waiting)
            {
                case WaitForSeconds w: return Time.time >= w.until;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                // Null, WaitForFixedUpdate and any other value resume at the next frame's
                // coroutine pass, after Update; Unity resumes WaitForFixedUpdate after FixedUpdate
                // instead.
                default: return true;
            }
        }

        private static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                bool more;
                try { more = c.stack.Peek().MoveNext(); }
                catch (Exception e) { LogException(e); more = false; c.stack.Clear(); }
                if (!coroutines.Contains(c)) return;
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    continue;
                }
                object current = c.stack.Peek().Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
                c.waiting = current;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        /// <summary>Ends every object, scene and coroutine, so a new game can start in this process.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyObject(go);
            DG.Tweening.DOTween.KillAll();
            behaviours.Clear(); coroutines.Clear(); loads.Clear(); errors.Clear(); pending.Clear();
            sceneToLoad = null; quitRequested = Quit = false; fixedAccumulator = 0;
            Time.time = 0; Time.timeScale = 1;
        }
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waiting;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }

    public class AsyncOperation
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }

        internal void Step()
        {
            // Progress rises by a fixed 0.1 a Step, capped at 0.9, where Unity's follows the real
            // load; once it is at 0.9 with activation allowed, the scene loads in that same frame.
            progress = Mathf.Min(0.9f, progress + 0.1f);
            if (progress >= 0.9f && allowSceneActivation)
            {
                Engine.loads.Remove(this);
                progress = 1;
                isDone = true;
                if (scene != null) Engine.LoadNow(scene);
            }
        }
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1, fixedDeltaTime = 0.02f;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        private static bool mouseDown;
        public static Vector3 mousePosition;

        /// <summary>Presses the keys for the next frame (the host's typed input).</summary>
        public static void Press(params KeyCode[] keys)
        {
            foreach (var k in keys) { down.Add(k); held.Add(k); }
        }

        public static void Click() => mouseDown = true;

        internal static void EndFrame()
        {
            // held is cleared along with down, so GetKey is true only for the one frame after
            // Press, unlike Unity, where it stays true while the key is held.
            down.Clear(); held.Clear(); mouseDown = false;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool anyKey => held.Count > 0 || mouseDown;
        /// <summary>
        /// Only button 0 can be down here, since Click has no way to press any other, where Unity
        /// reports each mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scenes the host can build, by name.</summary>
        public static readonly Dictionary<string, Func<GameObject>> scenes = new Dictionary<string, Func<GameObject>>();
        internal static string activeScene = "";

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(op);
            return op;
        }
    }
}
