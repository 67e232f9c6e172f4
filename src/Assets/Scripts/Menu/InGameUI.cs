/*
 * Holds the in-game HUD pieces (score panel, countdown, victory banner, restart hint and options
 * menu) and exposes the first enabled instance through a static Instance. Awake hides the panels
 * and picks the restart text by controller mode, Start hides the options menu and configures it
 * for local or online play, and Escape toggles the menu each frame. Other code shows the score and
 * victory displays through the public methods.
 */
using TMPro;
using UnityEngine;

public class InGameUI : MonoBehaviour
{
	public OptionsMenu optionsMenu;
    public PlayerScoreUI playerScoreUI;
    public GameObject countdownTextContainer;
    public GameObject[] countdownTexts;
    public GameObject victoryTextContainer;
    public TextMeshProUGUI victoryNameText;
	public TextMeshProUGUI victoryWinsText;
	public TextMeshProUGUI restartInstructionText;

	private static InGameUI instance;
	public static InGameUI Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Only the first enabled instance registers; another one stays unregistered until the current
	/// one is disabled.
	/// </summary>
	private void OnEnable()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDisable()
	{
		// Clears the static only when this is the registered instance, so disabling a second copy
		// does not wipe it.
		if (instance == this)
		{
			instance = null;
		}
	}

	void Awake()
    {
        playerScoreUI.gameObject.SetActive(false);
        victoryTextContainer.SetActive(false);
		restartInstructionText.gameObject.SetActive(false);

		// Awake reads GameManager.Instance, so the GameManager must already exist when this HUD
		// wakes.
		if (GameManager.Instance.GameConfig.customControllerMode)
		{
			restartInstructionText.text = "press the reset button or escape to restart the level";
		}
		else
		{
			restartInstructionText.text = "press R to restart the level";
		}

		restartInstructionText.gameObject.SetActive(false);
	}

	private void Start()
	{
		optionsMenu.gameObject.SetActive(false);
		// Photon offline mode means a local game, and SetupContext makes the menu pause the game
		// only in that context.
		optionsMenu.SetupContext(Photon.Pun.PhotonNetwork.OfflineMode ? OptionsMenuContext.InLocalGame : OptionsMenuContext.InOnlineGame);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Toggling active state runs the menu's OnEnable and OnDisable, which handle pausing
			// and selection.
			optionsMenu.gameObject.SetActive(!optionsMenu.gameObject.activeSelf);
		}
	}

	public void ShowScoreUI()
    {
        playerScoreUI.gameObject.SetActive(true);
    }

    public void HideScoreUI()
    {
        playerScoreUI.gameObject.SetActive(false);
    }

	public void ShowVictoryText(Cat winningCat)
	{
		victoryNameText.text = winningCat.displayName;
		victoryNameText.color = winningCat.localPlayer.playerColor;
		victoryWinsText.color = winningCat.localPlayer.playerColor;
		victoryTextContainer.SetActive(true);
	}
}
