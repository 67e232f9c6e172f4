/*
 * Runs the title scene offline. Start joins an offline room, clears the local players, spawns one
 * AI-driven cat per cat prefab at random anchors with random colors, and schedules a 40-second
 * reset. Before any key is pressed, the logo is shown; the first key press after 0.3 s swaps in
 * the menu options and pushes cats off the logo. After that, UIInputController drives navigation,
 * submit, and cancel until an option loads another scene or opens the options menu.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using DG.Tweening;
using TMPro;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviourPunCallbacks
{
  // Inspector
  public List<Transform> catSpawnAnchors;
  public GameObject logoContainer;
  public Surface logoSurface;
  public GameObject menuOptionsContainer;
  public List<TextMeshPro> menuOptions;
  public Color menuOptionSelectedColor;
  public OptionsMenu optionsMenu;
  public AudioSource menuOptionNavigationSound;
  public AudioSource menuOptionSelectSound;

  // Private
  private UIInputController uiInputController;
  /// <summary>
  /// False while the logo is shown; set once the first key press reveals the menu options.
  /// </summary>
  private bool isShowingMenuOptions;
  /// <summary>
  /// Absolute time at which an idle logo screen reloads the scene, 40 s after Start.
  /// </summary>
  private float sceneResetTime;
  private List<Cat> cats;
  private int selectedMenuOptionIndex;
  private Color menuOptionDefaultColor;
  /// <summary>
  /// Set when the options menu opens, so a submit that is still held cannot immediately press a
  /// menu option; it clears on the first frame without submit.
  /// </summary>
  private bool menuInputDisabled;

  private void Awake()
  {
    uiInputController = GetComponent<UIInputController>();
    cats = new List<Cat>();
    menuOptionDefaultColor = menuOptions[0].color;
  }

  private void Start()
  {
    PhotonNetwork.OfflineMode = true;
    PhotonNetwork.JoinOrCreateRoom("Local Game Room (Main Menu)", new RoomOptions(), TypedLobby.Default);
    GameManager.Instance.localPlayers = new List<LocalPlayer>();

    logoContainer.SetActive(true);
    menuOptionsContainer.SetActive(false);
    optionsMenu.gameObject.SetActive(false);
    optionsMenu.SetupContext(OptionsMenuContext.InMainMenu);
    SpawnMenuCats();
    sceneResetTime = Time.time + 40.0f;
    Time.fixedDeltaTime = GameManager.defaultFixedDeltaTime;

    // Dontdestroy the sounds so they play, OnDisable will handle destroying them after they are played
    DontDestroyOnLoad(menuOptionNavigationSound.gameObject);
    // The sound objects survive the scene load so that a sound started just before leaving keeps
    // playing; OnDisable destroys them two seconds later.
    DontDestroyOnLoad(menuOptionSelectSound.gameObject);
  }

  public override void OnDisable()
  {
    base.OnDisable();
    if (Application.isPlaying)
    {
      Destroy(menuOptionNavigationSound.gameObject, 2.0f);
      Destroy(menuOptionSelectSound.gameObject, 2.0f);
    }
  }

  private void Update()
  {
    if (!Application.isEditor)
    {
    // Cursor lock
    Cursor.visible = false;
    Cursor.lockState = CursorLockMode.Locked;
    }

    if (isShowingMenuOptions)
    {
      if (!optionsMenu.gameObject.activeSelf)
      {
        uiInputController.UpdateInput();
        if (uiInputController.directionWasPressed.y != 0.0f)
        {
          // Up and down input are negated in SwitchMenuOption, so a positive y moves toward index
          // 0, the top option.
          SwitchMenuOption(Mathf.RoundToInt(uiInputController.directionWasPressed.y));
        }

        if (menuInputDisabled && !uiInputController.submitWasPressed)
        {
          menuInputDisabled = false;
        }

        if (uiInputController.submitWasPressed && !menuInputDisabled)
        {
          PressMenuOption();
        }

        if (uiInputController.cancelWasPressed)
        {
          PhotonNetwork.Disconnect();
          SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
      }
    }
    else
    {
      // Detect any key press to start the menu options
      if (Input.anyKeyDown && Time.timeSinceLevelLoad >= 0.3f)
      {
        logoContainer.SetActive(false);
        menuOptionsContainer.SetActive(true);
        SelectMenuOption(0, false);
        PushCatsOffTextSurface(logoSurface);

        foreach (TextMeshPro text in menuOptions)
        {
          text.transform.localScale = Vector3.zero;
          // Every option starts at zero scale and bounces up over one second: the selected one to
          // 1.5, the rest to 1.
          text.transform.DOScale(text == menuOptions[selectedMenuOptionIndex] ? 1.5f : 1.0f, 1.0f).SetEase(Ease.OutBounce);
        }
        isShowingMenuOptions = true;
        return;
      }

      // Check for idle kick back to main menu
      if (Time.time >= sceneResetTime)
      {
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
      }
    }
  }

  public void SpawnMenuCats()
  {
    GameConfig gameConfig = GameManager.Instance.GameConfig;
    // One cat per prefab. Each cat takes and removes a random anchor and a random color, so there
    // must be at least as many anchors and colors as prefabs.
    int numCats = gameConfig.catPrefabs.Count;
    List<Color> colorCopy = new List<Color>(gameConfig.playerColors);

    // Create the cats
    for (int i = 0; i < numCats; i++)
    {
      // Pick a random position
      Transform spawnAnchor = catSpawnAnchors[Random.Range(0, catSpawnAnchors.Count)];
      catSpawnAnchors.Remove(spawnAnchor);

      // Instantiate the prefab
      Cat cat = PhotonNetwork.Instantiate("Network Prefabs/Cats/" + gameConfig.catPrefabs[i].name, spawnAnchor.position, spawnAnchor.rotation).GetComponent<Cat>();
      cat.name = gameConfig.catPrefabs[i].name;
      Color color = colorCopy[Random.Range(0, colorCopy.Count)];
      colorCopy.Remove(color);
      cat.SetColor(color);

      // Make the cat be controled by a RandomCatAI
      cat.GetComponent<PlayerInput>().enabled = false;
      cat.gameObject.AddComponent<RandomCatAI>();
      cat.muteJumpSound = true;
      cat.muteLoseFishSound = true;
      cats.Add(cat);
    }
  }

  private void PushCatsOffTextSurface(Surface surface)
  {
    for (int i = 0; i < cats.Count; i++)
    {
      if (cats[i].IsAnyFootOnSurface(surface))
      {
        // Pushes the cat away from the surface's center with a random strength between 50 and 100.
        Vector3 diff = (cats[i].transform.position - surface.transform.position).normalized * Random.Range(50.0f, 100.0f);
        cats[i].Push(diff);
      }
    }
  }

  private void SwitchMenuOption(int direction)
  {
    direction *= -1;
    // Movement stops at both ends of the list instead of wrapping around.
    if ((direction == 1 && selectedMenuOptionIndex < menuOptions.Count - 1) || (direction == -1 && selectedMenuOptionIndex > 0))
    {
      SelectMenuOption(selectedMenuOptionIndex + direction);
    }
  }

  private void SelectMenuOption(int index, bool deselectPrevious = true)
  {
    if (deselectPrevious)
    {
      menuOptions[selectedMenuOptionIndex].DOColor(menuOptionDefaultColor, 0.1f);
      menuOptions[selectedMenuOptionIndex].transform.DOScale(1.0f, 0.2f);
    }
    selectedMenuOptionIndex = index;
    menuOptions[selectedMenuOptionIndex].DOColor(menuOptionSelectedColor, 0.1f);
    menuOptions[selectedMenuOptionIndex].transform.DOScale(1.5f, 0.2f);

    // Kicks the selected text's rigidbody upward, off-center, then pushes any cats off it.
    menuOptions[selectedMenuOptionIndex].GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * Random.Range(20.0f, 50.0f), menuOptions[selectedMenuOptionIndex].transform.position + Vector3.right * Random.Range(-1f, 1f), ForceMode.Impulse);
    PushCatsOffTextSurface(menuOptions[selectedMenuOptionIndex].GetComponent<Surface>());
    menuOptionNavigationSound.Play();
  }

  private void PressMenuOption()
  {
    // The indices follow the order of menuOptions: local game, online game, options, and quit.
    switch (selectedMenuOptionIndex)
    {
      case 0:
        // Local Game Mode (Classic)
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("JoinScreen");
        break;

      case 1:
        // Online Game Mode (Classic)
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("JoinOnlineGameScreen");
        break;

      case 2:
        // Options
        optionsMenu.gameObject.SetActive(true);
        menuInputDisabled = true;
        break;

      case 3:
        Debug.Log("Quitting...");
        Application.Quit();
        break;
    }

    menuOptionSelectSound.Play();
  }
}
