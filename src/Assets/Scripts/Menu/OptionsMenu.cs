/*
 * Drives the options menu: sound and music sliders on an AudioMixer, a return-to-menu button, and,
 * in the main menu, choosing a Photon network region by hand or by asking the name server for the
 * best one. Three windows share this object, and each open or close method hides them all, shows
 * one, points currentButtonContainer at its buttons and queues a button in gameObjectToSelect,
 * which Update applies on the next frame. Update then handles navigation from UIInputController:
 * up and down step among the container's children, left and right move a selected slider, submit
 * presses the selected button and cancel disables the menu. SetupContext decides which buttons
 * exist and whether opening the menu pauses the game.
 */
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviourPunCallbacks
{
    [Header("Options Window")]
	public GameObject optionsWindow;
    public Transform optionsButtonContainer;
    public Button selectNetworkRegionButton;
	public Button findBestRegionButton;
	public TextMeshProUGUI selectNetworkRegionButtonText;
	public Button returnToMenuButton;
    public Slider sfxVolumeSlider;
    public Slider musicVolumeSlider;
    public GameObject[] sliderSelectionIcons;
    public AudioMixer audioMixer;
    public AudioSource navigationSound;
    public AudioSource selectSound;
	public TextMeshProUGUI versionNumberText;

	[Header("Network Regions Window")]
	public GameObject networkRegionsWindow;
	public Transform networkRegionsButtonContainer;
	public ScrollRect networkRegionButtonsScrollRect;

	[Header("Find Best Region Window")]
	public GameObject findBestRegionWindow;
	public Transform findBestRegionButtonContainer;

	UIInputController uiInputController;
    /// <summary>
    /// Set by SetupContext for local games; when true, OnEnable sets timeScale to 0 and OnDisable
    /// sets it back to 1.
    /// </summary>
    bool pauseWhenOpen;
    /// <summary>
    /// Pending selection that Update applies at the start of its next run; null means nothing is
    /// queued.
    /// </summary>
    GameObject gameObjectToSelect;
    /// <summary>
    /// Put back into the EventSystem whenever its selection becomes null.
    /// </summary>
    GameObject lastSelectedGameObject;
	/// <summary>
	/// Parent whose children up and down navigation steps through, using each child's sibling index
	/// as its position.
	/// </summary>
	Transform currentButtonContainer;
	Button selectedButton;
    Slider selectedSlider;
    bool isHoldingHorizontalInput;
	/// <summary>
	/// Normalized scroll target for the region list (1 is the top) that Update eases toward each
	/// frame.
	/// </summary>
	float targetNetworkRegionScrollPosition;


	private void Awake()
	{
		uiInputController = GetComponent<UIInputController>();
	}

	private void Start()
	{
		audioMixer.GetFloat("SFXVolume", out float sfxVolumeDB);
		// Converts mixer decibels back to a linear slider value using dB = 20 * log10(v): 0 dB
		// gives 1 and about -6 dB gives 0.5.
		sfxVolumeSlider.value = Mathf.Pow(10f, sfxVolumeDB / 20f);
		audioMixer.GetFloat("MusicVolume", out float musicVolumeDB);
		musicVolumeSlider.value = Mathf.Pow(10f, musicVolumeDB / 20f);
		versionNumberText.text = "version " + Application.version;
	}

	public override void OnEnable()
    {
		base.OnEnable();

		// Update uses unscaled time, so scrolling and slider movement still work while timeScale
		// is 0.
		if (pauseWhenOpen)
		{
			Time.timeScale = 0f;
		}

        HideAllWindows();
        optionsWindow.SetActive(true);

		// Every opening starts on the main options window, with its first child selected on the
		// next Update and the region list scrolled to the top.
		currentButtonContainer = optionsButtonContainer;
        gameObjectToSelect = optionsButtonContainer.GetChild(0).gameObject;
		networkRegionButtonsScrollRect.verticalNormalizedPosition = 1f;
		targetNetworkRegionScrollPosition = 1f;

		foreach (GameObject sliderIcon in sliderSelectionIcons)
        {
            sliderIcon.SetActive(false);
        }
    }

    public override void OnDisable()
    {
		base.OnDisable();

		// Clears the UI selection so a closed menu leaves no selected button.
		EventSystem.current.SetSelectedGameObject(null);

		if (pauseWhenOpen)
		{
			Time.timeScale = 1f;
		}
    }

    public void SetupContext(OptionsMenuContext context)
    {
		// Only local games pause; in online games the match keeps running behind the menu.
		pauseWhenOpen = context == OptionsMenuContext.InLocalGame;

		switch (context)
		{
			case OptionsMenuContext.InMainMenu:
				// Removed buttons leave the options container, so up and down navigation no longer
				// reaches them.
				Destroy(returnToMenuButton.gameObject);
				// In the main menu the region button label shows the saved region.
				UpdateSelectNetworkRegionButton();
				break;
			case OptionsMenuContext.InLocalGame:
			case OptionsMenuContext.InOnlineGame:
				Destroy(selectNetworkRegionButton.gameObject);
				Destroy(findBestRegionButton.gameObject);
				break;
			default:
				break;
		}
    }

    public void HideAllWindows()
    {
        optionsWindow.SetActive(false);
		networkRegionsWindow.SetActive(false);
		findBestRegionWindow.SetActive(false);
	}

    private void Update()
    {
		// Read at the top, before anything in this frame can switch windows.
		bool networkRegionsWindowIsOpen = networkRegionsWindow.activeSelf;

		if (gameObjectToSelect != null)
        {
            // Applies the queued selection one frame after the window change that queued it, and
            // refreshes the cached button and slider to match.
            EventSystem.current.SetSelectedGameObject(gameObjectToSelect);
            lastSelectedGameObject = gameObjectToSelect;
            // A plain button yields a null slider and a slider yields a null button, which decides
            // whether submit or left and right apply.
            selectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
            selectedSlider = EventSystem.current.currentSelectedGameObject.GetComponent<Slider>();
            gameObjectToSelect = null;
        }

        // Keeps something selected at all times by restoring the last known selection when it is
        // lost.
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
		}
        else
        {
            lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		}

		if (networkRegionsWindowIsOpen)
		{
			// Eases at 30 per unscaled second: at 60 fps each frame closes half the remaining gap
			// (30 / 60 = 0.5).
			networkRegionButtonsScrollRect.verticalNormalizedPosition = Mathf.Lerp(networkRegionButtonsScrollRect.verticalNormalizedPosition, targetNetworkRegionScrollPosition, Time.unscaledDeltaTime * 30f);
		}

		uiInputController.UpdateInput();

		// Uses directionWasPressed, so each press moves one step.
		if (uiInputController.directionWasPressed.y != 0f) // vertical navigation - up/down
		{
			// The selected object is treated as a direct child of currentButtonContainer, and its
			// sibling index is its place in the list.
			int selectedChildIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();

			// +1 moves up toward index 0 and -1 moves down; presses at either end do not wrap.
			if (Mathf.RoundToInt(uiInputController.directionWasPressed.y) == 1 && selectedChildIndex > 0)
			{
				EventSystem.current.SetSelectedGameObject(currentButtonContainer.GetChild(selectedChildIndex - 1).gameObject);
			}
			else if (Mathf.RoundToInt(uiInputController.directionWasPressed.y) == -1 && selectedChildIndex < currentButtonContainer.childCount - 1)
			{
				EventSystem.current.SetSelectedGameObject(currentButtonContainer.GetChild(selectedChildIndex + 1).gameObject);
			}

			// Refreshed and the navigation sound played even when the selection could not move.
			selectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
			selectedSlider = EventSystem.current.currentSelectedGameObject.GetComponent<Slider>();

			navigationSound.Play();
		}

		// Uses directionIsPressed, so holding a direction moves the slider continuously at 0.75 of
		// slider value per unscaled second at full tilt.
		if (selectedSlider != null && uiInputController.directionIsPressed.x != 0f) // horizontal navigation - left/right
		{
			selectedSlider.value += uiInputController.directionIsPressed.x * 0.75f * Time.unscaledDeltaTime;

            if (selectedSlider == sfxVolumeSlider)
            {
                // Slider moves made here call the mixer handlers directly.
                OnSFXVolumeChanged(selectedSlider.value);
            }

            if (selectedSlider == musicVolumeSlider)
            {
                OnMusicVolumeChanged(selectedSlider.value);
			}
		}

		if (uiInputController.submitWasPressed && selectedButton != null)
		{
			Debug.Log(selectedButton.name + " PRESSED");
			// Submits through the Button's ISubmitHandler, which invokes its onClick listeners.
			selectedButton.OnSubmit(null);
		}

		if (uiInputController.cancelWasPressed)
		{
			// Cancel closes the whole menu from any window, and OnDisable then unpauses a local
			// game.
			gameObject.SetActive(false);
		}
	}

	public void OnExitToMenuPressed()
    {
        // When online and connected it only disconnects, and OnDisconnected then loads MainMenu;
        // otherwise GameManager loads MainMenu directly.
        if (PhotonNetwork.OfflineMode == false && PhotonNetwork.IsConnected)
        {
			PhotonNetwork.Disconnect();
        }
        else
        {
            GameManager.Instance.LoadScene("MainMenu");
        }
    }

    public void OnSFXVolumeChanged(float volume)
    {
        // Linear to decibels: 1 gives 0 dB and 0.5 gives about -6 dB; a value of 0 gives negative
        // infinity.
        float dB = Mathf.Log10(volume) * 20f;
        audioMixer.SetFloat("SFXVolume", dB);

        // Plays feedback while the slider moves without restarting the sound every frame.
        if (!selectSound.isPlaying)
        {
            selectSound.Play();
        }
	}

    public void OnMusicVolumeChanged(float volume)
    {
        float dB = Mathf.Log10(volume) * 20f;
        audioMixer.SetFloat("MusicVolume", dB);
    }

	public void OnFindBestRegionPressed()
	{
		HideAllWindows();
		findBestRegionWindow.SetActive(true);

		currentButtonContainer = findBestRegionButtonContainer;
		gameObjectToSelect = currentButtonContainer.GetChild(0).gameObject;

		// Sets the Realtime app id and connects only to the name server, whose region list arrives
		// later through OnRegionListReceived.
		PhotonNetwork.NetworkingClient.AppId = PhotonNetwork.PhotonServerSettings.AppSettings.AppIdRealtime;
		PhotonNetwork.NetworkingClient.ConnectToNameServer();
		
		selectSound.Play();
	}

	public void CloseFindBestRegionWindow()
	{
		HideAllWindows();
		optionsWindow.SetActive(true);

		currentButtonContainer = optionsButtonContainer;
		gameObjectToSelect = optionsButtonContainer.GetChild(0).gameObject;

		UpdateSelectNetworkRegionButton();
		PhotonNetwork.NetworkingClient.IsUsingNameServer = false;
	}

	public void OpenNetworkRegionsWindow()
	{
		HideAllWindows();
		networkRegionsWindow.SetActive(true);

		currentButtonContainer = networkRegionsButtonContainer;

		// Preselects the button whose token matches the saved region; with no saved region or no
		// match, nothing is queued.
		if (PlayerPrefs.HasKey(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey))
		{
			string networkRegionKey = PlayerPrefs.GetString(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey);

			for (int i = 0; i < networkRegionsButtonContainer.childCount; i++)
			{
				NetworkRegionButton networkRegionButton = networkRegionsButtonContainer.GetChild(i).GetComponent<NetworkRegionButton>();

				if (networkRegionButton != null && networkRegionButton.regionToken.Equals(networkRegionKey))
				{
					gameObjectToSelect = networkRegionButton.gameObject;
					break;
				}
			}
		}

		selectSound.Play();
	}

	public void CloseNetworkRegionsWindow()
	{
		HideAllWindows();
		optionsWindow.SetActive(true);

		currentButtonContainer = optionsButtonContainer;
		gameObjectToSelect = optionsButtonContainer.GetChild(0).gameObject;

		UpdateSelectNetworkRegionButton();
	}

	public void OnNetworkRegionButtonPressed(NetworkRegionButton networkRegionButton)
	{
		// Saved before closing, so the label refresh in CloseNetworkRegionsWindow shows the new
		// region.
		PlayerPrefs.SetString(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey, networkRegionButton.regionToken);
		CloseNetworkRegionsWindow();
		selectSound.Play();
	}

	public void OnNetworkRegionButtonSelected(NetworkRegionButton networkRegionButton)
	{
		// Only sets the scroll target; Update eases the list there over the following frames.
		targetNetworkRegionScrollPosition = GetNormalizedScrollPosition(networkRegionButton.GetComponent<RectTransform>(), networkRegionsButtonContainer.GetComponent<RectTransform>());
	}

	private float GetNormalizedScrollPosition(RectTransform selectedRectTransform, RectTransform containerRectTransform)
	{
		float selectedHeight = selectedRectTransform.sizeDelta.y;
		// Example: a button 100 tall at anchoredPosition.y -550 in a container 2000 tall gives y =
		// 500, and InverseLerp(0, 2000, 1500) returns 0.75.
		float y = Mathf.Abs(selectedRectTransform.anchoredPosition.y) - selectedHeight / 2f;
		float containerHeight = containerRectTransform.sizeDelta.y;
		// Flips the value so 1 is the top and 0 the bottom, matching verticalNormalizedPosition;
		// InverseLerp clamps it to 0..1.
		float normalizedPosition = Mathf.InverseLerp(0f, containerHeight, containerHeight - y);
		return normalizedPosition;
	}

	private void UpdateSelectNetworkRegionButton()
	{
		// With a saved key but no matching button the label is left as it was; with no key it
		// reads "unknown".
		if (PlayerPrefs.HasKey(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey))
		{
			string networkRegionKey = PlayerPrefs.GetString(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey);

			for (int i = 0; i < networkRegionsButtonContainer.childCount; i++)
			{
				NetworkRegionButton networkRegionButton = networkRegionsButtonContainer.GetChild(i).GetComponent<NetworkRegionButton>();

				if (networkRegionButton != null && networkRegionButton.regionToken.Equals(networkRegionKey))
				{
					selectNetworkRegionButtonText.text = "region: " + networkRegionButton.labelText.text.ToLower();
					return;
				}
			}
		}
		else
		{
			selectNetworkRegionButtonText.text = "region: unknown";
		}
	}

	public override void OnRegionListReceived(RegionHandler regionHandler)
	{
		Debug.Log("OnRegionListReceived() called in options menu: " + PhotonNetwork.BestRegionSummaryInPreferences);

		// Acts only while the find-best-region window is open, so region lists received at other
		// times are ignored here.
		if (findBestRegionWindow.activeSelf)
		{
			string bestRegion = PhotonNetwork.BestRegionSummaryInPreferences;

			if (!string.IsNullOrEmpty(bestRegion))
			{
				// Stores only the part of the best-region summary before the first ';' as the
				// region token.
				PlayerPrefs.SetString(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey, bestRegion.Split(';')[0]);
			}
			
			// Closes even when no best region came back, which keeps the earlier setting.
			CloseFindBestRegionWindow();
		} 
	}

	public override void OnDisconnected(DisconnectCause cause)
	{
		// While the menu is enabled and registered for Photon callbacks, any disconnect returns to
		// MainMenu, including the one that OnExitToMenuPressed starts.
		SceneManager.LoadScene("MainMenu");
	}
}
