/*
 * Ends the level when a locally owned cat carrying fish enters this trigger.
 */
using UnityEngine;
using Photon.Pun;

public class VictoryTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
	{
        Cat cat = other.GetComponentInParent<Cat>();
        if(cat != null && cat.HasFish && cat.PhotonView.IsMine)
        {
            // Offline the method runs directly; online the RPC, called by method name, makes every
            // client run TriggerLevelVictory, routed through the server.
            if(PhotonNetwork.OfflineMode)
            {
                cat.TriggerLevelVictory();
            }
            else
            {
                cat.PhotonView.RPC("TriggerLevelVictory", RpcTarget.AllViaServer);
            }
        }
    }
}
