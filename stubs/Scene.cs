// Stand-in for the Unity engine, not Unity: the scene, its objects, coroutines and the player loop that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quat = System.Numerics.Quaternion;

namespace UnityEngine;

public class Object
{
    public string name;

    public static GameObject Instantiate(GameObject original, Transform parent = null)
    {
        GameObject copy = new GameObject(original.name);
        copy.SetActive(original.activeSelf);
        copy.transform.position = original.transform.position;
        copy.transform.rotation = original.transform.rotation;
        copy.transform.parent = parent;
        foreach (Component c in original.components)
        {
            copy.Add(c.CopyTo(copy));
        }
        foreach (Transform child in original.transform)
        {
            Instantiate(child.gameObject, copy.transform);
        }
        return copy;
    }

    /// <summary>
    /// Removal is immediate here, so the object leaves the scene list at once, while Unity destroys
    /// it only after the current Update loop.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        obj.transform.parent = null;
        PlayerLoop.Remove(obj);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal virtual Component CopyTo(GameObject owner)
    {
        return (Component)MemberwiseClone();
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    /// <summary>
    /// Returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine that StopCoroutine
    /// can take.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        Routine r = new Routine { body = routine };
        PlayerLoop.routines.Add(r);
        r.Step();
    }
}

public class GameObject : Object
{
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        PlayerLoop.scene.Add(this);
    }

    public static GameObject Find(string name) => PlayerLoop.scene.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    /// <summary>
    /// Only sets the flag, while Unity also calls OnEnable or OnDisable on the object's scripts.
    /// </summary>
    public void SetActive(bool value) { activeSelf = value; }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

    internal Component Add(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour m)
        {
            PlayerLoop.behaviours.Add(m);
        }
        return c;
    }
}

public enum Space { World, Self }

public class Transform : Component, IEnumerable
{
    /// <summary>
    /// A world position kept per object, so moving a parent does not move its children here, unlike
    /// Unity.
    /// </summary>
    public Vector3 position;
    internal Quat rotation = Quat.Identity;
    Transform parentTransform;
    readonly List<Transform> children = new List<Transform>();

    public Transform parent
    {
        get { return parentTransform; }
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    // a copy, so that a loop may destroy the children it walks over
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public Vector3 forward
    {
        get
        {
            System.Numerics.Vector3 f = System.Numerics.Vector3.Transform(System.Numerics.Vector3.UnitZ, rotation);
            return new Vector3(f.X, f.Y, f.Z);
        }
    }

    public void Rotate(Vector3 eulers, Space relativeTo)
    {
        const float toRadians = (float)(Math.PI / 180);
        Quat turn = Quat.CreateFromYawPitchRoll(eulers.y * toRadians, eulers.x * toRadians, eulers.z * toRadians);
        rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
    }

    public void LookAt(Vector3 target)
    {
        Vector3 d = target - position;
        rotation = Quat.CreateFromYawPitchRoll((float)Math.Atan2(d.x, d.z), (float)-Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)), 0f);
    }
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class WaitForEndOfFrame { }

public class WaitUntil
{
    internal Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
}

class Routine
{
    internal IEnumerator body;
    internal int frame;
    internal float resumeAt;
    internal Func<bool> until;

    internal bool Ready => frame < PlayerLoop.frames && Time.time >= resumeAt && (until == null || until());

    internal void Step()
    {
        frame = PlayerLoop.frames;
        bool more = PlayerLoop.Call(() => body.MoveNext());
        if (!more)
        {
            PlayerLoop.routines.Remove(this);
            return;
        }
        // Any other yielded value resumes on the next frame, WaitForEndOfFrame included, while
        // Unity resumes WaitForEndOfFrame at the end of the same frame.
        resumeAt = body.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        until = (body.Current as WaitUntil)?.predicate;
    }
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public enum KeyCode { A, C, D, F, G, R, S, T, V, W }

public static class Input
{
    // the keys that the host holds down
    public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

    public static bool GetKey(KeyCode key) => held.Contains(key);
}

// The host's side: every object of the one scene, and frames of a fixed time step run without sleeping.
public static class PlayerLoop
{
    public const float frameTime = 0.02f;
    public static readonly List<GameObject> scene = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Routine> routines = new List<Routine>();
    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    internal static int frames;

    public static void Reset()
    {
        scene.Clear();
        behaviours.Clear();
        routines.Clear();
        started.Clear();
        frames = 0;
        Time.time = 0f;
        Input.held.Clear();
        Application.isQuitting = false;
    }

    public static void Run(float seconds)
    {
        for (int n = (int)Math.Round(seconds / frameTime); n > 0 && !Application.isQuitting; n--)
        {
            Frame();
        }
    }

    public static void Frame()
    {
        frames++;
        Time.deltaTime = frameTime;
        Time.time = frames * frameTime;
        List<MonoBehaviour> running = behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
        foreach (MonoBehaviour b in running.Where(b => started.Add(b)))
        {
            Invoke(b, "Start");
        }
        foreach (MonoBehaviour b in running.Where(b => behaviours.Contains(b)))
        {
            Invoke(b, "Update");
        }
        foreach (Routine r in routines.ToList())
        {
            if (r.Ready)
            {
                r.Step();
            }
        }
    }

    internal static void Remove(GameObject obj)
    {
        scene.Remove(obj);
        behaviours.RemoveAll(b => b.gameObject == obj);
        foreach (Transform child in obj.transform)
        {
            Remove(child.gameObject);
        }
    }

    static void Invoke(MonoBehaviour b, string message)
    {
        MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
        Call(() => method == null || method.Invoke(b, null) == null);
    }

    // As in Unity, a script's exception is logged and the frame goes on.
    internal static bool Call(Func<bool> step)
    {
        try
        {
            return step();
        }
        catch (Exception e)
        {
            Debug.Log((e as TargetInvocationException)?.InnerException ?? e);
            return false;
        }
    }
}
