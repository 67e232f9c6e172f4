/*
 * Holds a region token and a label that OptionsMenu reads when listing, preselecting and saving
 * network regions.
 */
using TMPro;
using UnityEngine;

public class NetworkRegionButton : MonoBehaviour
{
    public string regionToken;
	public TextMeshProUGUI labelText;
}
