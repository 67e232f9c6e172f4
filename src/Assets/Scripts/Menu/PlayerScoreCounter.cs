/*
 * Shows one player's score as a row of fish icons, a crown when that player leads with a score
 * above zero, and an optional lucky fish. Hide covers the row with the blocker, and SetupAndShow
 * fills it in and uncovers it.
 */
using Photon.Pun.UtilityScripts;
using UnityEngine;

public class PlayerScoreCounter : MonoBehaviour
{
    public GameObject crown;
    public GameObject blocker;
    public GameObject[] fish;
	public GameObject luckyFish;

    LocalPlayer _player;
    public LocalPlayer Player { get { return _player; } }


    public void Hide()
    {
        blocker.SetActive(true);
    }

    public void SetupAndShow(int playerScore, bool isPlayerInLead, bool hasPlayerWonLuckyFish)
    {
        crown.SetActive(playerScore > 0 && isPlayerInLead);
		luckyFish.SetActive(false);

		int numFishToShow = playerScore;

		if (hasPlayerWonLuckyFish)
		{
			// The lucky fish takes the place of two regular fish: a score of 5 with it shows 3
			// fish plus the lucky fish.
			numFishToShow -= 2;
			luckyFish.SetActive(true);
		}

		for (int i = 0; i < fish.Length; i++)
        {
            // Fish i shows when i + 1 <= numFishToShow, so the first numFishToShow icons light up
            // and a count of zero or less shows none.
            fish[i].SetActive(i + 1 <= numFishToShow);
        }

        blocker.SetActive(false);
    }
}
