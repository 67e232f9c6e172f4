/*
 * Runs the online-join menu, which has two panels. The options panel takes a player name and an
 * optional room name, and the connecting panel shows progress, errors and a retry button. Connect
 * checks the name, saves it, switches panels and starts a Photon connection. The PUN callbacks
 * then join a random room (creating one if that fails) or join or create the named room, and
 * OnJoinedRoom loads the waiting-room scene. Update keeps focus inside the current panel's button
 * container and moves it by sibling order. The hasForcedDisconnect flag tells a user cancel apart
 * from a connection failure when OnDisconnected runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using Photon.Pun;
using Photon.Realtime;

public class JoinOnlineGameManager : MonoBehaviourPunCallbacks {
	[Header("Options Panel")]
	public GameObject optionsPanel;
	/// <summary>
	/// Update moves selection through these children by sibling order, and the first child gets
	/// focus when the panel opens.
	/// </summary>
	public Transform optionsButtonContainer;
	public TMP_InputField playerNameInputField;
	public TMP_InputField roomNameInputField;

	[Header("Connecting Panel")]
	public GameObject connectingPanel;
	public Transform connectingButtonContainer;
	public TextMeshProUGUI connectingInfoText;
	public TextMeshProUGUI connectingErrorText;
	public GameObject retryButton;

	private UIInputController uiInputController;
	/// <summary>
	/// A pending selection set by the panel switches; the next Update applies it and then clears
	/// it.
	/// </summary>
	private GameObject gameObjectToSelect;
	/// <summary>
	/// The last focused object, put back whenever the EventSystem ends up with nothing selected.
	/// </summary>
	private GameObject lastSelectedGameObject;
	/// <summary>
	/// The container whose children Update steps through; it changes with the visible panel.
	/// </summary>
	private Transform currentButtonContainer;
	private Button selectedButton;
	private DG.Tweening.Sequence playerNameInputWiggle;
	/// <summary>
	/// True only between a user cancel and the OnDisconnected it causes, so that disconnect returns
	/// to the options panel instead of showing an error.
	/// </summary>
	private bool hasForcedDisconnect;

	private void Awake() {
		uiInputController = GetComponent<UIInputController>();

		// tween to make player name invalid input prompt
		playerNameInputWiggle = DG.Tweening.DOTween.Sequence();
		// Keeps the sequence alive after it finishes so Connect can replay it with Restart;
		// DOTween would otherwise kill it on completion.
		playerNameInputWiggle.SetAutoKill(false);
		// The relative moves -50, +100, -100 and +50 sum to zero, so the field shakes for 0.4 s
		// and ends where it started.
		playerNameInputWiggle.Append(playerNameInputField.transform.DOLocalMove(new Vector3(-50f, 0f, 0f), 0.1f).SetRelative());
		playerNameInputWiggle.Append(playerNameInputField.transform.DOLocalMove(new Vector3(100f, 0f, 0f), 0.1f).SetRelative());
		playerNameInputWiggle.Append(playerNameInputField.transform.DOLocalMove(new Vector3(-100f, 0f, 0f), 0.1f).SetRelative());
		playerNameInputWiggle.Append(playerNameInputField.transform.DOLocalMove(new Vector3(50f, 0f, 0f), 0.1f).SetRelative());
		// Paused so the shake only plays when Connect asks for it.
		playerNameInputWiggle.Pause();
	}

	// Start is called before the first frame update
	void Start() {
		// Makes clients load the same scenes the master client loads once they are in a room.
		PhotonNetwork.AutomaticallySyncScene = true;
		PhotonNetwork.OfflineMode = false;
		// The editor fills in a random name from the list; builds restore the saved name, or leave
		// it empty if none was saved.
		if (Application.isEditor) {
			playerNameInputField.text = randomPlayerNames[Random.Range(0, randomPlayerNames.Length)];
		} else {
			playerNameInputField.text = PlayerPrefs.GetString("PlayerName", "");
		}
		ShowOptionsPanel();
	}

	// Update is called once per frame
	void Update() {
		// In builds the cursor is hidden and locked every frame, so the menu is driven only
		// through the input controller.
		if (!Application.isEditor) {
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}
		if (gameObjectToSelect != null) {
			EventSystem.current.SetSelectedGameObject(gameObjectToSelect);
			lastSelectedGameObject = gameObjectToSelect;
			selectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
			gameObjectToSelect = null;
		}
		if (EventSystem.current.currentSelectedGameObject == null) {
			EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
		} else {
			lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		}

		uiInputController.UpdateInput();
		// +1 moves to the previous sibling and -1 to the next one, with no wrap at the ends. For
		// example, pressing up at index 0 keeps the selection where it is. The index comes from
		// the selected object's own parent, so this matches currentButtonContainer only when the
		// selection is one of its children.
		if (uiInputController.directionWasPressed.y != 0f) {
			int currentIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();
			if (Mathf.RoundToInt(uiInputController.directionWasPressed.y) == 1 && currentIndex > 0) {
				EventSystem.current.SetSelectedGameObject(currentButtonContainer.GetChild(currentIndex - 1).gameObject);
			} else if (Mathf.RoundToInt(uiInputController.directionWasPressed.y) == -1 && currentIndex < currentButtonContainer.childCount - 1) {
				EventSystem.current.SetSelectedGameObject(currentButtonContainer.GetChild(currentIndex + 1).gameObject);
			}
			selectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
		}

		if (uiInputController.cancelWasPressed) {
			OnCancelButtonPressed();
		}
	}

	#region generic UI button logic

	private void ShowOptionsPanel() {
		optionsPanel.SetActive(true);
		connectingPanel.SetActive(false);

		currentButtonContainer = optionsButtonContainer;
		// Focus is applied on the next Update through gameObjectToSelect, not here.
		gameObjectToSelect = currentButtonContainer.GetChild(0).gameObject;
	}

	private void ShowConnectingPanel() {
		// Texts and the retry button are reset on every attempt so an earlier failure message does
		// not carry over.
		connectingInfoText.text = "connecting...";
		connectingErrorText.text = "";
		retryButton.SetActive(false);
		connectingPanel.SetActive(true);
		optionsPanel.SetActive(false);

		currentButtonContainer = connectingButtonContainer;
		gameObjectToSelect = currentButtonContainer.GetChild(0).gameObject;
	}

	/// <summary>
	/// On the options panel this saves the name and leaves for the main menu; on the connecting
	/// panel it aborts the connection and goes back to options.
	/// </summary>
	public void OnCancelButtonPressed() {
		if (optionsPanel.activeSelf) {
			PlayerPrefs.SetString("PlayerName", playerNameInputField.text);
			SceneManager.LoadScene("MainMenu");
		} else if (connectingPanel.activeSelf) {
			if (PhotonNetwork.IsConnected) {
				// The flag is set before Disconnect so OnDisconnected sees it and treats the
				// disconnect as intended.
				hasForcedDisconnect = true;
				PhotonNetwork.Disconnect();
			}
			ShowOptionsPanel();
		}
	}

	#endregion

	public void Connect() {
		string playerName = playerNameInputField.text;
		Debug.Log("Trying to connect with playername: " + playerName);
		// An empty name only replays the shake, and it does not restart it mid-play, so repeated
		// presses don't stack.
		if (string.IsNullOrEmpty(playerName)) {
			if (!playerNameInputWiggle.IsPlaying()) {
				playerNameInputWiggle.Restart(true);
			}
		} else {
			PhotonNetwork.LocalPlayer.NickName = playerName;
			PlayerPrefs.SetString("PlayerName", playerName);
			ShowConnectingPanel();

			// #Critical, we must first and foremost connect to Photon Online Server.
            if (PlayerPrefs.HasKey(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey)) {
				PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = PlayerPrefs.GetString(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey);
			}
			PhotonNetwork.ConnectUsingSettings();
		}
	}

	private static string[] randomPlayerNames = new string[] { "Margaret", "Gareth", "Roger", "Roy", "Patricia", "Wendy", "Rupert", "Oswell", "Kenneth", "Keith", "Ursula", "Jasmine", "Olivia", "Mary", "Denise", "Paul", "Wilson", "Bartholomew", "Wilbur", "Karen", "Genevieve", "Helen" };

	#region Photon callbacks

	public override void OnConnectedToMaster() {
		Debug.Log("!!! OnConnectedToMaster() was called by PUN");
		// Each successful connection starts with an empty local player list and reset properties
		// for the local player.
		GameManager.Instance.localPlayers = new List<LocalPlayer>();
		GameManager.Instance.ResetPlayerProperties(PhotonNetwork.LocalPlayer);
		if (string.IsNullOrEmpty(roomNameInputField.text)) {
			// #Critical: The first we try to do is to join a potential existing room.
			// If there is, good, else, we'll be called back with OnJoinRandomFailed()
			PhotonNetwork.JoinRandomRoom();
		} else {
			// In this case, the user has manually input a room name, so we join (or create) that instead
			RoomOptions roomOptions = new RoomOptions { MaxPlayers = 4 };
			PhotonNetwork.JoinOrCreateRoom(roomNameInputField.text, roomOptions, TypedLobby.Default);
		}
		connectingInfoText.text = "connected!";
	}

	public override void OnDisconnected(DisconnectCause cause) {
		Debug.LogWarningFormat("!!! OnDisconnected() was called by PUN with reason {0}", cause);
		PlayerPrefs.SetString("PlayerName", playerNameInputField.text);

		// The flag is cleared so a later real failure is reported normally.
		if (hasForcedDisconnect) {
			hasForcedDisconnect = false;
			ShowOptionsPanel();
		} else {
			// Any disconnect the user did not request counts as a failure; the panel stays open
			// with the retry button shown.
			connectingErrorText.text = "failed to connect :(";
			retryButton.SetActive(true);
		}
	}

	public override void OnJoinRandomFailed(short returnCode, string message) {
		Debug.Log("!!! OnJoinRandomFailed() was called by PUN. No random room available, so we create one. Calling: PhotonNetwork.CreateRoom");

		// #Critical: we failed to join a random room, maybe none exists.
		// We create one, as this sample is useful for tests and demos.
		RoomOptions roomOptions = new RoomOptions { MaxPlayers = 4 };
		// Passing a null room name lets the server generate one, and the new room has a
		// four-player limit like named rooms.
		PhotonNetwork.CreateRoom(null, roomOptions, null);
	}

	public override void OnJoinedRoom() {
		Debug.Log("!!! OnJoinedRoom() called by PUN. Now this client is in a room.");
		// Only the master client resets the room's game properties, so they are set up once for
		// everyone.
		if (PhotonNetwork.IsMasterClient) {
			GameManager.Instance.ResetGameProperties();
		}
		SceneManager.LoadScene("OnlineGameWaitingRoom");
	}

	public override void OnJoinRoomFailed(short returnCode, string message) {
		// Shows the server's message and offers a retry, for example when the named room is full.
		connectingErrorText.text = message;
		retryButton.SetActive(true);
	}

	#endregion
}
