// Stand-in for the Unity engine, which can't run here: only the members that the game's scripts
// call and that the example needs to play Unity's part. No rendering, physics or sound device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the object with its components and children; fields that point inside the
        /// original point at the copy's own objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(map);
            foreach (Object o in map.Values)
                foreach (FieldInfo f in o.GetType().GetFields())
                    if (f.GetValue(o) is Object target && map.TryGetValue(target, out Object mapped))
                        f.SetValue(o, mapped);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes the object out of its parent; a loop over the parent's children goes on safely.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g)
                g.transform.parent = null;
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        public string tag;
        public Transform transform;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        /// <summary>
        /// A RectTransform added to an object takes the place of its Transform, as in Unity.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform t)
            {
                if (transform != null)
                {
                    components.Remove(transform);
                    t.parent = transform.parent;
                    transform.parent = null;
                }
                transform = t;
            }
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// The object's own components of that type, then its children's, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            return GetComponents<T>().Concat(transform.Cast<Transform>().SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>
        /// Calls the method of that name, of any access, on every MonoBehaviour that has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null, bool requireReceiver = true)
        {
            bool received = false;
            foreach (MonoBehaviour c in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (m == null)
                    continue;
                received = true;
                m.Invoke(c, value == null ? null : new[] { value });
            }
            if (!received && requireReceiver)
                throw new MissingMethodException(name, methodName);
        }

        internal GameObject Copy(Dictionary<Object, Object> map)
        {
            GameObject g = (GameObject)Clone();
            g.name = name + "(Clone)";
            map[this] = g;
            g.components = components.Select(c =>
            {
                Component k = (Component)c.Clone();
                k.gameObject = g;
                map[c] = k;
                return k;
            }).ToList();
            g.transform = (Transform)map[transform];
            g.transform.Reset();
            foreach (Transform child in transform)
                child.gameObject.Copy(map).transform.parent = g.transform;
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform parent_;
        List<Transform> children = new List<Transform>();

        /// <summary>
        /// Setting it puts the object last under the new parent.
        /// </summary>
        public Transform parent
        {
            get { return parent_; }
            set
            {
                parent_?.children.Remove(this);
                parent_ = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// An index past the end means last.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            parent_.children.Remove(this);
            parent_.children.Insert(Math.Min(index, parent_.children.Count), this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void Reset()
        {
            parent_ = null;
            children = new List<Transform>();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class BoxCollider2D : Behaviour
    {
    }

    public class CircleCollider2D : Behaviour
    {
    }

    /// <summary>
    /// Stand-in for the sound device: a play is kept in isPlaying and printed as one line.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("play " + gameObject.name + " volume " + volume);
        }
    }

    public struct Vector2
    {
        public float x, y;
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// Keeps the Euler angles it was given.
    /// </summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Input
    {
        /// <summary>
        /// Whether the primary button is held, as the host sets it.
        /// </summary>
        public static bool primaryButtonHeld;

        public static bool GetMouseButton(int button) => button == 0 && primaryButtonHeld;
    }

    public static class Application
    {
        /// <summary>
        /// The folder named by GAME_DATA_DIR, or the working folder when it is unset.
        /// </summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Directory.GetCurrentDirectory();
    }

    /// <summary>
    /// Kept in memory and written by Save to PlayerPrefs.json in the data folder.
    /// </summary>
    public static class PlayerPrefs
    {
        static string folder;
        static Dictionary<string, int> values;

        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Values()
        {
            if (folder != Application.persistentDataPath)
            {
                folder = Application.persistentDataPath;
                values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(file)) : new Dictionary<string, int>();
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue) => Values().TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Values()[key] = value;

        public static void Save() => File.WriteAllText(file, JsonConvert.SerializeObject(Values()));
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.SceneManagement
{
    // Only so that the namespace exists for a using; no script calls it.
    public static class SceneManager
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Setting isOn to a different value invokes onValueChanged, as the scene wires it.
    /// </summary>
    public class Toggle : MonoBehaviour
    {
        public Action<bool> onValueChanged;
        bool isOn_;

        public bool isOn
        {
            get { return isOn_; }
            set
            {
                if (isOn_ == value)
                    return;
                isOn_ = value;
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
        public Action<string> onEndEdit;
    }
}
