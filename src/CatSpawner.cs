using System.Collections.Generic;
using UnityEngine;

//Serializable class specifying the position/rotation/visibility of the player indicator at each round
[System.Serializable]
public class SpawnAnchor
{
    public int playerNumber;
    public Transform anchorTransform;
    public bool flipCat;
    public GameObject playerIndicator;
}

//Hides/spawns the player's cat at the correct location each round
public class CatSpawner : MonoBehaviour
{
    public List<SpawnAnchor> spawnAnchors;

    private void Awake() 
    {
        // Indicators start hidden; anchors with no indicator are skipped.
        HidePlayerIndicators();
        foreach (SpawnAnchor spawnAnchor in spawnAnchors)
        {
            // The anchor renderers only mark spawn spots in the editor, so they are hidden at
            // runtime. Every anchor needs its transform set for this lookup.
            Renderer renderer = spawnAnchor.anchorTransform.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
    }

    #region Indicators

    public void HidePlayerIndicators()
    {
        for (int index = 0; index < spawnAnchors.Count; index++)
        {
            if (spawnAnchors[index].playerIndicator != null)
            {
                spawnAnchors[index].playerIndicator.SetActive(false);
            }
        }
    }

    #endregion
}
