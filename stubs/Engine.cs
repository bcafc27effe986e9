// Stand-in for the Unity engine, not Unity: values, application, cameras, bodies and images that the game calls.
using System;
using System.Text.Json;
using StbImageSharp;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 up => new Vector3(0f, 1f, 0f);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;

    public static float Distance(Vector3 a, Vector3 b)
    {
        Vector3 d = a - b;
        return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        float distance = Distance(current, target);
        return distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
    }

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public static class Random
{
    static System.Random generator = new System.Random();

    public static float value => (float)generator.NextDouble();

    public static void InitState(int seed) { generator = new System.Random(seed); }
}

public static class Debug
{
    public static void Log(object message) { Console.Error.WriteLine(message); }
}

public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer }

public static class Application
{
    // set by the host
    public static string persistentDataPath;
    public static bool isQuitting;

    public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
        : OperatingSystem.IsLinux() ? RuntimePlatform.LinuxPlayer : RuntimePlatform.OSXPlayer;

    /// <summary>
    /// Only raises a flag that the host reads; Unity's Quit ends the player itself.
    /// </summary>
    public static void Quit() { isQuitting = true; }
}

public static class JsonUtility
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
}

public class Camera : Behaviour
{
    // set by the host
    public static Camera main;
}

public enum ForceMode { Impulse }

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity;

    // a mass and an inertia of one
    public void AddForce(Vector3 force, ForceMode mode) { velocity = velocity + force; }

    public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity = angularVelocity + torque; }
}

public class Material
{
    public Texture2D mainTexture;
}

public class Renderer : Component
{
    public Material material = new Material();

    internal override Component CopyTo(GameObject owner)
    {
        Renderer copy = (Renderer)base.CopyTo(owner);
        copy.material = new Material { mainTexture = material.mainTexture };
        return copy;
    }
}

public class Texture2D
{
    public int width { get; private set; }
    public int height { get; private set; }
    Color[] pixels;

    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
        pixels = new Color[width * height];
    }

    public bool LoadImage(byte[] data)
    {
        ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
        width = image.Width;
        height = image.Height;
        pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            // Rows come in the image file's top-down order, so row 0 here is the top row, whereas
            // in Unity y = 0 is the bottom row.
            pixels[i] = new Color(image.Data[4 * i] / 255f, image.Data[4 * i + 1] / 255f, image.Data[4 * i + 2] / 255f, image.Data[4 * i + 3] / 255f);
        }
        // Always reports success; invalid data makes the decoder throw, where Unity's LoadImage
        // returns false.
        return true;
    }

    /// <summary>
    /// Out-of-range coordinates throw here, where Unity clamps or repeats them according to the
    /// wrap mode.
    /// </summary>
    public Color GetPixel(int x, int y) => pixels[y * width + x];

    public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

    // nothing to upload: there is no graphics card here
    public void Apply() { }
}

public enum SpriteMeshType { FullRect }

public class Sprite
{
    public Texture2D texture { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
    {
        // Keeps only the texture and ignores the rectangle, pivot, scale, extrusion and mesh type.
        return new Sprite { texture = texture };
    }
}
