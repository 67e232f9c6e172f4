// Stand-in for UnityEngine.Collision and ContactPoint: what OnCollisionEnter/Exit receive (one contact point on Enter,
// none on Exit). Not here: impulse, contact normals, GetContacts, separation.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }
}
