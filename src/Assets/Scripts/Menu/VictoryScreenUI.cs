/*
 * Shows a victory name and its wins text in the winner's colour; Instance holds the first enabled
 * instance until that one is disabled.
 */
using TMPro;
using UnityEngine;

public class VictoryScreenUI : MonoBehaviour
{
    public GameObject victoryTextContainer;
    public TextMeshProUGUI victoryNameText;
    public TextMeshProUGUI victoryWinsText;

	private static VictoryScreenUI instance;
	public static VictoryScreenUI Instance
	{
		get
		{
			return instance;
		}
	}

	private void OnEnable()
	{
		// A later instance does not take over while one is already set.
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDisable()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void ShowVictoryText(string victoryName, Color color)
	{
		victoryNameText.text = victoryName;
		victoryNameText.color = color;
		victoryWinsText.color = color;
		victoryTextContainer.SetActive(true);
	}
}
