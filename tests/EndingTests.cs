/*
 * Drives the example through its end-of-game screens. Players boots the main menu's offline room
 * and adds scored players, then each test loads VictoryScreen or LevelSelectScreen by script and
 * checks what the live objects show: podium places, flags, medals, the winner text, level lists
 * and the scene that follows. Cats are found by player number, medals by name prefix and level
 * buttons by child name. Each test starts from Boot, since the game is global state the tests
 * share.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    public class EndingTests
    {
        // the main menu's offline room, then players as the join screen adds them (player 0 on the keyboard), with scores
        static GameManager Players(int roundsPlayed, params int[] scores)
        {
            // The game manager's singleton is read only after the booted main menu has run this
            // short wait.
            Boot();
            Run("wait 0.1");
            GameManager game = GameManager.Instance;
            game.ResetGameProperties();
            for (int i = 0; i < scores.Length; i++)
                game.AddLocalPlayer(i, "", null, i == 0, null, i).playerStats.score = scores[i];
            // GameManagerTests shows four rounds played meeting the victory condition, which is
            // why the victory tests pass 4 here.
            game.SetNumRoundsPlayed(roundsPlayed);
            return game;
        }

        /// <summary>
        /// Counts ImpactSoundPlayer objects by name prefix, so a name that extends the prefix, such
        /// as a numbered copy, is counted too.
        /// </summary>
        static int Medals(string name) => Object.FindObjectsOfType<ImpactSoundPlayer>().Count(m => m.name.StartsWith(name));


        /// <summary>
        /// Child names in sibling order, which lets a test check the order in which a container
        /// lists its buttons.
        /// </summary>
        static string[] Names(Transform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).name).ToArray();

        static void AssertAtPlace(int playerNumber, int rank)
        {
            // rank indexes the spawner's anchors: 0 is first place, 1 second and so on.
            float x = Find<CatSpawner>().spawnAnchors[rank].anchorTransform.position.x;
            // Only x is checked, and it must lie within 0.3 of the anchor's x.
            Assert.InRange(CatOf(playerNumber).body.transform.position.x, x - 0.3f, x + 0.3f);
        }

        [Fact]
        public void VictoryScreenShowsPodiumFlagsMedalsAndWinnerThenMainMenu()
        {
            GameManager game = Players(4, 1, 3, 0);
            Run("load VictoryScreen\nwait 2");
            // Scores 1, 3 and 0 put player 1 first (rank 0), player 0 second (rank 1) and player 2
            // third (rank 2).
            int[] rankOfPlayer = { 1, 0, 2 };
            VictoryScreenManager manager = Find<VictoryScreenManager>();
            SpriteRenderer[] flags = { manager.firstPlaceFlag, manager.secondPlaceFlag, manager.thirdPlaceFlag };
            for (int player = 0; player < 3; player++)
            {
                int rank = rankOfPlayer[player];
                AssertAtPlace(player, rank);
                Assert.True(flags[rank].gameObject.activeSelf);
                // The flag at a place is indexed by player number, not by rank, so it shows that
                // player's own victory flag.
                Assert.Same(game.GameConfig.playerVictoryFlags[player], flags[rank].sprite);
            }
            // The medal count matches each podium player's score: player 1 scored 3 and gets 3
            // gold, player 0 scored 1 and gets 1 silver, and player 2 scored 0 and gets no bronze.
            Assert.Equal((3, 1, 0), (Medals("GoldFishMedal"), Medals("SilverFishMedal"), Medals("BronzeFishMedal")));
            VictoryScreenUI ui = Find<VictoryScreenUI>();
            Assert.True(ui.victoryTextContainer.activeSelf);
            Assert.Equal(CatOf(1).displayName, ui.victoryNameText.text);
            Assert.Equal(game.GameConfig.playerColors[1], ui.victoryNameText.color);
            Assert.Equal(0, UnityEngine.Engine.ErrorCount);
            // The screen has been up for 2 s, so it must still show at 11.9 s and be gone by 12.1
            // s.
            Run("wait 9.9");
            Assert.Equal("VictoryScreen", Scene);
            Run("wait 0.2");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void TiedPlayersTakeSeparatePlacesInJoinOrderAndOnlyTheTopThreeGetMedals()
        {
            // Players 1, 2 and 3 tie on 1, so join order gives them places 1, 2 and 3, and player
            // 0 with 2 takes place 0.
            GameManager game = Players(4, 2, 1, 1, 1);
            Run("load VictoryScreen\nwait 2");
            // Gold matches player 0's 2 points, and silver and bronze get 1 each. Player 3, fourth
            // with a score of 1, gets no medal.
            Assert.Equal((2, 1, 1), (Medals("GoldFishMedal"), Medals("SilverFishMedal"), Medals("BronzeFishMedal")));
            for (int player = 0; player < 4; player++)
                AssertAtPlace(player, player);
            Assert.Same(game.GameConfig.playerVictoryFlags[2], Find<VictoryScreenManager>().thirdPlaceFlag.sprite);
        }

        [Fact]
        public void LevelSelectListsLevelsSelectsTheFirstAndPlaysTheChosenOneFromScratch()
        {
            // Two rounds played and nonzero scores, so the reset asserted after the level starts
            // is visible.
            GameManager game = Players(2, 2, 1);
            Run("load LevelSelectScreen\nwait 0.1");
            LevelSelectScreenUI ui = Find<LevelSelectScreenUI>();
            Assert.Equal(new[] { "Kitchen", "Kitchen_2", "Garage" }, Names(ui.levelsButtonContainer));
            Assert.Equal(new[] { "Aquarium" }, Names(ui.levelsInProgressButtonContainer));
            // The button label is the level name in upper case.
            Assert.Equal("KITCHEN_2", ui.levelsButtonContainer.GetChild(1).GetComponentInChildren<Text>().text);
            Assert.Same(ui.levelsButtonContainer.GetChild(0).gameObject, EventSystem.current.currentSelectedGameObject);
            // One DownArrow moves from the preselected Kitchen to Kitchen_2, and Return plays it.
            Run("press DownArrow\npress Return\nwait 0.1");
            Assert.Equal("Kitchen_2", Scene);
            Assert.True(game.repeatCurrentLevel);
            Assert.Equal(0, game.GetNumRoundsPlayed());
            Assert.All(game.localPlayers, p => Assert.Equal(0, p.playerStats.score));
            // One cat is spawned for each of the two players.
            Assert.Equal(2, Object.FindObjectsOfType<Cat>().Length);
        }

        [Fact]
        public void LevelSelectGoesBackToTheMenuOnEscapeOrPadBack()
        {
            Players(0, 0, 0);
            Run("load LevelSelectScreen\nwait 0.1\npress Escape\nwait 0.1");
            Assert.Equal("MainMenu", Scene);
            // The pad must be attached before its Back press can be seen.
            Run("pad 1 attach\nload LevelSelectScreen\nwait 0.1\npad 1 press Back\nwait 0.1");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void RepeatedLevelReloadsAfterEachRoundUntilTheGameIsWon()
        {
            GameManager game = Players(0, 0, 0);
            // Return plays the first listed level, Kitchen, because it is selected when the screen
            // opens.
            Run("load LevelSelectScreen\nwait 0.1\npress Return\nwait 0.1");
            Assert.Equal("Kitchen", Scene);
            for (int round = 1; round < 4; round++)
            {
                // Player 0 gains a point each round, so it ends up leading alone.
                game.localPlayers[0].playerStats.score++;
                LevelManager.Instance.EndRound();
                Run("wait 4.1");
                // After each of rounds 1 to 3, the count goes up by one and the same level
                // reloads.
                Assert.Equal((round, "Kitchen"), (game.GetNumRoundsPlayed(), Scene));
            }
            // The fourth EndRound brings the rounds played to four, which meets the victory
            // condition, so VictoryScreen loads instead of Kitchen.
            LevelManager.Instance.EndRound();
            Run("wait 4.1");
            Assert.Equal("VictoryScreen", Scene);
        }
    }
}
