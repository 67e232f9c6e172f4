// Stand-in for Smooth Sync's SmoothSyncPUN2 (namespace Smooth): a component that can be enabled and disabled and
// reports its transform's position. It sends, interpolates and extrapolates nothing over the network.
using UnityEngine;

namespace Smooth
{
    public class SmoothSyncPUN2 : MonoBehaviour
    {
        public Vector3 getPosition()
        {
            return transform.position;
        }
    }
}
