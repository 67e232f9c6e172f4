/*
 * Runs the local join screen. Players join with a gamepad button, with Space on the keyboard, or
 * in custom-controller mode with a configured jump key, and they mark themselves ready. Photon
 * offline mode lets the same room-based code run locally: Start turns offline mode on, and the
 * offline OnConnectedToMaster joins a local room. Update handles the inactivity timeout, joins and
 * ready input, and a 3-second countdown that loads the instructions scene once all players are
 * ready. AddPlayerRoutine and RemovePlayer share pools of free cat indices and abandoned player
 * numbers, so seats and cats are reused. Device attach and detach events keep the device list
 * current and remove any player whose device leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;
using Photon.Pun;
using Photon.Realtime;

public class JoinScreenManager : MonoBehaviourPunCallbacks {
	public HangingController hangingControllerPrefab;
	/// <summary>
	/// Indexed by playerNumber, so each array needs an entry for every player number that can join.
	/// </summary>
	public PlayerReadyStateUI[] readyStateUIs; // 1 per player
	public Transform[] catSpawnPositions; // 1 per player
	public Transform[] controllerSpawnPositions; // 1 per player
	public Color[] controllerColors; // 1 per player
	public Color[] controllerButtonColors; // 1 per player
	public AudioSource joinSound;
	public AudioSource readySound;

	private GameConfig gameConfig;
	/// <summary>
	/// Seconds since the last input. Any key, a stick pushed past 0.5, or a join or ready button
	/// resets it to zero.
	/// </summary>
	private float returnToMenuTimer;
	/// <summary>
	/// Counts down from 3 only while every player is ready, and goes back to 3 as soon as one is
	/// not.
	/// </summary>
	private float gameStartTimer;
	private List<InputDevice> inputDevices;
	/// <summary>
	/// Player numbers freed by RemovePlayer; joins without a custom controller reuse them oldest
	/// first.
	/// </summary>
	private List<int> abandonedPlayerNumbers;
	/// <summary>
	/// Cat prefab indices not yet taken. They are removed on join and returned on leave, so no two
	/// players share a cat.
	/// </summary>
	private List<int> availableCatIndices;
	private List<CustomControllerButtons> customControllerButtonConfigs;
	/// <summary>
	/// Hold-to-ready progress for each custom-controller slot. Each starts at -0.5 and must climb
	/// to 0 before holding counts, which gives a 0.5 s delay after that slot's player exists.
	/// </summary>
	private float[] holdStartTimers;
	private bool hasKeyboardUserJoined;
	private static float holdFillDuration = 0.75f;

	public override void OnEnable() {
		base.OnEnable();

		// Subscribed here and removed in OnDisable, so device events only reach this manager while
		// it is enabled.
		InputManager.OnDeviceAttached += OnInputDeviceAttached;
		InputManager.OnDeviceDetached += OnInputDeviceDetached;
    }

    public override void OnDisable() {
		base.OnDisable();

		InputManager.OnDeviceAttached -= OnInputDeviceAttached;
		InputManager.OnDeviceDetached -= OnInputDeviceDetached;
	}

	// Use this for initialization
	void Start () {
		Time.timeScale = 1f;
		gameConfig = GameManager.Instance.GameConfig;

		// check if skipped online join waiting screen
		if (PhotonNetwork.OfflineMode) {
			// in online mode, game reset happens in WaitingRoomManager, not here
			GameManager.Instance.ResetGameProperties();
		} else {
			PhotonNetwork.OfflineMode = true;
		}

		// A copy of the devices present now; the attach and detach handlers keep it up to date
		// afterwards.
		inputDevices = new List<InputDevice>(InputManager.Devices);
		abandonedPlayerNumbers = new List<int>();
		availableCatIndices = new List<int>();
		for (int i = 0; i < gameConfig.catPrefabs.Count; i++) {
			availableCatIndices.Add(i);
		}
		customControllerButtonConfigs = new List<CustomControllerButtons>(gameConfig.customControllerButtons);
		// Four slots, one for each custom-controller player number.
		holdStartTimers = new float[4];
		for (int i = 0; i < holdStartTimers.Length; i++) {
			holdStartTimers[i] = -0.5f;
        }
		gameStartTimer = 3f;
	}

	// Update is called once per frame
	void Update () {
		returnToMenuTimer += Time.deltaTime;
		if (Input.anyKey) {
			returnToMenuTimer = 0f;
		}
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Debug.Log("esc pressed to go back to the main menu");
			PhotonNetwork.Disconnect();
			SceneManager.LoadScene("MainMenu");
		}
		// The keyboard can add only one player, and not in custom-controller mode; that player
		// gets the current player count as its number.
		if (!hasKeyboardUserJoined && Input.GetKeyDown(KeyCode.Space) && !gameConfig.customControllerMode) {
			StartCoroutine(AddPlayerRoutine(GameManager.Instance.localPlayers.Count, null, true, null));
			hasKeyboardUserJoined = true;
        }
		if (Input.GetKeyDown(KeyCode.Return)) {
			// start all keyboard or custom controller players as ready
			List<LocalPlayer> playersWithoutDevices = GameManager.Instance.localPlayers.FindAll(p => p.inputDevice == null && p.customController == null);
			// Readies every player with neither an input device nor a custom controller, which
			// means the keyboard player.
			foreach (LocalPlayer player in playersWithoutDevices) {
				SetPlayerReadyToStart(player);
			}
		}

		// handle device joining
		for (int i = 0; i < inputDevices.Count; i++) {
			// Stick movement counts as activity for the timeout but does not join a player.
			if (inputDevices[i].LeftStick.Value.magnitude >= 0.5f || inputDevices[i].RightStick.Value.magnitude >= 0.5f) {
				returnToMenuTimer = 0f;
			}

			InputDevice inputDevice = inputDevices[i];
			if (inputDevice.Action1.WasPressed ||
				inputDevice.Action2.WasPressed ||
				inputDevice.Action3.WasPressed ||
				inputDevice.LeftBumper.WasPressed ||
				inputDevice.RightBumper.WasPressed ||
				inputDevice.LeftTrigger.WasPressed ||
				inputDevice.RightTrigger.WasPressed) {
				returnToMenuTimer = 0f;
				// A device that already owns a player is ignored. A new one asks for the number
				// equal to the player count, which AddPlayerRoutine may swap for an abandoned
				// number.
				if (GameManager.Instance.localPlayers.Find(p => p.inputDevice == inputDevice) == null) {
					StartCoroutine(AddPlayerRoutine(GameManager.Instance.localPlayers.Count, inputDevice, false, null));
				}
			}
			if (inputDevice.GetControl(InputControlType.Start).WasPressed || inputDevice.Action4.WasPressed) {
				returnToMenuTimer = 0f;
				LocalPlayer player = GameManager.Instance.localPlayers.Find(p => p.inputDevice == inputDevice);
				if (player != null) {
					SetPlayerReadyToStart(player);
				}
			}
			// Back on any device leaves for the main menu straight away.
			if (inputDevice.GetControl(InputControlType.Back).WasPressed) {
				GameManager.Instance.LoadScene("MainMenu");
			}
		}

		// handle custom controller joining
		if (gameConfig.customControllerMode) {
			// The slot index is used directly as the player number, so config i always maps to
			// player i.
			for (int i = customControllerButtonConfigs.Count - 1; i >= 0; i--) {
				if (GameManager.Instance.DoesLocalPlayerExist(i)) {
					if (holdStartTimers[i] < 0f) {
						// Moves the startup delay toward 0 without passing it.
						holdStartTimers[i] = Mathf.Min(0f, holdStartTimers[i] + Time.unscaledDeltaTime);
					}
					// Holding adds real time; at 0.75 s the player is readied, and later frames
					// are ignored by SetPlayerReadyToStart. At 60 fps that takes about 45 frames.
					if (holdStartTimers[i] >= 0f && Input.GetKey(customControllerButtonConfigs[i].jumpKey)) {
						holdStartTimers[i] += Time.unscaledDeltaTime;
						if (holdStartTimers[i] >= holdFillDuration) {
							SetPlayerReadyToStart(GameManager.Instance.GetLocalPlayerByPlayerNumber(i));
						}
					} else if (holdStartTimers[i] > 0f) {
						// Letting go drains progress at the same rate, never below 0.
						holdStartTimers[i] = Mathf.Max(0f, holdStartTimers[i] - Time.unscaledDeltaTime);
					}
					// Fill fraction: for example, 0.375 / 0.75 = 0.5. The negative startup values
					// clamp to 0.
					readyStateUIs[i].UpdateCounterFill(Mathf.Clamp01(holdStartTimers[i] / holdFillDuration));
                } else if (Input.GetKeyDown(customControllerButtonConfigs[i].jumpKey)) {
					CustomController customController = new CustomController(customControllerButtonConfigs[i]);
					StartCoroutine(AddPlayerRoutine(i, null, false, customController));
				}
			}
		}

		// if no input for 60 seconds, go back to main menu scene
		if (returnToMenuTimer >= 60f) {
			Debug.Log("return to menu timer expired");
			GameManager.Instance.LoadScene("MainMenu");
		}

		// start game if enough players are ready
		if (gameStartTimer > 0f) {
			// Tab starts the game without waiting for all players to be ready.
			if (Input.GetKeyDown(KeyCode.Tab)) {
				Debug.Log("Starting game!");
				GameManager.Instance.LoadScene("InstructionsScreen");
            } else if (GameManager.Instance.AreAllPlayersReadyToStart()) {
				// Example: if every player is ready for three seconds of frames in a row, the
				// scene loads; one unready player resets the count.
				gameStartTimer -= Time.deltaTime;
				if (gameStartTimer <= 0) {
					Debug.Log("Starting game!");
					GameManager.Instance.LoadScene("InstructionsScreen");
				}
			} else {
				gameStartTimer = 3f;
			}
		}
	}

	#region device handling

	private void OnInputDeviceAttached(InputDevice inputDevice) {
		// Guards against adding the same device twice when attach is reported again.
		if (!inputDevices.Contains(inputDevice)) {
			inputDevices.Add(inputDevice);
		}
	}

	private void OnInputDeviceDetached(InputDevice inputDevice) {
		// A player tied to the detached device is removed before the device is dropped from the
		// list.
		LocalPlayer player = GameManager.Instance.localPlayers.Find(p => p.inputDevice == inputDevice);
		if (player != null) {
			// player disconnected
			RemovePlayer(player);
		}
		if (inputDevices.Contains(inputDevice)) {
			inputDevices.Remove(inputDevice);
		}
	}

	#endregion

	#region player switch in/out logic

	private IEnumerator AddPlayerRoutine(int playerNumber, InputDevice inputDevice, bool useKeyboard, CustomController customController) {
		// Custom controllers keep their slot number, while other joins reuse freed numbers first.
		// For example, if players 0, 1 and 2 join and 1 leaves, the next gamepad passes 2 but gets
		// 1.
		if (customController == null && abandonedPlayerNumbers.Count > 0) {
			playerNumber = abandonedPlayerNumbers[0];
			abandonedPlayerNumbers.RemoveAt(0);
		}
		LocalPlayer localPlayer = GameManager.Instance.AddLocalPlayer(playerNumber, "Player " + playerNumber, inputDevice, useKeyboard, customController, 0);
		// Nothing is spawned when AddLocalPlayer returns null.
		if (localPlayer != null) {
			int catIndex = availableCatIndices[Random.Range(0, availableCatIndices.Count)];
			localPlayer.startingCatIndex = catIndex;
			availableCatIndices.Remove(catIndex);

			Cat cat = Instantiate(GameManager.Instance.GameConfig.catPrefabs[catIndex], catSpawnPositions[localPlayer.playerNumber].position, Quaternion.identity);
			cat.name = "Player " + localPlayer.playerNumber + "_Starting Cat";
			cat.localPlayer = localPlayer;
			cat.SetColor(localPlayer.playerColor);
			cat.GetComponent<PlayerInput>().useKeyboard = localPlayer.useKeyboard;
			if (inputDevice != null) {
				cat.GetComponent<PlayerInput>().AssignInputDevice(localPlayer.inputDevice);
			} else if (customController != null) {
				cat.GetComponent<PlayerInput>().customController = customController;
			}

			joinSound.Play();
			// After each wait the routine checks the player is still listed, since a device detach
			// may have removed them; if not, it stops before showing UI or spawning a controller.
			yield return new WaitForSeconds(0.2f);
			if (!GameManager.Instance.localPlayers.Contains(localPlayer)) {
				yield break;
			}
			readyStateUIs[localPlayer.playerNumber].ShowEnterGameState();

			yield return new WaitForSeconds(0.5f);
			if (!GameManager.Instance.localPlayers.Contains(localPlayer)) {
				yield break;
			}
			Vector3 spawnPoint = controllerSpawnPositions[localPlayer.playerNumber].position;
			// Adds up to ±0.5 units of height and ±10° of tilt so the hanging controllers don't
			// line up exactly.
			spawnPoint.y += Random.Range(-0.5f, 0.5f);
			HangingController hangingController = Instantiate(hangingControllerPrefab, spawnPoint, Quaternion.Euler(0, 0, Random.Range(-10f, 10f)));
			hangingController.SetColors(controllerColors[localPlayer.playerNumber], controllerButtonColors[localPlayer.playerNumber]);
			// RemovePlayer uses this number to find and destroy the player's hanging controller.
			hangingController.assignedToPlayerNumber = playerNumber;
		}
	}

	private void RemovePlayer(LocalPlayer localPlayer) {
		// Finds the player's cat by its localPlayer reference among all cats in the scene.
		Cat[] cats = FindObjectsOfType<Cat>();
		List<Cat> catList = new List<Cat>(cats);
		Cat cat = catList.Find(c => c.localPlayer == localPlayer);
		Destroy(cat.gameObject);

		HangingController[] hangingControllers = FindObjectsOfType<HangingController>();
		List<HangingController> hangingControllerList = new List<HangingController>(hangingControllers);
		HangingController hangingController = hangingControllerList.Find(h => h.assignedToPlayerNumber == localPlayer.playerNumber);
		if (hangingController != null) {
			Destroy(hangingController.gameObject);
		}

		readyStateUIs[localPlayer.playerNumber].ShowInitialState();

		// Returns the cat index and the player number to their pools for the next join.
		availableCatIndices.Add(localPlayer.startingCatIndex);
		abandonedPlayerNumbers.Add(localPlayer.playerNumber);
		GameManager.Instance.localPlayers.Remove(localPlayer);
	}

	private void SetPlayerReadyToStart(LocalPlayer player) {
		// Null and repeat calls are ignored, so the ready sound and UI fire once per player.
		if (player == null) {
			return;
		}
		if (player.isReadyToStart) {
			return;
		}

		Debug.Log("Setting player number " + player.playerNumber + " ready to start!");
		player.isReadyToStart = true;
		readySound.Play();
		readyStateUIs[player.playerNumber].ShowReadyState();
    }

	#endregion

	#region Photon callbacks

	public override void OnConnectedToMaster() {
		Debug.Log("Connected to master (offline mode)");
		// The offline connection joins a room with a fixed name, so room-based code also works in
		// local play.
		PhotonNetwork.JoinOrCreateRoom("Local Game Room", new RoomOptions(), TypedLobby.Default);
	}

	public override void OnCreatedRoom() {
		Debug.Log("Created offline room: " + PhotonNetwork.CurrentRoom.Name);
	}

	public override void OnJoinedRoom() {
		Debug.Log("Joined offline room: " + PhotonNetwork.CurrentRoom.Name);
		// Game properties are reset here after the offline room is joined.
		GameManager.Instance.ResetGameProperties();
	}

	#endregion
}
