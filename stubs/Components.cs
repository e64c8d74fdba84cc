// Stand-in for Unity's API, not the engine: components and assets with plain state. Nothing is
// drawn, heard or simulated; the host delivers physics contacts itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;

        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Host.scene.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        private Material sharedMaterial;
        [NonSerialized] private bool ownMaterial;

        /// <summary>
        /// Reading it gives this renderer its own copy of the material, as the engine does.
        /// </summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        [NonSerialized] private bool playing;

        public bool isPlaying => playing;

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>
    /// Emits nothing; it counts as alive until it is stopped.
    /// </summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] private bool stopped;

        public bool IsAlive(bool withChildren) => !stopped;

        public void Stop(bool withChildren)
        {
            stopped = true;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class SphereCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
    }

    /// <summary>
    /// Moves its transform by the whole motion; collisions come from the host.
    /// </summary>
    public class CharacterController : Collider
    {
        public void Move(Vector3 motion)
        {
            transform.position += motion;
        }
    }

    public class ControllerColliderHit
    {
        public ControllerColliderHit(Collider collider, Vector3 point)
        {
            this.collider = collider;
            this.point = point;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public Transform transform => collider.transform;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        /// <summary>
        /// Joins the vertices and triangles of the parts, each transformed by its matrix.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes)
        {
            var newVertices = new List<Vector3>();
            var newTriangles = new List<int>();
            foreach (CombineInstance part in combine.Where(p => p.mesh != null))
            {
                int offset = newVertices.Count;
                newVertices.AddRange(part.mesh.vertices.Select(v => part.transform.MultiplyPoint3x4(v)));
                newTriangles.AddRange(part.mesh.triangles.Select(i => i + offset));
            }
            vertices = newVertices.ToArray();
            triangles = newTriangles.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
