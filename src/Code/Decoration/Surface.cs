/*
 * Holds per-surface settings read by feet that touch it, flags surfaces that belong to a cat, and
 * on a foot connection can hand the parent PhotonView's ownership to that foot's cat owner.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class Surface : MonoBehaviour
{
    public bool isSticky = true;
    public bool disconnectFootWhenCaught;
    public SurfaceMaterialType surfaceMaterialType;
    public float jumpForceMultiplier = 1f;
    public GameObject footRemoveEffectPrefab;
    public bool transferOwnershipWhenConnected;
    [HideInInspector]
    public bool isCatSurface;

    private PhotonView parentPhotonView;


    private void Awake()
	{
        // isCatSurface is set when any parent carries a Cat component.
        if(GetComponentInParent<Cat>() != null)
        {
            isCatSurface = true;
        }

        parentPhotonView = GetComponentInParent<PhotonView>();
    }

    public void OnFootConnected(Foot foot)
    {
        // Ownership moves only online, and only when a parent PhotonView exists and
        // transferOwnershipWhenConnected is set.
        if(!PhotonNetwork.OfflineMode)
        {
            if(parentPhotonView != null && transferOwnershipWhenConnected)
            {
                parentPhotonView.TransferOwnership(foot.ParentCat.PhotonView.OwnerActorNr);
            }
        }
    }
}
