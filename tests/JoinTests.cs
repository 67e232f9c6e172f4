/*
 * Checks the join screen from the main menu through to the first level. It covers how keyboard,
 * pads and custom controllers join, how they ready up and how an unplugged pad is removed. It also
 * checks that the start needs two or more ready players held for about three seconds, that the
 * instruction screens hand over to a random level, and the ways back to the menu. Each test boots,
 * plays a script and reads the result from live objects and the active scene.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    public class JoinTests
    {
        static GameManager Game => GameManager.Instance;
        /// <summary>
        /// SingleOrDefault gives null when the player has no hanging controller.
        /// </summary>
        static HangingController ControllerOf(int player) => Object.FindObjectsOfType<HangingController>().SingleOrDefault(h => h.assignedToPlayerNumber == player);
        static PlayerReadyStateUI ReadyUi(int player) => Find<JoinScreenManager>().readyStateUIs[player];

        [Fact]
        public void LocalJoinScreenStartsAGame()
        {
            Boot();
            // Space shows the menu options and Return picks the first, which MenuTests shows is
            // JoinScreen.
            Run("wait 1\npress Space\nwait 0.5\npress Return\nwait 0.5");
            Assert.Equal("JoinScreen", Scene);
            Assert.True(PhotonNetwork.OfflineMode && PhotonNetwork.InRoom);
            Assert.Equal("Local Game Room", PhotonNetwork.CurrentRoom.Name);
            Assert.Equal(0, Game.GetNumRoundsPlayed());

            // Space joins the keyboard as player 0, and Action1 on pad 1 joins it as player 1.
            Run("press Space\npad 1 attach\npad 1 press Action1\nwait 2");
            Assert.Equal(new[] { 0, 1 }, Game.localPlayers.Select(p => p.playerNumber));
            Assert.True(Game.localPlayers[0].useKeyboard);
            Assert.NotEqual(Game.localPlayers[0].startingCatIndex, Game.localPlayers[1].startingCatIndex);
            for (int i = 0; i < 2; i++)
            {
                Color color = Game.GameConfig.playerColors[i];
                Assert.Equal(color, CatOf(i).bodySprite.color);
                // The last argument compares to 2 decimal places.
                Assert.Equal(Find<JoinScreenManager>().catSpawnPositions[i].position.x, CatOf(i).body.transform.position.x, 2);
                HangingController controller = ControllerOf(i);
                Assert.Equal(color, controller.controllerRenderer.color);
                // The cable's anchor sits lowerAmount below its top joint.
                Assert.Equal(controller.cableTopJoint.transform.position.y - controller.lowerAmount, controller.cableTopJoint.connectedAnchor.y, 2); // lowered on its cable
                Assert.True(ReadyUi(i).pressToStart.activeSelf && !ReadyUi(i).join.activeSelf);
            }
            // The cat is driven by the same input device that its player joined with.
            Assert.Same(Game.localPlayers[1].inputDevice, CatOf(1).GetComponent<PlayerInput>().inputDevice);

            // After 2.9 s of both being ready the scene has not changed, but by 3.1 s it has.
            Run("press Return\npad 1 press Start\nwait 2.9");
            Assert.True(ReadyUi(0).ready.activeSelf && ReadyUi(1).ready.activeSelf);
            Assert.Equal("JoinScreen", Scene);
            Run("wait 0.2");
            Assert.Equal("InstructionsScreen", Scene);
        }

        [Fact]
        public void InstructionScreensLoadARandomLevel()
        {
            Boot("JoinScreen");
            Run("press Tab\nwait 0.1");
            foreach (string screen in new[] { "InstructionsScreen", "LuckyFishScreen", "CatchOfTheDayScreen" })
            {
                // Each instruction screen stays up at 2.9 s and has loaded a level by 3.1 s.
                Run("load " + screen + "\nwait 2.9");
                Assert.Equal(screen, Scene);
                Assert.NotNull(Find<InstructionsScreenManager>());
                Run("wait 0.2");
                Assert.Contains(Scene, new[] { "Kitchen", "Kitchen_2", "Garage" });
                // The level that was loaded is the one recorded as the last level.
                Assert.Equal(Scene, Game.GetLastLevelName());
            }
        }

        [Fact]
        public void RandomLevelIsNeverTheLastOneAndVariantsAreGrouped()
        {
            Boot("JoinScreen");
            Run("wait 0.1");
            string last = "";
            var seen = new System.Collections.Generic.HashSet<string>();
            // Sixty draws: each must differ from the one before and be recorded as the last level.
            for (int i = 0; i < 60; i++)
            {
                string level = Game.GetRandomLevel();
                Assert.Equal(level, Game.GetLastLevelName());
                Assert.NotEqual(last, level);
                // After Kitchen or Kitchen_2 only Garage is left.
                if (last.StartsWith("Kitchen"))
                    Assert.Equal("Garage", level); // its group (Kitchen, Kitchen_2) is left out
                seen.Add(last = level);
            }
            // Over all the draws only these three levels appear.
            Assert.Equal(new[] { "Garage", "Kitchen", "Kitchen_2" }, seen.OrderBy(s => s)); // never LevelsInProgress/Aquarium
        }

        [Fact]
        public void UnpluggedPadFreesItsNumberAndCat()
        {
            Boot("JoinScreen");
            // Space, Action2, LeftBumper and RightTrigger each join a player, giving numbers 0 to
            // 3.
            Run("press Space\npad 1 attach\npad 1 press Action2\npad 2 attach\npad 2 press LeftBumper\npad 3 attach\npad 3 press RightTrigger\nwait 1");
            Assert.Equal(4, Game.localPlayers.Count);
            // Kept so the test can check that the next player to join reuses the freed cat.
            int freedCat = Game.localPlayers[2].startingCatIndex;

            // Unplugging pad 2 removes player 2, its cat and its controller, and its slot goes
            // back to showing join.
            Run("pad 2 detach\nwait 0.1");
            Assert.Equal(new[] { 0, 1, 3 }, Game.localPlayers.Select(p => p.playerNumber));
            Assert.Equal(3, Object.FindObjectsOfType<Cat>().Length);
            Assert.Null(ControllerOf(2));
            Assert.True(ReadyUi(2).join.activeSelf);

            // A new pad takes the lowest free number, 2, along with the cat that was freed.
            Run("pad 4 attach\npad 4 press Action1\nwait 1");
            Assert.Equal(2, Game.localPlayers[2].playerNumber);
            Assert.Equal(freedCat, Game.localPlayers[2].startingCatIndex);
            Assert.NotNull(CatOf(2));
            Assert.NotNull(ControllerOf(2));
        }

        [Fact]
        public void GameStartsOnlyWhenTwoOrMoreAreAllReadyForThreeSeconds()
        {
            Boot("JoinScreen");
            Run("press Space\npress Return\nwait 3.5");
            Assert.Equal("JoinScreen", Scene); // one player alone
            // Pad 1 joins here, but Return does not ready it.
            Run("pad 1 attach\npad 1 press Action3\nwait 1\npress Return\nwait 3.5");
            Assert.False(Game.localPlayers[1].isReadyToStart); // Return readies keyboard players only
            Assert.Equal("JoinScreen", Scene);
            // Action4 is expected to ready pad 1, but pad 2 joins during the wait.
            Run("pad 1 press Action4\nwait 2\npad 2 attach\npad 2 press Action1\nwait 2");
            Assert.Equal("JoinScreen", Scene); // a newcomer, not ready, holds the start back
            // Once pad 2 presses Start, the same three-second hold applies: the scene still shows
            // at 2.9 s and has changed by 3.1 s.
            Run("pad 2 press Start\nwait 2.9");
            Assert.Equal("JoinScreen", Scene);
            Run("wait 0.2");
            Assert.Equal("InstructionsScreen", Scene);
        }

        [Fact]
        public void CustomControllersJoinByJumpAndReadyByHoldingIt()
        {
            Boot("JoinScreen", customControllers: true);
            // Space shows nothing new here, and pressing U joins a player.
            Run("press Space\npress U\nwait 1");
            Assert.Equal(new[] { 1 }, Game.localPlayers.Select(p => p.playerNumber)); // U is player 2's jump key
            Assert.NotNull(CatOf(1).GetComponent<PlayerInput>().customController);
            Assert.True(ReadyUi(1).holdToStart.activeSelf && ReadyUi(1).holdFillArea.activeSelf);

            // A 0.5 s hold fills the bar to between 0.6 and 0.7 without readying the player.
            Run("hold U\nwait 0.5\nrelease U");
            Assert.False(Game.localPlayers[0].isReadyToStart);
            Assert.InRange(ReadyUi(1).holdFillArea.transform.GetChild(0).localScale.x, 0.6f, 0.7f);
            // A later hold of 0.8 s readies the player.
            Run("wait 1\nhold U\nwait 0.8\nrelease U");
            Assert.True(Game.localPlayers[0].isReadyToStart);
            Assert.True(ReadyUi(1).ready.activeSelf);
        }

        [Fact]
        public void EscapePadBackAndIdleGoBackToTheMenu()
        {
            Boot("JoinScreen");
            Run("press Escape\nwait 0.1");
            Assert.Equal("MainMenu", Scene);
            Assert.True(Printed("esc pressed to go back to the main menu"));

            Run("load JoinScreen\npad 1 attach\npad 1 press Back\nwait 0.1");
            Assert.Equal("MainMenu", Scene);

            // The stick moves at 59 s and is released at 59.1 s. The screen is still up 59.5 s
            // after the release and gone 60.5 s after it, although 118.6 s have passed since the
            // load.
            Run("load JoinScreen\nwait 59\npad 1 stick 1 0\nwait 0.1\npad 1 stick 0 0\nwait 59.5");
            Assert.Equal("JoinScreen", Scene); // the stick kept it
            Run("wait 1");
            Assert.Equal("MainMenu", Scene);
            Assert.True(Printed("return to menu timer expired"));
        }
    }
}
