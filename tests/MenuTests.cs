/*
 * Checks the main menu and the screens reached from it. The menu shows four AI cats, moves a
 * highlight with the arrows and maps each option to its scene. Options and quit are the last two
 * options, cancel or about forty seconds idle reload the menu, the options menu sets the network
 * region and volumes, and the game-mode screen grows and shrinks its selected button. Scripts are
 * built from key presses and waits, and results are read from live objects, PlayerPrefs and the
 * printed scene-load lines.
 */
using UnityEngine;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Space after half a second shows the options, and the test waits 1.5 s after it before
        /// any selecting.
        /// </summary>
        const string ShowOptions = "wait 0.5\npress Space\nwait 1.5";

        [Fact]
        public void MainMenuSpawnsAiCatsAndSelectsOptionsWithArrows()
        {
            Boot();
            Run("wait 1");
            Cat[] cats = Object.FindObjectsOfType<Cat>();
            Assert.Equal(4, cats.Length);
            // Every cat has a RandomCatAI, and its PlayerInput is disabled.
            Assert.All(cats, c => Assert.True(c.GetComponent<RandomCatAI>() != null && !c.GetComponent<PlayerInput>().enabled));
            MainMenuManager menu = Find<MainMenuManager>();
            Assert.False(menu.menuOptionsContainer.activeSelf);

            // Down, Down, Up leaves option 1 highlighted.
            Run(ShowOptions + "\npress DownArrow\nwait 0.5\npress DownArrow\nwait 0.2\npress UpArrow\nwait 0.5");
            Assert.False(menu.logoContainer.activeSelf);
            Assert.Equal(menu.menuOptionSelectedColor.ToString(), menu.menuOptions[1].color.ToString());
            // The selected option is scaled to 1.5 and the others stay at 1.
            Assert.Equal(1.5f, menu.menuOptions[1].transform.localScale.x, 2);
            Assert.Equal(1f, menu.menuOptions[2].transform.localScale.x, 2);
            Assert.NotEqual(menu.menuOptionSelectedColor.ToString(), menu.menuOptions[0].color.ToString());
        }

        [Theory]
        [InlineData(0, "JoinScreen")]
        [InlineData(1, "JoinOnlineGameScreen")]
        public void EachMenuOptionDoesItsJob(int option, string scene)
        {
            Boot();
            // Adds one DownArrow press and short wait per step, so option 1 adds one press.
            Run(ShowOptions + new string('x', option).Replace("x", "\npress DownArrow\nwait 0.1") + "\npress Return\nwait 0.1");
            Assert.Equal(scene, Scene);
        }

        [Fact]
        public void OptionsAndQuitAreTheLastTwoOptions()
        {
            Boot();
            // Two DownArrows reach option 2, which opens the options menu.
            Run(ShowOptions + "\npress DownArrow\nwait 0.1\npress DownArrow\nwait 0.1\npress Return\nwait 0.3");
            Assert.True(Find<OptionsMenu>().gameObject.activeSelf);
            // After Escape closes the options menu, one more DownArrow reaches option 3, quit. The
            // quit is only recorded, so the scene stays MainMenu.
            Run("press Escape\nwait 0.2\npress DownArrow\nwait 0.1\npress Return\nwait 0.1");
            Assert.True(UnityEngine.Engine.QuitRequested);
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void CancelOrFortySecondsIdleReloadTheMenu()
        {
            Boot();
            Run(ShowOptions + "\npress Escape\nwait 0.1");
            // The printed load line counts loads: one from Boot and one from the reload that
            // Escape causes.
            Assert.Equal(2, Output.FindAll(l => l == "--- scene MainMenu loaded").Count);
            Assert.False(Find<MainMenuManager>().menuOptionsContainer.activeSelf);
            // No reload after 39 s idle, but one by 40.5 s.
            Run("wait 39");
            Assert.Equal(2, Output.FindAll(l => l == "--- scene MainMenu loaded").Count);
            Run("wait 1.5");
            Assert.Equal(3, Output.FindAll(l => l == "--- scene MainMenu loaded").Count);
        }

        [Fact]
        public void OptionsMenuSetsRegionVolumesAndCloses()
        {
            Boot();
            Run(ShowOptions + "\npress DownArrow\nwait 0.1\npress DownArrow\nwait 0.1\npress Return\nwait 0.3");
            OptionsMenu options = Find<OptionsMenu>();
            Assert.Equal("region: unknown", options.selectNetworkRegionButtonText.text);
            Assert.Equal("version 1.0", options.versionNumberText.text);

            // Return opens the region choice, and two DownArrows then Return pick cae.
            Run("press Return\nwait 0.2\npress DownArrow\nwait 0.1\npress DownArrow\nwait 0.1\npress Return\nwait 0.2");
            Assert.Equal("cae", PlayerPrefs.GetString("NetworkRegion"));
            Assert.Equal("region: cae", options.selectNetworkRegionButtonText.text);

            Run("press DownArrow\nwait 0.1\npress Return\nwait 0.5");
            Assert.Equal("eu", PlayerPrefs.GetString("NetworkRegion"));
            Assert.Equal("region: eu", options.selectNetworkRegionButtonText.text);

            // The first slider is held left for 0.5 s and the second for 1 s, so the second ends
            // lower.
            Run("press DownArrow\nwait 0.1\npress DownArrow\nwait 0.1\nhold LeftArrow\nwait 0.5\nrelease LeftArrow\npress DownArrow\nwait 0.1\nhold LeftArrow\nwait 1\nrelease LeftArrow\nwait 0.1");
            options.audioMixer.GetFloat("SFXVolume", out float sfx);
            options.audioMixer.GetFloat("MusicVolume", out float music);
            Assert.InRange(options.sfxVolumeSlider.value, 0.5f, 0.8f);
            // The mixer gets decibels of 20·log10 of the slider value, so a value of 0.5 gives
            // about -6.02 dB.
            Assert.Equal(20f * Mathf.Log10(options.sfxVolumeSlider.value), sfx, 3);
            Assert.Equal(20f * Mathf.Log10(options.musicVolumeSlider.value), music, 3);
            Assert.True(music < sfx);

            Run("press Escape\nwait 0.2");
            Assert.False(options.gameObject.activeSelf);
            // Closing the options menu does not reload the menu scene.
            Assert.Single(Output.FindAll(l => l == "--- scene MainMenu loaded"));
        }

        [Fact]
        public void GameModeScreenGrowsTheSelectedButtonAndLoadsItsScene()
        {
            Boot("GameModeScreen");
            Run("wait 0.5");
            GameModeSelectionButton[] buttons = Object.FindObjectsOfType<GameModeSelectionButton>();
            // The button selected first is shown at scale 1.2.
            Assert.Equal(1.2f, buttons[0].transform.localScale.x, 2);
            Run("press DownArrow\nwait 0.15");
            // 0.15 s after DownArrow the old button is partway between 1.2 and 1.
            Assert.InRange(buttons[0].transform.localScale.x, 1.01f, 1.19f);
            Run("wait 0.3");
            // By 0.45 s the change is done: the old button is back at 1 and the new one is at 1.2.
            Assert.Equal(1f, buttons[0].transform.localScale.x, 2);
            Assert.Equal(1.2f, buttons[1].transform.localScale.x, 2);
            Run("press Return\nwait 0.1");
            // Return loads the scene named by the selected button.
            Assert.Equal(buttons[1].sceneToLoad, Scene);

            Run("load GameModeScreen\nwait 0.2\npress Escape\nwait 0.1");
            Assert.Equal("MainMenu", Scene);
        }
    }
}
