/*
 * Builds the level select screen from the build's scene list and starts the chosen level. Each
 * scene whose path lies under Levels/ or LevelsInProgress/ gets a button in the matching
 * container, and clicking it resets every local player's stats and the round count before loading
 * that scene. A Back press on any controller captured at Start, or Escape, returns to MainMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectScreenUI : MonoBehaviour
{
	public Button levelButtonPrefab;
	public Transform levelsButtonContainer;
	public Transform levelsInProgressButtonContainer;

	List<InControl.InputDevice> inputDevices;


	private void OnEnable()
	{
		LoadLevelButtons();
	}

	void Start()
    {
		// Devices are copied once here; controllers connected later are not checked for Back.
		inputDevices = new List<InControl.InputDevice>(InControl.InputManager.Devices);
		GameManager.Instance.repeatCurrentLevel = false;
	}

	private void Update()
	{
		for (int i = 0; i < inputDevices.Count; i++)
		{
			if (inputDevices[i].GetControl(InControl.InputControlType.Back).WasPressed)
			{
				GameManager.Instance.LoadScene("MainMenu");
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameManager.Instance.LoadScene("MainMenu");
		}

		// The cursor is forced visible every frame while this screen runs.
		Cursor.visible = true;
	}

	void LoadLevelButtons()
	{
		for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
		{
			string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
			string[] scenePathParts = scenePath.Split('/');
			string levelName = scenePathParts[scenePathParts.Length - 1];
			// Strips the six-character ".unity" extension, so "Assets/Scenes/Levels/Dock.unity"
			// becomes "Dock".
			levelName = levelName.Substring(0, levelName.Length - 6);
			Transform container = null;

			// The check includes the slash, so a path in LevelsInProgress/ fails here and reaches
			// the second branch; scenes in neither folder get no button.
			if (scenePath.Contains("Levels/"))
			{
				container = levelsButtonContainer;
			}
			else if (scenePath.Contains("LevelsInProgress/"))
			{
				container = levelsInProgressButtonContainer;
			}

			if (container != null)
			{
				Button button = Instantiate(levelButtonPrefab);
				button.name = levelName;
				button.GetComponentInChildren<Text>().text = levelName.ToUpper();
				button.transform.SetParent(container);
				button.transform.localPosition = Vector3.zero;
				button.transform.localRotation = Quaternion.identity;
				button.transform.localScale = Vector3.one;

				// levelName is declared inside the loop, so each lambda captures its own value and
				// each button loads its own scene.
				button.onClick.AddListener(() =>
				{
					HandleButtonClick(levelName);
				});

				// Only the first button created gets selected, giving controller navigation a
				// starting point.
				if (EventSystem.current.currentSelectedGameObject == null) // select the first level button
				{
					EventSystem.current.SetSelectedGameObject(button.gameObject);
				}
			}
		}
	}

	void HandleButtonClick(string levelName)
	{
		SelectLevel(levelName);
	}

	public void SelectLevel(string levelName)
	{
		// Turns on repeatCurrentLevel, which this screen's Start turns off again.
		GameManager.Instance.repeatCurrentLevel = true;

		if (GameManager.Instance.localPlayers != null)
		{
			for (int i = 0; i < GameManager.Instance.localPlayers.Count; i++)
			{
				// Each local player gets a new LocalPlayerStats object; a null localPlayers list
				// is skipped.
				GameManager.Instance.localPlayers[i].playerStats = new LocalPlayerStats();
			}
		}

		GameManager.Instance.SetNumRoundsPlayed(0);
		GameManager.Instance.LoadScene(levelName);
	}
}
