// The menu scenes: MainMenu (with the options menu that levels share) and GameModeScreen.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Menus
    {
        /// <summary>
        /// One button each in the options menu's regions window; each button's label is its token
        /// in upper case.
        /// </summary>
        public static readonly string[] Regions = { "asia", "au", "cae", "eu", "in", "jp", "kr", "ru", "rue", "sa", "us", "usw", "za" };

        // the room that menu cats stand and walk in
        public static void Room(Transform parent)
        {
            // The floor top is at -4.5 and the ceiling bottom at 5; the walls, 12 high at x ±9,
            // have inner faces at ±8.5.
            Block("Floor", parent, 0f, -5f, 20f, 1f);
            Block("Ceiling", parent, 0f, 5.5f, 20f, 1f, Layers.CEILING);
            Block("LeftWall", parent, -9f, 0f, 1f, 12f, Layers.WALL);
            Block("RightWall", parent, 9f, 0f, 1f, 12f, Layers.WALL);
        }

        public static void MainMenu()
        {
            MakeCamera();
            MakeEventSystem(false);
            Music("MenuMusic");
            Room(null);
            GameObject manager = Go("MainMenuManager");
            manager.Add<UIInputController>();
            MainMenuManager menu = manager.Add<MainMenuManager>();
            for (int i = 0; i < 6; i++)
                menu.catSpawnAnchors.Add(Go("CatSpawnAnchor" + i, manager.transform, -7f + i * 2.8f, -3.5f).transform);

            menu.logoContainer = Go("LogoContainer", null, 0f, 1.5f);
            GameObject logoBase = Go("LogoSurface", menu.logoContainer.transform, 0f, -0.6f);
            // A 6 by 0.4 box 0.6 below the letters; its Surface becomes menu.logoSurface.
            logoBase.Box(6f, 0.4f);
            menu.logoSurface = logoBase.Add<Surface>();
            string logo = "POUNCE";
            for (int i = 0; i < logo.Length; i++)
            {
                // Letters are one unit apart from -2.5, so the six of the logo span -2.5 to 2.5
                // around the container.
                GameObject letter = Go("Letter" + logo[i], menu.logoContainer.transform, -2.5f + i, 0.3f);
                letter.Body(kinematic: true);
                letter.Box(0.8f, 1f);
                // Kinematic letters with a joint that leaves only rotation about z free.
                letter.Joint(null, ConfigurableJointMotion.Free);
                letter.Add<TextMeshPro>(t => t.text = logo[i].ToString());
                // rotateSpeed grows by 0.3 per letter, from 2 to 3.5, so neighbouring letters get
                // different speeds.
                letter.Add<StickyLogoLetter>(s => { s.rotateAmount = 8f; s.rotateSpeed = 2f + i * 0.3f; });
            }

            menu.menuOptionsContainer = Go("MenuOptions", null, 0f, 2f);
            string[] options = { "local game", "online game", "options", "quit" };
            for (int i = 0; i < options.Length; i++)
            {
                // Options stack 1.1 apart below the container at y 2: world y 2, 0.9, -0.2 and
                // -1.3.
                GameObject option = Go("MenuOption" + i, menu.menuOptionsContainer.transform, 0f, -1.1f * i);
                // Mass 20 and drag 10, with gravity off.
                option.Body(20f, 10f, gravity: false);
                option.Box(3f, 0.8f);
                option.Add<Surface>();
                // menuOptions receives the text components in the order of the options array.
                menu.menuOptions.Add(option.Add<TextMeshPro>(t => { t.text = options[i]; t.color = Color.white; }));
            }
            menu.menuOptionSelectedColor = new Color(1f, 0.8f, 0.2f);
            menu.menuOptionNavigationSound = MakeSound("MenuNavigationSound");
            menu.menuOptionSelectSound = MakeSound("MenuSelectSound");
            // The main menu's options menu is built at the scene root.
            menu.optionsMenu = OptionsMenu(null);
        }

        // the options menu of the main menu and of every level's InGameUI
        public static OptionsMenu OptionsMenu(Transform parent)
        {
            GameObject root = Ui("OptionsMenu", parent);
            root.Add<UIInputController>();
            OptionsMenu menu = root.Add<OptionsMenu>();
            menu.audioMixer = Mixer;
            menu.navigationSound = MakeSound("NavigationSound", root.transform);
            menu.selectSound = MakeSound("SelectSound", root.transform);

            menu.optionsWindow = Ui("OptionsWindow", root.transform);
            Transform buttons = menu.optionsButtonContainer = Ui("Buttons", menu.optionsWindow.transform).transform;
            menu.selectNetworkRegionButton = MakeButton("SelectNetworkRegionButton", buttons, "", menu.OpenNetworkRegionsWindow);
            // The button gets an empty label, and its text component is kept so the menu can fill
            // it in.
            menu.selectNetworkRegionButtonText = menu.selectNetworkRegionButton.GetComponentInChildren<TextMeshProUGUI>();
            menu.findBestRegionButton = MakeButton("FindBestRegionButton", buttons, "find best region", menu.OnFindBestRegionPressed);
            var icons = new List<GameObject>();
            foreach (string sliderName in new[] { "SFXVolumeSlider", "MusicVolumeSlider" })
            {
                GameObject sliderObject = Ui(sliderName, buttons);
                // Sliders are made SFX first, then music, so sliderSelectionIcons holds the SFX
                // icon at index 0.
                UiText("Label", sliderObject.transform, sliderName == "SFXVolumeSlider" ? "sfx volume" : "music volume");
                icons.Add(Ui("SelectionIcon", sliderObject.transform));
                // The range is 0.0001 to 1, with the bottom kept above zero.
                Slider slider = sliderObject.Add<Slider>(s => { s.minValue = 0.0001f; s.maxValue = 1f; });
                if (sliderName == "SFXVolumeSlider")
                    menu.sfxVolumeSlider = slider;
                else
                    menu.musicVolumeSlider = slider;
            }
            menu.sliderSelectionIcons = icons.ToArray();
            menu.returnToMenuButton = MakeButton("ReturnToMenuButton", buttons, "return to menu", menu.OnExitToMenuPressed);
            menu.versionNumberText = UiText("VersionNumber", menu.optionsWindow.transform, "");

            menu.networkRegionsWindow = Ui("NetworkRegionsWindow", root.transform);
            menu.networkRegionButtonsScrollRect = menu.networkRegionsWindow.Add<ScrollRect>();
            Transform regionButtons = menu.networkRegionsButtonContainer = Ui("RegionButtons", menu.networkRegionsWindow.transform).transform;
            ((RectTransform)regionButtons).sizeDelta = new Vector2(400f, 60f * Regions.Length);
            for (int i = 0; i < Regions.Length; i++)
            {
                Button button = MakeButton("Region_" + Regions[i], regionButtons, Regions[i].ToUpper());
                ((RectTransform)button.transform).anchoredPosition = new Vector2(0f, -60f * i - 30f);
                ((RectTransform)button.transform).sizeDelta = new Vector2(400f, 60f);
                NetworkRegionButton regionButton = button.gameObject.Add<NetworkRegionButton>(r => { r.regionToken = Regions[i]; r.labelText = button.GetComponentInChildren<TextMeshProUGUI>(); });
                // regionButton is a fresh local on each pass, so each listener passes its own
                // button.
                button.onClick.AddListener(() => menu.OnNetworkRegionButtonPressed(regionButton));
            }
            // The back button goes into the same container as the region buttons.
            MakeButton("BackButton", regionButtons, "back", menu.CloseNetworkRegionsWindow);

            menu.findBestRegionWindow = Ui("FindBestRegionWindow", root.transform);
            UiText("Info", menu.findBestRegionWindow.transform, "finding the best region...");
            menu.findBestRegionButtonContainer = Ui("Buttons", menu.findBestRegionWindow.transform).transform;
            MakeButton("CancelButton", menu.findBestRegionButtonContainer, "cancel", menu.CloseFindBestRegionWindow);
            return menu;
        }

        public static void GameModeScreen()
        {
            MakeCamera();
            MakeEventSystem(true);
            Music("MenuMusic");
            GameModeScreenManager manager = Go("GameModeScreenManager").Add<GameModeScreenManager>();
            Transform buttons = Ui("GameModeButtons").transform;
            string[] labels = { "local game", "level select" };
            // labels and scenes pair by index: local game loads JoinScreen, and level select loads
            // LevelSelectScreen.
            string[] scenes = { "JoinScreen", "LevelSelectScreen" };
            for (int i = 0; i < labels.Length; i++)
            {
                Button button = MakeButton(labels[i], buttons, labels[i]);
                button.gameObject.Add<GameModeSelectionButton>(b => b.sceneToLoad = scenes[i]);
                button.gameObject.Add<ForceHighlightOnSelect>();
                // The first button, local game, is the one the manager holds as first selected.
                if (i == 0)
                    manager.firstSelectedButton = button;
            }
        }
    }
}
