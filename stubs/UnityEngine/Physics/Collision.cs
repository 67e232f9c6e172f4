// Stand-in for UnityEngine.Collision and ContactPoint: what OnCollisionEnter/Exit receive (one contact on Enter,
// none on Exit). Not here: impulse, GetContacts, contact separation.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }

        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }
    }

    public class Collision
    {
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public Transform transform => gameObject != null ? gameObject.transform : null;
        public int contactCount => contacts.Length;

        internal Collision(Collider collider, Rigidbody rigidbody, GameObject gameObject, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.rigidbody = rigidbody;
            this.gameObject = gameObject;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }
    }
}
