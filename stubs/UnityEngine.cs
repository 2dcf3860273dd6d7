// Stand-in for the Unity engine and TextMeshPro: only what the plug-in, the game's stand-ins and
// the example call. Mathf does the real math; AddComponent runs Awake and Destroy runs OnDestroy,
// as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + ((b - a) * Clamp01(t));

        public static float Pow(float f, float p) => MathF.Pow(f, p);

        public static float Ceil(float f) => MathF.Ceiling(f);

        public static float Abs(float f) => MathF.Abs(f);

        public static float Max(float a, float b) => a > b ? a : b;

        public static int Min(int a, int b) => a < b ? a : b;

        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        /// <summary>
        /// Uses a fixed 1e-5 tolerance, unlike Unity, which scales its tolerance with the larger
        /// magnitude of a and b.
        /// </summary>
        public static bool Approximately(float a, float b) => MathF.Abs(a - b) < 1e-5f;
    }

    public struct Vector3
    {
    }

    public class Sprite
    {
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Runs OnDestroy at once, while Unity puts off destruction to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Invoke(obj, "OnDestroy");
        }

        // Unity calls these messages by name, private or not.
        protected static void Invoke(Object obj, string message)
        {
            obj.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(obj, null);
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();

        public bool activeInHierarchy = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            m_components.Add(component);
            Invoke(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        private readonly List<Transform> m_children = new List<Transform>();

        public int childCount => m_children.Count;

        public Transform GetChild(int index) => m_children[index];

        /// <summary>
        /// The transform is never taken out of an old parent's list, unlike Unity, which moves it.
        /// </summary>
        public void SetParent(Transform parent) => parent.m_children.Add(this);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
