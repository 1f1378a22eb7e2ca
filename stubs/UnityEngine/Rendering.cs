// Stand-in for the Unity engine API (UnityEngine): rendering-side state (renderers, materials, textures, cameras, particles, animator); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter,
        LowerLeft
    }

    public enum TextureFormat
    {
        ARGB32
    }

    public class Renderer : Component
    {
        Material materialValue;
        int materialOwner;

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        // Box in the object's local space; set by whoever gives the object its size.
        public Bounds localBounds { get; set; } = new Bounds(new Vector3(), new Vector3(1, 1, 0));

        public Bounds bounds { get { return transform.WorldBounds(localBounds.center, localBounds.size); } }

        // Each renderer gets its own copy on first use, as in Unity.
        public Material material
        {
            get
            {
                if (materialValue == null || materialOwner != GetInstanceID())
                {
                    materialValue = materialValue == null ? new Material() : new Material(materialValue);
                    materialOwner = GetInstanceID();
                }
                return materialValue;
            }
            set
            {
                materialValue = value;
                materialOwner = GetInstanceID();
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            foreach (var pair in source.textures)
                textures[pair.Key] = pair.Value;
        }

        public Color color { get; set; } = new Color(1, 1, 1, 1);

        public Texture GetTexture(string propertyName)
        {
            return textures.TryGetValue(propertyName, out Texture texture) ? texture : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        // Takes the size from a PNG header; other data keeps the current size.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24)
                return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }

        public void Compress(bool highQuality)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    // Orthographic camera looking down +z; screen size comes from Screen.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                    if (c.tag == "MainCamera")
                        return c;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                return EngineHost.ActiveComponents<Camera>().FindAll(cam => cam.enabled).ToArray();
            }
        }

        public static int allCamerasCount { get { return allCameras.Length; } }

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            float aspect = (float)pixelWidth / pixelHeight;
            Vector3 offset = new Vector3((viewport.x - 0.5f) * 2 * orthographicSize * aspect, (viewport.y - 0.5f) * 2 * orthographicSize, viewport.z);
            return transform.position + transform.rotation * offset;
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return ViewportToWorldPoint(new Vector3(screen.x / pixelWidth, screen.y / pixelHeight, screen.z));
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = new Color(1, 1, 1, 1);
    }

    // A state of an animator's controller as the editor makes it: the animation events (methods of the object's
    // scripts) its clip calls at its end.
    public class AnimatorState
    {
        public string name;
        public string[] events = new string[0];
    }

    // Mecanim in short: Play runs a state's clip (a second long: there are no clips to measure) on the engine clock and
    // sends its events when it ends; parameters do nothing.
    public class Animator : MonoBehaviour
    {
        const float ClipLength = 1f;
        public AnimatorState[] states = new AnimatorState[0];
        AnimatorState playing;
        float left;

        public void Play(string stateName)
        {
            playing = Array.Find(states, s => s.name == stateName);
            left = playing == null ? 0 : ClipLength;
        }

        void Update()
        {
            if (playing == null || (left -= Time.deltaTime) > 0)
                return;
            AnimatorState ended = playing;
            playing = null;
            foreach (string method in ended.events)
                EngineHost.SendMessage(gameObject, method);
        }

        public void SetBool(string name, bool value)
        {
        }
    }

    // Immediate-mode GUI is never drawn here.
    public static class GUILayout
    {
        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void Label(string text)
        {
        }

        public static bool Button(string text)
        {
            return false;
        }
    }
}
