/*
 * Runs one round of a level from spawn to the next scene. Start resets time settings and decides
 * whether this is a lucky fish round or a tiebreaker. It spawns cats at the level's spawn anchors
 * and starts a countdown coroutine that freezes the cats. Online, the countdown first waits until
 * every player reports seeing all cats, then runs on network time, then unfreezes them. EndRound
 * is reached directly or through a Photon event. It slows time and starts a four-second unscaled
 * timer, after which Update chooses and loads the next scene. Update also handles restart input
 * and an offline idle timeout.
 */
using Photon.Pun;
using Photon.Realtime;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using InControl;
using Photon.Pun.UtilityScripts;
using ExitGames.Client.Photon;

public class LevelManager : MonoBehaviourPunCallbacks
{
  // Inspector
  public List<Cat> cats;
  /// <summary>
  /// True from the start of CountdownRoutine until cat controls are re-enabled; TryRestartLevel
  /// ignores restart requests while it is set.
  /// </summary>
  public bool isCountingDown;
  public Fish fish;

  // Public
  public bool HasRoundEnded { get; private set; }
  /// <summary>
  /// Set in Start when the number of rounds already played equals the lucky fish round number.
  /// </summary>
  public bool IsLuckyFishRound { get; private set; }
  /// <summary>
  /// True once the configured round count is reached while several players share the lead; only
  /// leading players get a cat in such a round.
  /// </summary>
  public bool IsTiebreakerRound { get; private set; }

  // Private
  private List<InputDevice> inputDevices;
  private GameConfig gameConfig;
  /// <summary>
  /// Seconds of unscaled time left after EndRound before Update loads the next scene.
  /// </summary>
  private float roundEndTimer;
  private bool areDebugControlsToggled;
  /// <summary>
  /// Offline idle time in seconds; any key or cat movement resets it, and reaching 60 returns to
  /// the main menu.
  /// </summary>
  private float menuTimeoutTimer;
  /// <summary>
  /// Seconds Escape has been held in custom controller mode; at 3 the main menu loads.
  /// </summary>
  private float holdReturnToMenuTimer;

  /// <summary>
  /// Only the first LevelManager to be enabled claims this slot; later ones stay unregistered and
  /// never receive Photon events.
  /// </summary>
  private static LevelManager instance;
  public static LevelManager Instance
  {
    get
    {
      return instance;
    }
  }

  public override void OnEnable()
  {
    base.OnEnable();
    // Subscribing only when claiming the singleton, and unsubscribing in OnDisable only when this
    // is the instance, keeps exactly one handler attached so EndRound runs once per event.
    if (instance == null)
    {
      instance = this;
      PhotonNetwork.NetworkingClient.EventReceived += OnPhotonEventReceived;
    }
  }

  public override void OnDisable()
  {
    base.OnDisable();
    if (instance == this)
    {
      instance = null;
      PhotonNetwork.NetworkingClient.EventReceived -= OnPhotonEventReceived;
    }
  }

  private void Start()
  {
    Debug.Log("LevelManager start, server time = " + PhotonNetwork.Time);
    // Time.timeScale and fixedDeltaTime are global and survive scene loads, so the 0.2 slow motion
    // from EndRound must be undone here.
    Time.timeScale = 1.0f;
    Time.fixedDeltaTime = GameManager.defaultFixedDeltaTime;
    gameConfig = GameManager.Instance.GameConfig;
    // A snapshot of the devices present at start; Update polls only these for the Start button.
    inputDevices = new List<InputDevice>(InputManager.Devices);

    // Handle the case where we're running the Level scene from the editor, and the GameManager doesn't have localPlayers set
    if (Application.isEditor && GameManager.Instance.NumLocalPlayers == 0)
    {
      // Offline mode lets the PhotonNetwork.Instantiate and RPC calls below work without a server.
      PhotonNetwork.OfflineMode = true;
      PhotonNetwork.JoinOrCreateRoom("Local Game Room (Editor Level Scene)", new RoomOptions(), TypedLobby.Default);
      GameManager.Instance.ResetGameProperties();

      if (gameConfig.force4Players)
      {
        for (int i = 0; i < 4; i++)
        {
          GameManager.Instance.AddLocalPlayer(i, "", null, true, null, Random.Range(0, GameManager.Instance.GameConfig.catPrefabs.Count));
        }
      }
      else
      {
        // One player per connected device, numbered by the current player count, then one
        // device-less player if there are fewer than four. Example: two pads give players 0 and 1,
        // plus player 2.
        for (int i = 0; i < inputDevices.Count; i++)
        {
          GameManager.Instance.AddLocalPlayer(GameManager.Instance.localPlayers.Count, "", inputDevices[i], false, null, Random.Range(0, GameManager.Instance.GameConfig.catPrefabs.Count));
        }

        if (GameManager.Instance.NumLocalPlayers < 4)
        {
          GameManager.Instance.AddLocalPlayer(GameManager.Instance.localPlayers.Count, "", null, true, null, Random.Range(0, GameManager.Instance.GameConfig.catPrefabs.Count));
        }
      }
    }

    // Example: if the lucky fish round number is 3, this round is lucky when exactly three rounds
    // have been played before it.
    IsLuckyFishRound = GameManager.Instance.GetNumRoundsPlayed() == GameManager.Instance.GetLuckyFishRoundNumber();
    IsTiebreakerRound = GameManager.Instance.GetNumRoundsPlayed() >= GameManager.Instance.GameConfig.numRoundsToPlay
                          && GameManager.Instance.AreMultiplePlayersInLead();

    // Anchors from every spawner are gathered into one list, and each cat uses the anchor at its
    // player number.
    CatSpawner[] levelSpawners = GameObject.FindObjectsOfType<CatSpawner>();
    List<SpawnAnchor> levelAnchors = new List<SpawnAnchor>();
    for (int i = 0; i < levelSpawners.Length; i++)
    {
      levelAnchors.AddRange(levelSpawners[i].spawnAnchors);
    }

    if (PhotonNetwork.OfflineMode)
    {
      // Offline, each local player gets a cat unless this is a tiebreaker and that player is not
      // in the lead.
      for (int i = 0; i < GameManager.Instance.NumLocalPlayers; i++)
      {
        if (i < levelAnchors.Count)
        {
          if (!IsTiebreakerRound || (IsTiebreakerRound && GameManager.Instance.IsPlayerInLead(GameManager.Instance.localPlayers[i])))
          {
            SpawnAnchor anchor = levelAnchors[GameManager.Instance.localPlayers[i].playerNumber];
            if (anchor != null)
            {
              SpawnCat(GameManager.Instance.localPlayers[i], anchor.anchorTransform.position, (anchor.flipCat ? -1 : 1));
            }
          }
        }
      }
    }
    else
    {
      // Online, each client spawns only its own cat, using localPlayers[0] as the local player's
      // data and its Photon player number as the anchor index; other clients' cats arrive through
      // their own network instantiation.
      if (!IsTiebreakerRound || (IsTiebreakerRound && GameManager.Instance.IsPlayerInLead(PhotonNetwork.LocalPlayer)))
      {
        SpawnAnchor anchor = levelAnchors[PhotonNetwork.LocalPlayer.GetPlayerNumber()];
        if (anchor != null)
        {
          SpawnCat(GameManager.Instance.localPlayers[0], anchor.anchorTransform.position, (anchor.flipCat ? -1 : 1));
        }
      }
    }

    // Set up the UI
    if (InGameUI.Instance != null)
    {
      // The score UI appears only after at least one round has been played.
      if (GameManager.Instance.GetNumRoundsPlayed() > 0)
      {
        InGameUI.Instance.ShowScoreUI();
      }

      // The countdown, and with it the freezing of cats, runs only when an InGameUI exists.
      StartCoroutine(CountdownRoutine());
    }
  }

  private void Update()
  {
    // In custom controller mode, holding Escape for three seconds goes to the main menu; releasing
    // it reloads the current scene.
    if (GameManager.Instance.GameConfig.customControllerMode)
    {
      if (Input.GetKey(KeyCode.Escape))
      {
        holdReturnToMenuTimer += Time.unscaledDeltaTime;
        if (holdReturnToMenuTimer >= 3f)
        {
          holdReturnToMenuTimer = 0f;
          SceneManager.LoadScene("MainMenu");
        }
      }
      else
      {
        holdReturnToMenuTimer = 0f;
      }

      if (Input.GetKeyUp(KeyCode.Escape))
      {
        GameManager.Instance.ReloadCurrentScene();
      }
    }
    else
    {
    // Allow for level restarts
    if (Input.GetKeyDown(KeyCode.R))
    {
        // Both R and the Start button on any snapshotted device go through TryRestartLevel, so
        // they are ignored during the countdown.
        TryRestartLevel();
    }

    for (int i = 0; i < inputDevices.Count; i++)
    {
      if (inputDevices[i].GetControl(InputControlType.Start).WasPressed)
      {
        TryRestartLevel();
      }
    }
    }

    // The timer uses unscaled time so that the 0.2 time scale set in EndRound does not stretch the
    // four seconds.
    if (HasRoundEnded && roundEndTimer > 0)
    {
      roundEndTimer -= Time.unscaledDeltaTime;
      if (roundEndTimer <= 0)
      {
        // When victory conditions are met, a shared lead goes to the catch-of-the-day screen and a
        // single leader to the victory screen. Otherwise the level repeats, the lucky fish screen
        // loads, or a random level loads, in that priority.
        if (GameManager.Instance.AreVictoryConditionsMet())
        {
          if (GameManager.Instance.AreMultiplePlayersInLead())
          {
            GameManager.Instance.LoadScene("CatchOfTheDayScreen");
          }
          else
          {
            GameManager.Instance.LoadScene("VictoryScreen");
          }
        }
        else
        {
          if (GameManager.Instance.repeatCurrentLevel)
          {
            GameManager.Instance.ReloadCurrentScene();
          }
          else if (GameManager.Instance.GetNumRoundsPlayed() == GameManager.Instance.GetLuckyFishRoundNumber())
          {
            GameManager.Instance.LoadScene("LuckyFishScreen");
          }
          else
          {
            GoToRandomLevel();
          }
        }
      }
    }
    else if (!Application.isEditor)
    {
      // Check for timelimit before idle kick back to main menu
      if (PhotonNetwork.OfflineMode)
      {
        menuTimeoutTimer += Time.deltaTime;
        if (Input.anyKey || HasAnyCatReceivedInput())
        {
          menuTimeoutTimer = 0.0f;
        }
        if (menuTimeoutTimer >= 60.0f)
        {
          menuTimeoutTimer = 0.0f;
            GameManager.Instance.LoadScene("MainMenu");
        }
      }
    }
  }

  private void TryRestartLevel()
  {
    if (!isCountingDown)
    {
      // Offline, the scene reloads at once. Online, the local cat casts one vote through an RPC to
      // all clients, and hasVotedToRestartLevel blocks a second vote.
      if (PhotonNetwork.OfflineMode)
      {
        GameManager.Instance.ReloadCurrentScene();
      }
      else
      {
        Cat localCat = cats.Find(c => c.PhotonView.IsMine);
        if (localCat != null && !localCat.hasVotedToRestartLevel)
        {
          localCat.PhotonView.RPC("VoteToRestartLevel", RpcTarget.All);
        InGameUI.Instance.restartInstructionText.text = "You have voted to restart the level\nWaiting for others";
        }
      }
    }
  }

  /// <summary>
  /// The End Round debug button raises this event for all receivers, including the sender, so every
  /// client runs EndRound from here.
  /// </summary>
  private void OnPhotonEventReceived(EventData photonEventData)
  {
    // End the round
    if (photonEventData.Code == PhotonPropertyKeys.EndRoundEventCode)
    {
      Debug.Log("Photon Event: Calling EndRound()");
      EndRound();
    }
  }

  public void GoToRandomLevel()
  {
    GameManager.Instance.LoadScene(GameManager.Instance.GetRandomLevel());
  }

  /// <summary>
  /// Creates a networked cat for one player. In the first round it uses the player's starting cat
  /// index; later it uses the current index, which the master reassigns in EndRound. It then
  /// configures input and registers the cat in cats.
  /// </summary>
  public void SpawnCat(LocalPlayer localPlayer, Vector3 position, int flipDirection)
  {
    if (cats == null)
    {
      cats = new List<Cat>();
    }

    bool isFirstRound = GameManager.Instance.GetNumRoundsPlayed() == 0;

    int catPrefabIndex = 0;
    if (PhotonNetwork.OfflineMode)
    {
      catPrefabIndex = isFirstRound ? localPlayer.startingCatIndex : localPlayer.currentCatIndex;
    }
    else
    {
      catPrefabIndex = isFirstRound ? GameManager.Instance.GetPlayerStartingCatIndex(PhotonNetwork.LocalPlayer)
        : GameManager.Instance.GetPlayerCurrentCatIndex(PhotonNetwork.LocalPlayer);
    }

    // The prefab is loaded by name from the "Network Prefabs/Cats/" resource path, so the config
    // entry's name must match a prefab there.
    GameObject catNetworkObject = PhotonNetwork.Instantiate("Network Prefabs/Cats/" + gameConfig.catPrefabs[catPrefabIndex].name,
      position, Quaternion.identity, 0);
    Cat cat = catNetworkObject.GetComponent<Cat>();
    cat.localPlayer = localPlayer;

    if (PhotonNetwork.OfflineMode)
    {
      // Offline, Setup is called directly with the prefab name. Online, it goes out as a buffered
      // RPC with the nickname, so clients that join later also receive it.
      cat.Setup(localPlayer.playerNumber, gameConfig.catPrefabs[catPrefabIndex].name,
          new Vector3(localPlayer.playerColor.r, localPlayer.playerColor.g, localPlayer.playerColor.b),
          flipDirection);
    }
    else
    {
      cat.PhotonView.RPC("Setup", RpcTarget.AllBuffered, localPlayer.playerNumber, localPlayer.playerNickname,
        new Vector3(localPlayer.playerColor.r, localPlayer.playerColor.g, localPlayer.playerColor.b),
        flipDirection);
    }

    cat.GetComponent<PlayerInput>().useKeyboard = localPlayer.useKeyboard;
    // A hardware device takes precedence over a custom controller; with neither, only the keyboard
    // flag is applied.
    if (localPlayer.inputDevice != null)
    {
      cat.GetComponent<PlayerInput>().AssignInputDevice(localPlayer.inputDevice);
    }
    else if (localPlayer.customController != null)
    {
      cat.GetComponent<PlayerInput>().customController = localPlayer.customController;
    }

    cats.Add(cat);
  }

  /// <summary>
  /// A cat counts as having input when its move vector is longer than 0.5; the offline idle timeout
  /// uses this.
  /// </summary>
  public bool HasAnyCatReceivedInput()
  {
    for (int i = 0; i < cats.Count; i++)
    {
      if (cats[i].moveInput.magnitude > 0.5f)
      {
        return true;
      }
    }

    return false;
  }

  private IEnumerator CountdownRoutine()
  {
    isCountingDown = true;

    // Disable all cat controls
    for (int i = 0; i < cats.Count; i++)
    {
      // Buffered, so clients joining later also see the cat frozen. Online, each client also stops
      // its own cats from sticking for ten seconds.
      cats[i].PhotonView.RPC("FreezeBody", RpcTarget.AllBuffered);
      if (!PhotonNetwork.OfflineMode)
      {
        if (cats[i].PhotonView.IsMine)
        {
          cats[i].PreventSticking(10.0f);
        }
      }
    }

    InGameUI.Instance.countdownTextContainer.SetActive(true);

    GameObject[] countdownTexts = InGameUI.Instance.countdownTexts;
    GameObject[] scoreCountdownTexts = InGameUI.Instance.playerScoreUI.countdownTexts;
    foreach (GameObject countdownText in countdownTexts)
    {
      countdownText.SetActive(false);
    }
    foreach (GameObject scoreCountdownText in scoreCountdownTexts)
    {
      scoreCountdownText.SetActive(false);
    }

    if (!PhotonNetwork.OfflineMode)
    {
      bool canLocalPlayerCountdown = false;
      bool canAllPlayersCountdown = false;

      // The expected cat count is every player, or only the leaders in a tiebreaker.
      int numCatsInThisRound = PhotonNetwork.PlayerList.Length;
      if (IsTiebreakerRound)
      {
        numCatsInThisRound = GameManager.Instance.GetNumPlayersInLead();
      }

      // Each frame, once this client sees enough cats, it publishes its ready flag through
      // GameManager. The loop ends only when every player's flag is set, then the client clears
      // its own flag so the next round starts unset.
      while (!canAllPlayersCountdown)
      {
        if (!canLocalPlayerCountdown)
        {
          if (GameObject.FindObjectsOfType<Cat>().Length >= numCatsInThisRound)
                            {
                                // Mark the local player as having all the Cats
                                GameManager.Instance.SetCanPlayerCountdown(PhotonNetwork.LocalPlayer, true);
                                canLocalPlayerCountdown = true;
                            }
                        }

        canAllPlayersCountdown = true;
        foreach (Player player in PhotonNetwork.PlayerList)
        {
          if (!GameManager.Instance.CanPlayerCountdown(player))
          {
            canAllPlayersCountdown = false;
          }
        }

        yield return null;
      }

      Debug.Log("Okay we're all ready! starting countdown at server time: " + PhotonNetwork.Time);
      GameManager.Instance.SetCanPlayerCountdown(PhotonNetwork.LocalPlayer, false);
    }

    // Elapsed network time picks the visible digit, so clients show the same one. Example: 1.4 s
    // elapsed floors to 1, which shows text index 1; at 3.0 s or more no index of a three-element
    // array matches.
    double startTime = PhotonNetwork.Time;
    double countdownTimer = 0;
    double countdownDuration = 3.0;
    while (countdownTimer < countdownDuration)
    {
      countdownTimer = PhotonNetwork.Time - startTime;
      for (int i = 0; i < countdownTexts.Length; i++)
      {
        countdownTexts[i].SetActive(i == Mathf.Floor((float)countdownTimer));
      }
      for (int i = 0; i < scoreCountdownTexts.Length; i++)
      {
        scoreCountdownTexts[i].SetActive(i == Mathf.Floor((float)countdownTimer));
      }

      yield return null;
    }

    InGameUI.Instance.playerScoreUI.gameObject.SetActive(false);
    yield return new WaitForSecondsRealtime(0.5f);

    // Enable cat controls
    isCountingDown = false;
    for (int i = 0; i < cats.Count; i++)
    {
      // Unfreezing is buffered as well, and online each client's own cats get two more seconds of
      // no sticking.
      cats[i].PhotonView.RPC("UnfreezeBody", RpcTarget.AllBuffered);
      if (!PhotonNetwork.OfflineMode)
      {
        if (cats[i].PhotonView.IsMine)
        {
          cats[i].PreventSticking(2.0f);
        }
      }
    }

    // Hide the player indicators
    CatSpawner[] catSpawners = GameObject.FindObjectsOfType<CatSpawner>();
    foreach (CatSpawner catSpawner in catSpawners)
    {
      catSpawner.HidePlayerIndicators();
    }

    yield return new WaitForSecondsRealtime(1.0f);

    InGameUI.Instance.countdownTextContainer.SetActive(false);
  }

  /// <summary>
  /// HasRoundEnded makes repeat calls return early. Only the master advances the round count and
  /// reassigns cats. Scaling fixedDeltaTime by the same 0.2 as timeScale keeps the number of
  /// physics steps per real second constant during the slow motion.
  /// </summary>
  public void EndRound()
  {
    if (HasRoundEnded)
    {
      return;
    }

    HasRoundEnded = true;

    if (PhotonNetwork.IsMasterClient)
    {
      GameManager.Instance.IncrementNumRoundsPlayed();
      GameManager.Instance.AssignRandomCatsToPlayers();
    }

    roundEndTimer = 4.0f;
    Time.timeScale = 0.2f;
    Time.fixedDeltaTime = GameManager.defaultFixedDeltaTime * 0.2f;
    gameConfig.roundVictorySoundPlayer.PlaySound(transform.position);
  }

  /// <summary>
  /// Turns every cat in this scene into a RandomCatAI: player input is disabled and the current
  /// move input is cleared.
  /// </summary>
  public void SwitchToAIMode()
  {
    for (int i = 0; i < cats.Count; i++)
    {
      cats[i].GetComponent<PlayerInput>().enabled = false;
      cats[i].moveInput = Vector2.zero;
      cats[i].gameObject.AddComponent<RandomCatAI>();
      cats[i].muteLoseFishSound = true;
    }
  }

  /// <summary>
  /// Finds the leaving player's cat by player number, and if it is holding the fish, releases it at
  /// the current network time.
  /// </summary>
  public override void OnPlayerLeftRoom(Player otherPlayer)
  {
    int otherPlayerNumber = otherPlayer.GetPlayerNumber();
    Debug.Log("Player number " + otherPlayerNumber + " left the room");

    List<Cat> catsInLevel = new List<Cat>(GameObject.FindObjectsOfType<Cat>());
    Cat otherCat = catsInLevel.Find(c => c.localPlayer.playerNumber == otherPlayerNumber);
    if (otherCat != null && otherCat.Grabber.GrabbedObject != null && otherCat.Grabber.GrabbedObject.gameObject == fish.gameObject)
    {
      Debug.Log("Disconnecting cat = " + otherCat.gameObject.name + " was holding the fish. Setting it to released... release time = " + PhotonNetwork.Time);
      otherCat.Grabber.ReleaseGrabbedObject(PhotonNetwork.Time);
    }
  }

  /// <summary>
  /// Any disconnect returns to the main menu scene.
  /// </summary>
  public override void OnDisconnected(DisconnectCause cause)
  {
    SceneManager.LoadScene("MainMenu");
  }

  /// <summary>
  /// Debug panel, drawn only while areDebugControlsToggled is set. Score and round buttons act on
  /// local data offline, and only on the master client online.
  /// </summary>
  private void OnGUI()
  {
    if (areDebugControlsToggled)
    {
      GUI.Box(new Rect(0, 0, 500, 500), "");
      float row = 10;

      if (HasRoundEnded)
      {
        GUI.skin.label.fontSize = 24;
        GUI.color = Color.red;
        GUI.Label(new Rect(10, row, 300, 300), "Round end timer: " + roundEndTimer.ToString("#0.00"));
        row += 50;
      }

      GUI.skin.label.fontSize = 14;
      GUI.color = Color.white;
      GUI.Label(new Rect(10, row, 300, 300), "Debug Controls:");
      row += 20;

      GUI.Label(new Rect(10, row, 300, 300), "Num rounds played: " + GameManager.Instance.GetNumRoundsPlayed() + "/" + GameManager.Instance.GameConfig.numRoundsToPlay);
      if (PhotonNetwork.IsMasterClient && GUI.Button(new Rect(300, row, 150, 20), "+ NumRoundsPlayed"))
      {
        GameManager.Instance.IncrementNumRoundsPlayed();
      }
      row += 40;

      if (PhotonNetwork.OfflineMode)
      {
        foreach (LocalPlayer localPlayer in GameManager.Instance.localPlayers)
        {
          GUI.Label(new Rect(10, row, 300, 300), "Local Player " + localPlayer.playerNumber + " (Score: " + localPlayer.playerStats.score + ")");
          if (GUI.Button(new Rect(300, row, 150, 20), "+ Score"))
          {
            localPlayer.playerStats.score++;
          }
          row += 20;
        }
      }
      else
      {
        foreach (Player player in PhotonNetwork.PlayerList)
        {
          GUI.Label(new Rect(10, row, 300, 300),
            "Network Player " + player.GetPlayerNumber() + " [" + player.NickName + "] (Score: " + GameManager.Instance.GetPlayerScore(player) + ")");
          if (PhotonNetwork.IsMasterClient && GUI.Button(new Rect(300, row, 150, 20), "+ Score"))
          {
            GameManager.Instance.IncrementPlayerScore(player, 1);
          }
          row += 20;
        }
      }

      row += 20;
      if (PhotonNetwork.IsMasterClient && GUI.Button(new Rect(300, row, 100, 20), "End Round"))
      {
        if (PhotonNetwork.OfflineMode)
        {
          EndRound();
        }
        else
        {
          RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.All };
          PhotonNetwork.RaiseEvent(PhotonPropertyKeys.EndRoundEventCode, null, options, SendOptions.SendReliable);
        }
      }
    }
  }
}
