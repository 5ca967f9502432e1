// Stand-in for UnityEngine.Renderer, SpriteRenderer, LineRenderer, Material, Shader and Font, and
// UnityEngine.Rendering.ShadowCastingMode. They keep the state they are given and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        // Every shader name is taken as known: the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            // Every name gives a shader here, cached so the same name gives the same one, unlike
            // Unity, which gives null for a shader it cannot find.
            if (!known.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                known[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        public Material()
        {
            color = Color.white;
        }

        public Material(Shader shader)
            : this()
        {
            this.shader = shader;
        }

        public Material(Material source)
            : this()
        {
            if (source != null)
            {
                // Only the name, shader and colour are copied, while Unity's copy constructor
                // takes every property of the source material.
                name = source.name;
                shader = source.shader;
                color = source.color;
            }
        }

        Shader currentShader;

        public Shader shader
        {
            get
            {
                if (currentShader == null)
                {
                    currentShader = Shader.Find("Sprites/Default");
                }
                return currentShader;
            }
            set { currentShader = value; }
        }

        public Color color { get; set; }
    }

    public class Font : Object
    {
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        // The renderer whose own copies the materials are (Instantiate copies fields as they
        // are, so a copy checks that they are its own before changing them).
        Renderer materialsOwner;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                shared = value == null ? new Material[0] : new[] { value };
                materialsOwner = null;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = value == null ? new Material[0] : (Material[])value.Clone();
                materialsOwner = null;
            }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared one
        // (a default material when there is none).
        public Material material
        {
            get
            {
                MakeOwnMaterials();
                return shared[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                MakeOwnMaterials();
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        void MakeOwnMaterials()
        {
            if (ReferenceEquals(materialsOwner, this) && shared.Length > 0)
            {
                return;
            }
            Material[] own = new Material[Math.Max(1, shared.Length)];
            for (int i = 0; i < own.Length; i++)
            {
                Material source = i < shared.Length ? shared[i] : null;
                own[i] = new Material(source);
                if (source != null)
                {
                    own[i].name = source.name + " (Instance)";
                }
            }
            shared = own;
            materialsOwner = this;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        // The line whose array the positions are (Instantiate copies fields as they are).
        LineRenderer positionsOwner;

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return positions.Length; }
            set
            {
                var resized = new Vector3[Math.Max(0, value)];
                Array.Copy(positions, resized, Math.Min(positions.Length, resized.Length));
                positions = resized;
                positionsOwner = this;
            }
        }

        // The older name of positionCount.
        public int numPositions
        {
            get { return positionCount; }
            set { positionCount = value; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (!ReferenceEquals(positionsOwner, this))
            {
                positions = (Vector3[])positions.Clone();
                positionsOwner = this;
            }
            positions[index] = position;
        }
    }
}
