// Stand-in for UnityEngine.Camera, Ray, RaycastHit, Physics, Collider2D, CircleCollider2D,
// PhysicsMaterial2D and Collision2D. Nothing is simulated or drawn: a camera maps screen and world
// points one to one, and a ray hits nothing, as there are no 3D colliders here.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 rayDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            rayDirection = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get { return rayDirection; }
            set { rayDirection = value.normalized; }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Transform transform { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // The enabled cameras of active objects.
        public static Camera[] allCameras
        {
            get
            {
                return Object.FindObjectsOfType<Camera>();
            }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera cam in allCameras)
                {
                    if (cam.CompareTag("MainCamera"))
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(position, Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D()
        {
            friction = 0.4f;
        }

        public PhysicsMaterial2D(string name)
            : this()
        {
            this.name = name;
        }

        public float friction { get; set; }
        public float bounciness { get; set; }
    }

    public class Collider2D : Behaviour
    {
        PhysicsMaterial2D material;

        // A collider without a material of its own uses a default one, as Unity's does.
        public PhysicsMaterial2D sharedMaterial
        {
            get
            {
                if (material == null)
                {
                    material = new PhysicsMaterial2D("Default");
                }
                return material;
            }
            set { material = value; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }

        public GameObject gameObject
        {
            get { return collider != null ? collider.gameObject : null; }
        }
    }
}
