/*
 * Waits a few seconds on the instructions screen, then has the master client pick a random level
 * through GameManager and load it; other clients do nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class InstructionsScreenManager : MonoBehaviour
{
    public float countdown = 3;

    private void Update()
    {
        if(PhotonNetwork.IsMasterClient)
		{
            // Counts with unscaled time so a changed Time.timeScale doesn't alter the wait. Once
            // countdown reaches zero or below the outer check fails, so the level is chosen and
            // loaded only once; with the default 3 that happens after about three seconds.
            if(countdown > 0)
            {
                countdown -= Time.unscaledDeltaTime;
                if(countdown <= 0)
                {
                    // Play a random level
                    string levelName = GameManager.Instance.GetRandomLevel();
                    Debug.Log("Instructions screen, master client loading level: "+levelName);
                    GameManager.Instance.LoadScene(levelName);
                }
            }
        }
    }
}
