// Stand-ins for the Unity engine (Engine is its player loop), its Input System package (an event acts at once) and
// the DOTween library.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Users;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.Find<T>(g => g.activeInHierarchy);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new();
        internal List<Component> components = new();
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal static T[] Find<T>(Func<GameObject, bool> which) => all.Where(which).SelectMany(g => g.components.OfType<T>()).ToArray();
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); all.Add(this); }
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() { var component = new T { gameObject = this }; components.Add(component); return component; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => GameObject.Find<T>(g => g.transform.IsChildOf(transform));
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;
        internal void Send(string message, params object[] args) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class ScriptableObject : Object { public static T CreateInstance<T>() where T : ScriptableObject, new() => new T(); }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition, localScale = Vector3.one;
        public Quaternion localRotation;
        /// <summary>
        /// Positions here only add the parent's position, ignoring its rotation and scale, unlike
        /// Unity, where a child's world position goes through the parent's full transform.
        /// </summary>
        public Vector3 position { get => parent == null ? localPosition : parent.position + localPosition; set => localPosition = parent == null ? value : value - parent.position; }
        public bool IsChildOf(Transform other) => this == other || parent != null && parent.IsChildOf(other);
    }

    public class RectTransform : Transform { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
        public static Vector2 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => default;
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 down => new(0, -1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new() { eulerAngles = new(x, y, z) };
    }

    public struct Color { public float a; }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
    }

    public static class Time
    {
        public static float timeScale, fixedDeltaTime, deltaTime;
        public static int frameCount;
    }

    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

    public static class Application
    {
        public static Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public class CreateAssetMenuAttribute : Attribute { public string menuName, fileName; }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class ContextMenu : Attribute { public string menuItem; public ContextMenu(string itemName) => menuItem = itemName; }
    public enum RuntimeInitializeLoadType { SubsystemRegistration }
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { } }

    public class LineRenderer : Component
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => points = new Vector3[value]; }
        public void GetPositions(Vector3[] positions) => points.CopyTo(positions, 0);
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, points.Length);
    }

    public class Rigidbody2D : Component
    {
        public float rotation, angularVelocity;
        public bool freezeRotation;
        /// <summary>
        /// Torque is added straight to angular velocity, with no mass, inertia or time step, unlike
        /// Unity's AddTorque, which applies a force to the body.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public float radius;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>() ?? transform.parent?.GetComponent<Rigidbody2D>();
        /// <summary>
        /// Every collider here acts as a circle of radius around its transform position; Unity's
        /// Collider2D base class has no radius.
        /// </summary>
        internal bool Meets(Vector3 point, float otherRadius) => (point - transform.position).magnitude <= radius + otherRadius;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class SpringJoint2D : Joint2D { public float dampingRatio, frequency; public Vector2 connectedAnchor; }
    public class FixedJoint2D : Joint2D { public bool autoConfigureConnectedAnchor; }
    public class FrictionJoint2D : Joint2D { }
    public class RelativeJoint2D : Joint2D { public float maxTorque; }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new();
        /// <summary>
        /// OverlapCircle here does not check the collider's enabled flag, unlike Unity, which skips
        /// disabled colliders.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius) => Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.Meets(point, radius));

        internal static void Step()
        {
            foreach (var spring in Object.FindObjectsOfType<SpringJoint2D>())
                if (spring.enabled) spring.transform.position = spring.connectedBody.transform.position + (Vector3)spring.connectedAnchor;
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                if (!body.freezeRotation) body.rotation += body.angularVelocity * Time.deltaTime;
            var colliders = Object.FindObjectsOfType<Collider2D>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
                foreach (var other in colliders)
                    if (other == trigger || !other.Meets(trigger.transform.position, trigger.radius)) touching.Remove((trigger, other));
                    else if (touching.Add((trigger, other))) foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>()) b.Send("OnTriggerEnter2D", other);
        }
    }

    /// The player loop, run by the start.
    public static class Engine
    {
        static float fixedTime;
        static void Broadcast(string message) { foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) if (b.enabled) b.Send(message); }

        public static void Reset()
        {
            (Time.timeScale, Time.fixedDeltaTime, Time.frameCount, fixedTime) = (1, 0.02f, 0, 0);
            (InputUser.listenForUnpairedDeviceActivity, InputUser.onUnpairedDeviceUsed, Application.quitting) = (0, null, null);
            GameObject.all.Clear();
            InputSystem.InputSystem.devices.Clear();
            InputAction.enabledActions.Clear();
            Tween.all.Clear();
        }

        public static void Load(int index)
        {
            SceneManager.pending = null;
            foreach (var b in GameObject.Find<MonoBehaviour>(g => true)) if (b.awake) b.Send("OnDestroy");
            GameObject.all.Clear();
            SceneManager.scenes[index]();
            Wake();
        }

        static void Wake()
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) if (!b.awake) { b.awake = true; b.Send("Awake"); }
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) if (!b.started) { b.started = true; b.Send("Start"); }
        }

        public static void Frame(float seconds)
        {
            Wake();
            for (fixedTime += seconds * Time.timeScale; fixedTime >= Time.fixedDeltaTime * 0.999f; fixedTime -= Time.fixedDeltaTime)
            {
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics2D.Step();
            }
            Time.deltaTime = seconds * Time.timeScale;
            Broadcast("Update");
            Tween.Step(Time.deltaTime);
            Time.frameCount++;
            if (SceneManager.pending is int index) Load(index);
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputControl
    {
        public string name;
        public InputDevice device;
        internal object value;
        internal bool actuated => value != null && !value.Equals(0f) && !value.Equals(Vector2.zero);
    }

    public class InputDevice : InputControl
    {
        public string displayName;
        internal bool paired;
        List<InputControl> controls = new();
        public InputControl this[string name] => controls.Find(c => c.name == name);
        protected void Add<T>(string names) where T : InputControl, new() { foreach (var name in names.Split(' ')) controls.Add(new T { name = name, device = this }); }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad() { Add<InputControl>("leftStick rightStick"); Add<ButtonControl>("rightTrigger start select buttonNorth leftShoulder buttonSouth"); }
    }

    public enum Key { E, Escape }

    public class Keyboard : InputDevice
    {
        public static Keyboard current;
        public Keyboard() { current = this; Add<ButtonControl>("E Escape"); }
        public ButtonControl this[Key key] => (ButtonControl)this[key.ToString()];
    }

    public static class InputSystem
    {
        public static List<InputDevice> devices = new();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T { displayName = typeof(T).Name };
            devices.Add(device);
            return device;
        }

        public static void QueueDeltaStateEvent<T>(InputControl control, T delta)
        {
            bool was = control.actuated;
            control.value = delta;
            if (control is ButtonControl button && control.actuated && !was) button.pressFrame = Time.frameCount;
            if (!control.device.paired && InputUser.listenForUnpairedDeviceActivity > 0) InputUser.onUnpairedDeviceUsed?.Invoke(control, default);
            foreach (var action in InputAction.enabledActions.ToArray()) action.Changed(control);
        }
    }

    public interface IInputActionCollection : IEnumerable<InputAction> { }

    public class InputAction
    {
        internal static List<InputAction> enabledActions = new();
        internal InputDevice device;
        string binding;
        bool active;
        public event Action<CallbackContext> performed, canceled;

        public InputAction(string binding) => this.binding = binding;
        public void Enable() { Disable(); enabledActions.Add(this); }
        public void Disable() => enabledActions.Remove(this);

        internal void Changed(InputControl control)
        {
            if (binding != $"<{control.device.GetType().Name}>/{control.name}" || device != null && device != control.device) return;
            bool was = active;
            active = control.actuated;
            (active ? performed : was ? canceled : null)?.Invoke(new CallbackContext { value = control.value });
        }

        public struct CallbackContext
        {
            internal object value;
            public T ReadValue<T>() => (T)value;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        internal int pressFrame = -1;
        public bool wasPressedThisFrame => pressFrame == Time.frameCount;
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr { }
}

namespace UnityEngine.InputSystem.Users
{
    public class InputUser
    {
        public static int listenForUnpairedDeviceActivity;
        public static Action<InputControl, InputEventPtr> onUnpairedDeviceUsed;
        InputDevice device;

        public static InputUser PerformPairingWithDevice(InputDevice device) { device.paired = true; return new InputUser { device = device }; }
        public void AssociateActionsWithUser(IInputActionCollection actions) { foreach (var action in actions) action.device = device; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new() { a = 1 };
        /// <summary>
        /// CrossFadeAlpha here tweens color.a and ignores ignoreTimeScale, unlike Unity, which
        /// fades the CanvasRenderer's alpha and leaves color unchanged.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => this.DOFade(alpha, duration);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Action[] scenes;
        internal static int? pending;
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    }
}

namespace DG.Tweening
{
    public class Tween
    {
        internal static List<Tween> all = new();
        float delay, elapsed, duration;
        Action<float> step;

        internal Tween(float duration, Action<float> step) { (this.duration, this.step) = (duration, step); all.Add(this); }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        internal static void Step(float deltaTime) { foreach (var tween in all.ToArray()) tween.Advance(deltaTime); }

        void Advance(float deltaTime)
        {
            if ((elapsed += deltaTime) < delay) return;
            float progress = Math.Min(1, (elapsed - delay) / duration);
            step(progress);
            if (progress == 1) all.Remove(this);
        }
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate) => new(duration, p => onVirtualUpdate(from + (to - from) * p));
        public static Tween DelayedCall(float delay, Action callback) => new(delay, p => { if (p == 1) callback(); });
    }

    public static class DOTweenModuleUI
    {
        /// Takes its start alpha when it starts.
        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float? from = null;
            return new(duration, p => target.color.a = (from ??= target.color.a) + (endValue - from.Value) * p);
        }
    }
}
