// Stand-in for the Unity engine's rendering side (cameras, renderers, materials, textures,
// particles). A renderer draws nothing here: each type keeps the state the scripts set and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float nearClipPlane = 0.3f;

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

        /// <summary>
        /// Values set by name are stored apart from the color field, so SetColor on the main color
        /// property leaves color unchanged, unlike Unity, where color reads and writes that
        /// property.
        /// </summary>
        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material materialValue;
        public Material sharedMaterial;

        /// <summary>As in Unity, the renderer's own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                // Unity also makes the new copy the renderer's sharedMaterial, but here
                // sharedMaterial keeps the original material after the copy is made.
                if (materialValue == null)
                {
                    materialValue = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
                }
                return materialValue;
            }
            set { materialValue = value; }
        }

        internal override void OnCloned()
        {
            materialValue = null;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        byte[] encoded = new byte[0];

        public Texture2D(int width, int height)
        {
        }

        /// <summary>Keeps the image file's bytes; a renderer would decode them.</summary>
        public bool LoadImage(byte[] data)
        {
            encoded = data ?? new byte[0];
            return encoded.Length > 0;
        }

        /// <summary>
        /// Returns the bytes last given to LoadImage unchanged, or an empty array before any load,
        /// while Unity encodes the texture's pixels as a new JPG.
        /// </summary>
        public byte[] EncodeToJPG()
        {
            return encoded;
        }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public void Clear() { }
    }

    /// <summary>The Unity 4 legacy particle emitter.</summary>
    public class ParticleEmitter : Component
    {
    }
}
