using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using InControl;
using Photon.Pun;

public class GameModeScreenManager : MonoBehaviour
{
    public Button firstSelectedButton;
    public GameObject lastSelectedGameObject;

    private void Start()
    {
        // Make sure that the event system has something selected, so we can use the mouse plus keyboard
        EventSystem.current.SetSelectedGameObject(firstSelectedButton.gameObject);
        lastSelectedGameObject = firstSelectedButton.gameObject;
    }

    private void Update()
    {
        // If we have lost the currently selected game object, select the last game object

        if(EventSystem.current.currentSelectedGameObject == null)
        {
            // A mouse click on empty space clears the selection; restoring it keeps keyboard and
            // gamepad navigation working.
            EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);
        }
        else
        {
            // Remember the latest selection so it can be restored.
            lastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape loads the main menu locally, with no network call.
            SceneManager.LoadScene("MainMenu");
        }
    }
}
