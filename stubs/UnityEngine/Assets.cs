// Stand-in for the Unity engine: assets (sprites, textures, fonts, text) and components that only keep state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }
    }

    public enum TextureFormat
    {
        ARGB32
    }

    /// <summary>An image's size; its pixels are not decoded, so it is never readable.</summary>
    public class Texture2D : Texture
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from PNG data; false when the bytes are not a PNG image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature))
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        /// <summary>Throws, as for a texture not marked readable.</summary>
        public Color GetPixel(int x, int y) => throw new UnityException("Texture '" + name + "' is not readable");
    }

    public class RenderTexture : Texture
    {
    }

    /// <summary>A part of a texture shown by an Image.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }

        public Rect textureRect { get; set; }

        public Vector4 border { get; set; }
    }

    public class Material : Object
    {
    }

    public class Font : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>A text file from the Resources folder.</summary>
    public class TextAsset : Object
    {
        private readonly string text;

        public TextAsset(string text)
        {
            this.text = text;
        }

        public override string ToString() => text;
    }

    /// <summary>Keeps the state it is given; nothing is animated.</summary>
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;

        public float playbackTime { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>The state last asked for.</summary>
        public string State { get; private set; }

        public void Play(string stateName) => State = stateName;

        public void Play(string stateName, int layer, float normalizedTime) => State = stateName;

        public void SetBool(string name, bool value)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public struct AnimatorStateInfo
    {
        public float length => 0;
    }

    /// <summary>Keeps its settings; no particles are drawn.</summary>
    public class ParticleSystem : Component
    {
        private float simulationSpeed = 1;

        public MainModule main => new MainModule(this);

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float simulationSpeed
            {
                get { return system.simulationSpeed; }
                set { system.simulationSpeed = value; }
            }
        }
    }

    /// <summary>An orthographic camera looking along z; it renders nothing.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;

        public Matrix4x4 projectionMatrix { get; set; }

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main =>
            PlayerLoop.objects.Find(go => go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>())?.GetComponent<Camera>();

        /// <summary>Maps a screen point (pixels, z as depth) onto the camera's view.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (2 * position.x / Screen.width - 1) * orthographicSize * Screen.width / Screen.height;
            float y = (2 * position.y / Screen.height - 1) * orthographicSize;
            return transform.position + new Vector3(x, y, position.z);
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public float planeDistance { get; set; } = 100;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }

    public enum TextAnchor
    {
        MiddleCenter
    }

    /// <summary>
    /// Immediate-mode GUI: nothing is drawn. The player loop calls OnGUI on the active scripts each
    /// frame; a button answers true in the pass after the host clicked its text.
    /// </summary>
    public static class GUI
    {
        private static string clicked;
        private static List<string> laid = new List<string>();

        public static Color color { get; set; } = Color.white;

        /// <summary>The texts of the buttons of the last OnGUI pass.</summary>
        public static IReadOnlyList<string> Buttons { get; private set; } = new List<string>();

        /// <summary>The user clicks the button with that text.</summary>
        public static void Click(string text) => clicked = text;

        public static bool Button(Rect position, string text)
        {
            laid.Add(text);
            return text == clicked;
        }

        /// <summary>Runs the scripts' OnGUI and keeps the buttons they lay out; a click counts for one pass.</summary>
        internal static void Pass(IEnumerable<MonoBehaviour> scripts)
        {
            laid = new List<string>();
            foreach (MonoBehaviour script in scripts)
            {
                script.Tick("OnGUI");
            }
            Buttons = laid;
            clicked = null;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt)
        {
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rectangle's local space, through the camera when there is one.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(cam ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint);
            return true;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
