// Stand-in for the Unity engine (the player's host side: scenes, boot, frames, input): written from the project's callers; not Unity's source.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player does around the game: registers the scenes (built in code), boots, runs frames
    /// and feeds the pointer, the accelerometer and UI clicks. Used by the example and the tests.
    /// </summary>
    public static class Host
    {
        /// <summary>Seconds of game time per frame.</summary>
        public static float frameStep = 1f / 30f;

        /// <summary>The accelerometer, in g (Input.acceleration).</summary>
        public static Vector3 acceleration;

        /// <summary>Exceptions thrown by the game's messages, coroutines, Invokes and handlers (each also logged).</summary>
        public static IReadOnlyList<Exception> exceptions { get { return Engine.exceptions; } }

        /// <summary>Registers a scene builder; the build index is the order of registration. While it runs,
        /// new GameObjects belong to that scene and wake (Awake, OnEnable) only after it returns.</summary>
        public static void AddScene(string name, Action build)
        {
            SceneManager.builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void ClearScenes() { SceneManager.builders.Clear(); }

        /// <summary>Runs the BeforeSceneLoad initializers, loads that scene (Single), then the AfterSceneLoad ones.</summary>
        public static void Boot(int buildIndex = 0)
        {
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneManager.Load(buildIndex, LoadSceneMode.Single);
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
        }

        /// <summary>One frame: input, Start, Update, coroutines, animators, LateUpdate, Invokes, then destroys and scene loads.</summary>
        public static void Frame() { Engine.Frame(frameStep); }

        /// <summary>Frames until that much game time has passed.</summary>
        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / frameStep - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>A pointer click: OnPointerClick on each enabled handler of an active object, then one frame.
        /// Returns whether any handler received it.</summary>
        public static bool Click(GameObject go)
        {
            bool took = Send<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData()));
            Frame();
            return took;
        }

        /// <summary>OnBeginDrag on each enabled handler of an active object, then one frame.</summary>
        public static bool BeginDrag(GameObject go)
        {
            bool took = Send<IBeginDragHandler>(go, h => h.OnBeginDrag(new PointerEventData()));
            Frame();
            return took;
        }

        static bool Send<T>(GameObject go, Action<T> send)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool took = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T handler) || c == null || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                took = true;
                try { send(handler); }
                catch (Exception e) { Engine.LogException(e); }
            }
            return took;
        }

        /// <summary>Presses mouse button 0 / touch 0 at a screen point (Down and touch Began next frame); another
        /// button (1 right, 2 middle) is the mouse's alone, until the next press.</summary>
        public static void PointerDown(Vector3 screenPos, int button = 0)
        {
            Input.button = button;
            Input.pointer = screenPos;
            Input.held = true;
            Input.pendingDown = true;
        }

        /// <summary>Moves the pointer (touch Moved with its delta next frame).</summary>
        public static void PointerMove(Vector3 screenPos) { Input.pointer = screenPos; }

        /// <summary>Releases the pointer (Up and touch Ended next frame).</summary>
        public static void PointerUp()
        {
            Input.held = false;
            Input.pendingUp = true;
        }

        /// <summary>The screen point of t's world position through Camera.main (z = depth); on a screen-space
        /// overlay canvas, its position is already in screen units.</summary>
        public static Vector3 ScreenPointOf(Transform t)
        {
            Canvas canvas = t.GetComponentInParent<Canvas>();
            if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return t.position;
            Camera camera = Camera.main;
            return camera != null ? camera.WorldToScreenPoint(t.position) : t.position;
        }

        /// <summary>OnApplicationQuit on every live MonoBehaviour.</summary>
        public static void Quit()
        {
            foreach (Component c in Engine.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Engine.InWorld(mb.go)) Engine.SendMessage(mb, "OnApplicationQuit");
        }

        /// <summary>Marks a GameObject (and its children) as a prefab asset: outside every scene, never woken,
        /// never found by searches, kept by loads and Reset. Instantiate makes live copies. Objects made before
        /// any scene is loaded are prefab assets already. Make it inactive or inside a scene builder, or its
        /// components will have woken.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            go.isAsset = true;
            go.sceneData = null;
            foreach (Transform t in go.transform.children) MakeAsset(t.gameObject);
            return go;
        }

        /// <summary>Destroys every scene object without messages and clears scenes, scene events, coroutines,
        /// Invokes, pending destroys, time, input and logged exceptions. Scene registrations, prefab assets and
        /// Resources registrations stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.gameObjects.ToArray())
                if (!go.isAsset) Engine.Wipe(go);
            Coroutines.Clear();
            Engine.invokes.Clear();
            Engine.pendingDestroys.Clear();
            SceneManager.Clear();
            Engine.time = 0;
            Engine.deltaTime = 0f;
            Engine.frameCount = 0;
            Engine.exceptions.Clear();
            Engine.Compact();
            Input.Clear();
            acceleration = Vector3.zero;
            Debug.Reset();
            Application.isPlaying = true;
        }

        /// <summary>A GameObject by its path of names from a scene root ("Canvas/Options/Button"), inactive ones
        /// included: the active scene first, then the other loaded scenes, then DontDestroyOnLoad.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            List<SceneData> scenes = new List<SceneData>();
            if (Engine.active != null) scenes.Add(Engine.active);
            foreach (SceneData s in Engine.loaded)
                if (s != Engine.active) scenes.Add(s);
            scenes.Add(Engine.ddol);
            foreach (SceneData s in scenes)
            {
                foreach (GameObject root in new Scene(s).GetRootGameObjects())
                {
                    if (root.name != parts[0]) continue;
                    if (parts.Length == 1) return root;
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null) return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Calls OnValidate with Application.isPlaying false, as the editor would.</summary>
        public static void RunEditorValidate(MonoBehaviour b)
        {
            Application.isPlaying = false;
            try { Engine.SendMessage(b, "OnValidate"); }
            finally { Application.isPlaying = true; }
        }

        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            foreach (Assembly asm in GameAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null) continue;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a != null && a.loadType == when && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                            Engine.Call(m, null, null);
                    }
                }
            }
        }

        /// <summary>The loaded assemblies that reference the engine, loading their non-system references too.</summary>
        static List<Assembly> GameAssemblies()
        {
            Assembly engine = typeof(Object).Assembly;
            string engineName = engine.GetName().Name;
            List<Assembly> result = new List<Assembly>();
            HashSet<string> seen = new HashSet<string>();
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            if (Assembly.GetEntryAssembly() != null) queue.Enqueue(Assembly.GetEntryAssembly());
            while (queue.Count > 0)
            {
                Assembly asm = queue.Dequeue();
                if (asm.IsDynamic || !seen.Add(asm.FullName)) continue;
                AssemblyName[] refs = asm.GetReferencedAssemblies();
                if (asm == engine || Array.Exists(refs, r => r.Name == engineName)) result.Add(asm);
                foreach (AssemblyName r in refs)
                {
                    string n = r.Name ?? "";
                    if (seen.Contains(r.FullName) || n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit")
                        || n == "netstandard" || n == "mscorlib") continue;
                    try { queue.Enqueue(Assembly.Load(r)); }
                    catch (Exception) { }
                }
            }
            return result;
        }
    }
}
