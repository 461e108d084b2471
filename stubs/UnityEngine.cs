// Stand-in for the Unity engine (UnityEngine and its UI, AI and SceneManagement parts): objects, components,
// the frame loop, coroutines and scene loading, with only what the mod uses. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> all = new List<Object>();
        internal bool destroyed;
        internal bool keptOnLoad;

        public Object()
        {
            all.Add(this);
        }

        public virtual string name { get; set; }

        internal virtual bool Dead => destroyed;

        internal virtual bool Active => !Dead;

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Dead, bNull = b is null || b.Dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.toDestroy.Add(obj);

        /// <summary>
        /// Only the object passed in is marked, and LoadScene skips components. So a component
        /// given here still goes with its GameObject, whereas Unity keeps that GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => target.keptOnLoad = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => all.OfType<T>().Where(o => o.Active).ToArray();
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public Transform transform { get; private set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal override bool Dead => destroyed || (!(transform.parent is null) && transform.parent.gameObject.Dead);

        internal override bool Active => !Dead && activeInHierarchy;

        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Runs the new component's Awake and OnEnable at once.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is TMPro.TextMeshProUGUI && !(transform is RectTransform))
            {
                // A UI text lives on a RectTransform.
                Transform parent = transform.parent;
                transform.SetParent(null, false);
                transform.destroyed = true;
                components[0] = transform = new RectTransform { gameObject = this };
                transform.SetParent(parent, false);
            }
            // Both run even on an inactive GameObject here, whereas Unity holds them back until
            // the object is first activated.
            Engine.Call(component, "Awake");
            Engine.Call(component, "OnEnable");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal override bool Dead => destroyed || gameObject.Dead;

        internal override bool Active => !Dead && gameObject.activeInHierarchy;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool wasEnabled = isEnabled;
                isEnabled = value;
                // Only enabling is handled here. Disabling calls no OnDisable, and OnEnable runs
                // even on an inactive GameObject, unlike in Unity.
                if (value && !wasEnabled)
                {
                    Engine.Call(this, "OnEnable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        private object waitingFor;
        private float waited;
        private int stepFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
            Step();
        }

        private void Step()
        {
            stepFrame = Engine.frameCount;
            waited = 0f;
            while (routines.Count > 0)
            {
                if (!routines.Peek().MoveNext())
                {
                    routines.Pop();
                    continue;
                }
                waitingFor = routines.Peek().Current;
                if (!(waitingFor is IEnumerator nested)) return;
                routines.Push(nested);
            }
            done = true;
        }

        /// <summary>
        /// Goes on after all updates: null waits one frame, WaitForSeconds game time;
        /// a yielded IEnumerator runs inside this one, so stopping this one stops it too.
        /// </summary>
        internal void Tick(float deltaTime)
        {
            if (done || !owner.Active)
            {
                done = true;
                return;
            }
            if (stepFrame == Engine.frameCount) return;
            // Any other yield, including a Coroutine, waits only one frame here. Unity waits for a
            // yielded Coroutine to finish.
            if (waitingFor is WaitForSeconds wait && (waited += deltaTime) < wait.seconds) return;
            Step();
        }
    }

    /// <summary>
    /// The player loop that the host drives: one call a frame, with the frame's length.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static int frameCount;

        internal static void Call(object target, string method)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException.ToString());
            }
        }

        private static MonoBehaviour[] Running() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

        /// <summary>
        /// Calls the method on the started behaviours, or with <paramref name="starting"/> on those not started yet;
        /// one that an earlier call in the pass hid or disabled is passed over.
        /// </summary>
        private static void CallAll(string method, bool starting = false)
        {
            foreach (MonoBehaviour behaviour in Running().Where(b => b.started != starting))
            {
                if (behaviour.Active && behaviour.enabled)
                {
                    behaviour.started = true;
                    Call(behaviour, method);
                }
            }
        }

        /// <summary>
        /// Start for new behaviours, Update, coroutines, LateUpdate, then what was destroyed goes.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            CallAll("Start", starting: true);
            CallAll("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.Tick(deltaTime);
            }
            coroutines.RemoveAll(c => c.done);
            CallAll("LateUpdate");
            Object[] destroyed = toDestroy.ToArray();
            toDestroy.Clear();
            DestroyNow(destroyed);
        }

        internal static void DestroyNow(IEnumerable<Object> objects)
        {
            foreach (Object obj in objects)
            {
                obj.destroyed = true;
                (obj as GameObject)?.transform.SetParent(null, false);
            }
            Object.all.RemoveAll(o => o.Dead);
        }

        /// <summary>
        /// Sends OnApplicationQuit to every behaviour.
        /// </summary>
        public static void Quit() => CallAll("OnApplicationQuit");
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.WriteLine(message);
    }

    public static class Resources
    {
        /// <summary>
        /// Also sees inactive objects and assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.all.OfType<T>().Where(o => !o.Dead).ToArray();
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        // Scale is kept but not applied to children.
        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        /// <summary>
        /// Only direct children whose name matches exactly are found. Unity's Find also follows
        /// paths split by '/'.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active Camera is returned whatever its tag, whereas Unity's main is the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    /// <summary>
    /// Keeps the body where it last held it: a position set while it is enabled is undone next frame.
    /// </summary>
    public class CharacterController : MonoBehaviour
    {
        private Vector3 heldPosition;

        private void OnEnable() => heldPosition = transform.position;

        private void LateUpdate() => transform.position = heldPosition;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public bool Warp(Vector3 newPosition)
        {
            // Always reports success here, whereas Unity's Warp returns false when the position is
            // not near a NavMesh.
            transform.position = newPosition;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        /// <summary>
        /// Unloads the objects of the scene before, but those kept on load, then builds the named one.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            // The old scene goes and the new one is built at once here, whereas Unity completes a
            // LoadScene only in the next frame.
            Engine.DestroyNow(Object.all.Where(o => !o.keptOnLoad && !(o is Component) && !(o is GameObject g && !(g.transform.parent is null))).ToArray());
            activeScene = new Scene { name = sceneName };
            // Any other name gives an empty scene here. Unity reports a scene that is not in the
            // build as an error and loads nothing.
            if (sceneName == "Street")
            {
                Street.Build();
            }
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}
