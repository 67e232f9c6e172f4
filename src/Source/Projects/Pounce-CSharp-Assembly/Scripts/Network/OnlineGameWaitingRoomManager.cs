/*
 * Runs the online waiting room. It shows how many players are missing, each slot's name and ready
 * mark, and reads local keys or controller buttons to ready up or leave. Once Photon assigns the
 * local player a number, it registers that player with GameManager and network-spawns its cat at
 * the matching slot. The game starts either after the room has held 4 players for 5 seconds, or
 * when the master client sees at least 2 players and all of them ready. Only the master client
 * closes the room and loads the next scene; a disconnect returns to the join screen.
 */
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;

using InControl;
using TMPro;

using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;

public class OnlineGameWaitingRoomManager : MonoBehaviourPunCallbacks
{
    public TextMeshPro playerCountText;
    public List<OnlinePlayerReadyStateUI> playerReadyStates;
    public List<Transform> catSpawnPositions;

    public AudioSource joinSound;
    public AudioSource readySound;

    /// <summary>
    /// Stays null until OnPlayerNumberingChanged gets a player number; no input is read before
    /// then.
    /// </summary>
    LocalPlayer localPlayer;

    /// <summary>
    /// Set once by StartGame; afterwards the countdown and the waiting text stop updating.
    /// </summary>
    bool isStartingGame;

    /// <summary>
    /// Seconds left before a full room starts; reset to 5 on every frame the room is not full.
    /// </summary>
    float startCountdown;

    public override void OnEnable()
    {
        // The base calls keep the Photon callback registration of MonoBehaviourPunCallbacks.
        base.OnEnable();
        // The static event is subscribed while enabled and dropped in OnDisable, so a disabled or
        // destroyed manager gets no numbering callbacks.
        PlayerNumbering.OnPlayerNumberingChanged += OnPlayerNumberingChanged;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        PlayerNumbering.OnPlayerNumberingChanged -= OnPlayerNumberingChanged;
    }

    void Start()
    {
        // Set before any load, so that scene loads the master client makes through Photon are
        // followed by the other clients.
        PhotonNetwork.AutomaticallySyncScene = true;

        UpdateUI();
    }

    void Update()
    {
        if (PhotonNetwork.InRoom && isStartingGame == false)
        {
            Room room = PhotonNetwork.CurrentRoom;

            // With MaxPlayers 4 and 3 players the text reads "waiting for 1 more cat"; with 2
            // players it reads "waiting for 2 more cats".
            int playersNeeded = room.MaxPlayers - room.PlayerCount;

            playerCountText.text = string.Format("waiting for {0} more cat" + (playersNeeded == 1 ? "" : "s"), playersNeeded);

            // The check uses a fixed 4 rather than room.MaxPlayers.
            if (room.PlayerCount == 4)
            {
                startCountdown -= Time.deltaTime;

                if (startCountdown <= 0)
                {
                    // StartGame sets isStartingGame, so this branch cannot fire again.
                    StartGame();
                }
            }
            else
            {
                startCountdown = 5;
            }
        }

        if (localPlayer != null)
        {
            // The Return and Escape keys always count; controller buttons are checked only when
            // the matching key was not pressed.
            bool isPressingInteract = Input.GetKeyDown(KeyCode.Return);
            bool isPressingBack = Input.GetKeyDown(KeyCode.Escape);

            if (localPlayer.inputDevice != null)
            {
                if (isPressingInteract == false)
                {
                    // Action1 or Action4 counts as interact and Action2 as back.
                    if (localPlayer.inputDevice.GetControl(InputControlType.Action1).WasPressed ||
                        localPlayer.inputDevice.Action4.WasPressed)
                    {
                        isPressingInteract = true;
                    }
                }

                if (isPressingBack == false && localPlayer.inputDevice.GetControl(InputControlType.Action2).WasPressed)
                {
                    isPressingBack = true;
                }
            }

            if (isPressingBack)
            {
                // The disconnect leads to OnDisconnected, which loads the join screen.
                PhotonNetwork.Disconnect();
            }
            else if (isPressingInteract)
            {
                // Ready is only ever set to true here, so further presses do nothing.
                if (GameManager.Instance.IsPlayerReady(PhotonNetwork.LocalPlayer) == false)
                {
                    GameManager.Instance.SetPlayerIsReady(PhotonNetwork.LocalPlayer, true);
                }
            }
        }
    }

    public void UpdateUI()
    {
        // Clears every slot's name first, so slots of players who left show the placeholder again.
        for (int i = 0; i < playerReadyStates.Count; i++)
        {
            playerReadyStates[i].playerNameText.text = "waiting\nfor player";
        }

        foreach (Photon.Realtime.Player photonPlayer in PhotonNetwork.PlayerList)
        {
            int playerNumber = photonPlayer.GetPlayerNumber();
            if (playerNumber >= 0)
            {
                // A Photon player number indexes the slot list directly, so every number must be
                // below playerReadyStates.Count.
                playerReadyStates[playerNumber].playerNameText.text = photonPlayer.NickName;

                // The old state is read before the update, so the ready sound plays only on a
                // change from not ready to ready.
                bool wasReady = playerReadyStates[playerNumber].ready.activeSelf;

                playerReadyStates[playerNumber].ready.SetActive(GameManager.Instance.IsPlayerReady(photonPlayer));

                if (wasReady == false && playerReadyStates[playerNumber].ready.activeSelf)
                {
                    readySound.Play();
                }
            }
        }
    }

    public void StartGame()
    {
        // Set before the master check, so non-master clients also stop their countdown.
        isStartingGame = true;

        // IMPORTANT - this method is called by both players when they are just starting... so we need to only do the following logic once..
        if (PhotonNetwork.IsMasterClient)
        {
            // Close the room so no new players can join...
            PhotonNetwork.CurrentRoom.IsOpen = false;

            GameManager.Instance.AssignRandomCatsToPlayers(true);

            GameManager.Instance.LoadScene("InstructionsScreen");
        }
    }

    void OnPlayerNumberingChanged()
    {
        Debug.Log("OnlineGameWaitingRoomManager: OnPlayerNumberingChanged() ... local player nickname = " + PhotonNetwork.LocalPlayer.NickName +
            ". Local player count = " + GameManager.Instance.localPlayers.Count +
            ". Photon player number = " + PhotonNetwork.LocalPlayer.GetPlayerNumber());

        // Runs the setup only the first time a valid number arrives; later numbering changes just
        // refresh the UI.
        if (localPlayer == null)
        {
            int playerNumber = PhotonNetwork.LocalPlayer.GetPlayerNumber();
            if (playerNumber >= 0)
            {
                // Random.Range with int arguments excludes the upper bound, so the index lies in 0
                // to catPrefabs.Count - 1.
                localPlayer = GameManager.Instance.AddLocalPlayer(playerNumber, PhotonNetwork.LocalPlayer.NickName, InputManager.ActiveDevice, true, null,
                    Random.Range(0, GameManager.Instance.GameConfig.catPrefabs.Count));

                // Builds the network prefab path from the chosen cat prefab's name and spawns the
                // cat at the position indexed by player number.
                PhotonView catPhotonView = PhotonNetwork.Instantiate("Network Prefabs/Cats/" + GameManager.Instance.GameConfig.catPrefabs[localPlayer.startingCatIndex].name,
                    catSpawnPositions[playerNumber].position, Quaternion.identity).
                    GetComponent<PhotonView>();

                Cat cat = catPhotonView.GetComponent<Cat>();
                cat.localPlayer = localPlayer;
                // The colour is sent as a Vector3 of its red, green and blue, so alpha is not
                // passed to the other clients.
                cat.PhotonView.RPC("Setup", RpcTarget.All, playerNumber, localPlayer.playerNickname, new Vector3(localPlayer.playerColor.r, localPlayer.playerColor.g, localPlayer.playerColor.b), 1);

                PlayerInput playerInput = cat.GetComponent<PlayerInput>();
                // The keyboard is always enabled; a controller is bound only if one was active,
                // and AssignInputDevice is what builds PlayerInput's control lists.
                playerInput.useKeyboard = true;

                if (localPlayer.inputDevice != null)
                {
                    playerInput.AssignInputDevice(localPlayer.inputDevice);
                }
            }
        }

        UpdateUI();
    }

    public override void OnPlayerPropertiesUpdate(Photon.Realtime.Player targetPlayer, Hashtable changedProps)
    {
        // Any player's property change can flip a ready mark, so the UI is refreshed for every
        // client.
        UpdateUI();

        if (PhotonNetwork.IsMasterClient)
        {
            // Check how many players are ready for the game, ensure there are at least two...
            int numPlayersReady = 0;
            foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
            {
                // A missing ready key counts as not ready.
                if (player.CustomProperties.TryGetValue(PhotonPropertyKeys.IS_PLAYER_READY, out object prop) && (bool)prop)
                {
                    numPlayersReady++;
                }
            }

            // With 3 players, 2 ready does not start and 3 ready does; a lone ready player never
            // starts this way.
            if (numPlayersReady >= 2 && numPlayersReady == PhotonNetwork.PlayerList.Length)
            {
                StartGame();
            }
        }
    }

    public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
    {
        UpdateUI();
        joinSound.Play();
    }

    public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
    {
        UpdateUI();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        // Also reached after the back input calls Disconnect.
        SceneManager.LoadScene("JoinOnlineGameScreen");
    }
}
