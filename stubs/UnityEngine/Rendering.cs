// Stand-in for the Unity engine's rendering side (cameras, renderers, materials, textures, particles,
// lights). A renderer draws nothing here: each type keeps the state the scripts set and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;

        /// <summary>The Unity 4 name of orthographic.</summary>
        public bool isOrthoGraphic
        {
            get { return orthographic; }
            set { orthographic = value; }
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllSceneObjects(false))
                {
                    if (go.tag == "MainCamera")
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            mainTexture = source.mainTexture;
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
        }

        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }

        public float GetFloat(string propertyName)
        {
            object v;
            return properties.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f;
        }

        public Vector4 GetVector(string propertyName)
        {
            object v;
            return properties.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : Vector4.zero;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material materialValue;
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];

        /// <summary>As in Unity, the renderer's own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                if (materialValue == null)
                {
                    materialValue = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                }
                return materialValue;
            }
            set { materialValue = value; }
        }

        public Material[] materials
        {
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        internal override void OnCloned()
        {
            materialValue = null;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Mesh : Object
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity;
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        byte[] encoded = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Keeps the image file's bytes; a renderer would decode them.</summary>
        public bool LoadImage(byte[] data)
        {
            encoded = data ?? new byte[0];
            return encoded.Length > 0;
        }

        public byte[] EncodeToJPG()
        {
            return encoded;
        }

        public byte[] EncodeToPNG()
        {
            return encoded;
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool loop;

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    /// <summary>The Unity 4 legacy particle emitter.</summary>
    public class ParticleEmitter : Component
    {
        public bool emit;
        public bool enabled = true;
    }
}
