// Stand-in for Unity's physics, navigation, animation, audio and UI modules (UnityEngine, UnityEngine.UI).
// Physics is boxes from each transform's position and scale on flat, open ground; the agent walks straight at its
// destination; nothing is drawn, animated or played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Unlike Unity, where bounds fit the collider's real shape and rotation, this stub takes
        /// an axis-aligned box from the transform's position and lossy scale.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class Renderer : Component
    {
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public void AddForce(Vector3 force) { velocity += force * (Time.fixedDeltaTime / mass); }
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        static bool InWorld(Component c) { return c && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset; }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Host.Live.OfType<Collider>()
                .Where(c => InWorld(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius)
                .ToArray();
        }

        /// <summary>
        /// Unlike Unity's physics, this step adds no gravity and pushes nothing apart: bodies only
        /// move by their velocity, and each touching pair gets its enter message once until the
        /// boxes separate.
        /// </summary>
        internal static void Step(List<Component> live)
        {
            List<Collider> colliders = live.OfType<Collider>().Where(InWorld).ToList();
            foreach (Rigidbody body in live.OfType<Rigidbody>().Where(InWorld).ToList())
            {
                body.transform.position += body.velocity * Time.deltaTime;
                foreach (Collider own in colliders.Where(c => c.gameObject == body.gameObject))
                    foreach (Collider other in colliders.Where(c => c.gameObject != body.gameObject))
                    {
                        long pair = (long)own.GetInstanceID() << 32 | (uint)other.GetInstanceID();
                        if (!own.bounds.Intersects(other.bounds)) Host.Contacts.Remove(pair);
                        else if (Host.Contacts.Add(pair) && own && other && body.gameObject.activeInHierarchy)
                        {
                            if (own.isTrigger || other.isTrigger)
                            {
                                body.gameObject.SendMessage("OnTriggerEnter", other);
                                other.gameObject.SendMessage("OnTriggerEnter", own);
                            }
                            else
                            {
                                body.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other });
                                other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = own });
                            }
                        }
                    }
            }
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed, angularSpeed, acceleration, stoppingDistance;
        public bool updatePosition = true, updateRotation = true, autoTraverseOffMeshLink, autoRepath, autoBraking;
        public bool hasPath { get; private set; }
        Vector3 Destination;

        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }

        public Vector3 destination
        {
            get { return Destination; }
            set { Destination = value; hasPath = true; }
        }

        public Vector3 desiredVelocity
        {
            get { return hasPath && isOnNavMesh ? (Destination - transform.position).normalized * speed : Vector3.zero; }
        }

        public void ResetPath() { hasPath = false; }

        void Update()
        {
            if (hasPath && updatePosition)
                transform.position = Vector3.MoveTowards(transform.position, Destination, speed * Time.deltaTime);
        }
    }

    public class NavMeshObstacle : Behaviour { }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
        /// <summary>
        /// Always reports a length of 1, unlike Unity, which gives the current state's real length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = 1f }; }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic { public string text; }
    public class Image : Graphic { public Sprite sprite; }
    public class Selectable : Behaviour { public bool interactable = true; }
    public class Button : Selectable { }

    public class Slider : Selectable
    {
        public float value;
        public float maxValue = 1f;
    }

    public class GridLayoutGroup : Behaviour { public int constraintCount; }
}
