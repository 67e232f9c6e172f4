/*
 * Runs the end-of-game podium. Start moves cats to spawn anchors by finishing position and builds
 * one PlayerVictoryData per player: offline from GameManager's local players, online from the
 * Photon player list. For the top three places it shows that place's flag; the winner also gets
 * the victory text. The master client spawns one medal per score point above that podium. After
 * returnToMenuTimer seconds it loads the main menu offline, or disconnects online and lets
 * OnDisconnected load the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

using Photon.Pun;
using Photon.Realtime;
using Photon.Pun.UtilityScripts;

/// <summary>
/// One player's result, gathered so the podium setup runs the same way for offline and online
/// players.
/// </summary>
public class PlayerVictoryData
{
    public int playerNumber;
    public Color playerColor;
    public string victoryNameText;
    /// <summary>
    /// 0 is first place; it indexes spawnAnchors, and only 0 to 2 get a medal and flag.
    /// </summary>
    public int victoryPosition;
    public int playerScore;
}

public class VictoryScreenManager : MonoBehaviourPunCallbacks
{
    public GameObject goldFishMedal;
    public GameObject silverFishMedal;
    public GameObject bronzeFishMedal;

    public SpriteRenderer firstPlaceFlag;
    public SpriteRenderer secondPlaceFlag;
    public SpriteRenderer thirdPlaceFlag;

    public TextMeshPro awardText;

    public float returnToMenuTimer = 12;

    void Start()
    {
        CatSpawner catSpawner = FindObjectOfType<CatSpawner>();

        // Offline every cat is local and is placed here; online each client moves only the cat
        // whose PhotonView it owns.
        foreach (Cat cat in LevelManager.Instance.cats)
        {
            if (PhotonNetwork.OfflineMode)
            {
                int victoryPosition = GameManager.Instance.GetPlayerVictoryPosition(cat.localPlayer);

                cat.transform.position = catSpawner.spawnAnchors[victoryPosition].anchorTransform.position;
            }
            else
            {
                if (cat.PhotonView.IsMine)
                {
                    int victoryPosition = GameManager.Instance.GetPlayerVictoryPosition(PhotonNetwork.LocalPlayer);

                    cat.transform.position = catSpawner.spawnAnchors[victoryPosition].anchorTransform.position;
                }
            }
        }

        // All flags start hidden, and SetupPodiumAndMedals shows only the places that have a
        // player.
        firstPlaceFlag.gameObject.SetActive(false);
        secondPlaceFlag.gameObject.SetActive(false);
        thirdPlaceFlag.gameObject.SetActive(false);

        List<PlayerVictoryData> victoryDataList = new List<PlayerVictoryData>();

        if (PhotonNetwork.OfflineMode)
        {
            foreach (LocalPlayer localPlayer in GameManager.Instance.localPlayers)
            {
                // Find the Cat that has the local player..
                Cat cat = LevelManager.Instance.cats.Find(c => c.localPlayer == localPlayer);

                PlayerVictoryData victoryData = new PlayerVictoryData();
                victoryData.playerNumber = localPlayer.playerNumber;
                victoryData.playerColor = localPlayer.playerColor;
                victoryData.victoryNameText = cat.displayName;
                victoryData.victoryPosition = GameManager.Instance.GetPlayerVictoryPosition(localPlayer);
                victoryData.playerScore = localPlayer.playerStats.score;

                victoryDataList.Add(victoryData);
            }
        }
        else
        {
            foreach (Photon.Realtime.Player photonPlayer in PhotonNetwork.PlayerList)
            {
                PlayerVictoryData victoryData = new PlayerVictoryData();
                victoryData.playerNumber = photonPlayer.GetPlayerNumber();
                // Online colours come from the config by player number; offline they come from the
                // LocalPlayer.
                victoryData.playerColor = GameManager.Instance.GameConfig.playerColors[photonPlayer.GetPlayerNumber()];
                victoryData.victoryNameText = photonPlayer.NickName;
                victoryData.victoryPosition = GameManager.Instance.GetPlayerVictoryPosition(photonPlayer);
                victoryData.playerScore = GameManager.Instance.GetPlayerScore(photonPlayer);

                victoryDataList.Add(victoryData);
            }
        }

        foreach (PlayerVictoryData victoryData in victoryDataList)
        {
            SetupPodiumAndMedals(victoryData);
        }
    }

    void SetupPodiumAndMedals(PlayerVictoryData victoryData)
    {
        CatSpawner catSpawner = FindObjectOfType<CatSpawner>();

        // Spawn medal(s)....
        GameObject podiumMedal = null;

        // Example: position 1 picks the silver medal and shows the second-place flag with that
        // player number's sprite; positions above 2 set no medal, so nothing spawns.
        switch (victoryData.victoryPosition)
        {
            case 0:
                podiumMedal = goldFishMedal;
                firstPlaceFlag.sprite = GameManager.Instance.GameConfig.playerVictoryFlags[victoryData.playerNumber];
                firstPlaceFlag.gameObject.SetActive(true);

                VictoryScreenUI.Instance.ShowVictoryText(victoryData.victoryNameText, victoryData.playerColor);
                break;

            case 1:
                podiumMedal = silverFishMedal;
                secondPlaceFlag.sprite = GameManager.Instance.GameConfig.playerVictoryFlags[victoryData.playerNumber];
                secondPlaceFlag.gameObject.SetActive(true);
                break;

            case 2:
                podiumMedal = bronzeFishMedal;
                thirdPlaceFlag.sprite = GameManager.Instance.GameConfig.playerVictoryFlags[victoryData.playerNumber];
                thirdPlaceFlag.gameObject.SetActive(true);
                break;
        }

        // Medals are network-instantiated, so only the master client spawns them, which avoids
        // duplicates; in offline mode Photon treats the local client as master.
        if (PhotonNetwork.IsMasterClient && podiumMedal != null)
        {
            // Medals drop from 5 units above the player's podium anchor.
            Vector3 medalSpawnPosition = catSpawner.spawnAnchors[victoryData.victoryPosition].anchorTransform.position + Vector3.up * 5;

            // One medal per score point: a score of 3 spawns 3 medals, 0.1 seconds apart.
            StartCoroutine(SpawnMedalsRoutine(victoryData.playerScore, podiumMedal, medalSpawnPosition));
        }
    }


    void Update()
    {
        // A one-shot timer: after it reaches zero the check fails, so the menu load or disconnect
        // happens once.
        if (returnToMenuTimer > 0)
        {
            returnToMenuTimer -= Time.deltaTime;

            if (returnToMenuTimer <= 0)
            {
                if (PhotonNetwork.OfflineMode)
                {
                    GameManager.Instance.LoadScene("MainMenu");
                }
                else
                {
                    PhotonNetwork.Disconnect();
                }
            }
        }
    }

    IEnumerator SpawnMedalsRoutine(int count, GameObject medalPrefab, Vector3 spawnPosition)
    {
        for (int i = 0; i < count; i++)
        {
            // The prefab is looked up by the medal's name under the network doodads path, with a
            // random spin between 0 and 360 degrees about Z.
            PhotonNetwork.Instantiate("Network Prefabs/Doodads/" + medalPrefab.name, spawnPosition, Quaternion.Euler(0, 0, Random.Range(0f, 360)));

            yield return new WaitForSeconds(0.1f);
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        // Reached after the online timeout's Disconnect, or any other disconnect on this screen.
        SceneManager.LoadScene("MainMenu");
    }
}
