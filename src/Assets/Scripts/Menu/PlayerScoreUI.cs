/*
 * Refills the score panel each time it is enabled. Every counter is hidden first, then each
 * player's counter, indexed by player number, is set up from GameManager data: local players'
 * stats in offline mode, or each Photon player's score and lucky fish online. In a tiebreaker
 * round only players in the lead stay visible.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine;

public class PlayerScoreUI : MonoBehaviour
{
    public List<PlayerScoreCounter> playerScoreCounters;
	public GameObject[] countdownTexts;

	private void OnEnable()
    {
		// Counters with no matching player stay hidden.
		for (int i = 0; i < playerScoreCounters.Count; i++)
        {
            playerScoreCounters[i].Hide();
        }

        if (PhotonNetwork.OfflineMode) // local game
        {
            foreach (var player in GameManager.Instance.localPlayers)
            {
                int playerNumber = player.playerNumber;
                // playerNumber indexes playerScoreCounters directly, so it must fall between 0 and
                // the counter count minus one.
                PlayerScoreCounter playerScoreCounter = playerScoreCounters[playerNumber];
                bool isPlayerInLead = GameManager.Instance.IsPlayerInLead(player);
                playerScoreCounter.SetupAndShow(player.playerStats.score, isPlayerInLead, player.playerStats.hasWonLuckyFish);

                // Setup runs first and is then covered again, so a tiebreaker shows only the
                // leaders.
                if (LevelManager.Instance.IsTiebreakerRound && !isPlayerInLead)
                {
                    playerScoreCounter.Hide();
                }
            }
        }
        else // online game
        {
            foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
            {
                // Online the number comes from Photon's player numbering extension, and the same
                // index range applies.
                int playerNumber = player.GetPlayerNumber();
                PlayerScoreCounter playerScoreCounter = playerScoreCounters[playerNumber];
                bool isPlayerInLead = GameManager.Instance.IsPlayerInLead(player);
                playerScoreCounter.SetupAndShow(GameManager.Instance.GetPlayerScore(player), isPlayerInLead, GameManager.Instance.HasPlayerWonLuckyFish(player));

				if (LevelManager.Instance.IsTiebreakerRound && !isPlayerInLead)
				{
					playerScoreCounter.Hide();
				}
			}
        }
    }
}
