/*
 * Checks GameManager's rules directly on the main menu's offline room: the best-stat award line,
 * insertion of local players by number, lead and victory-position ranking, and the two victory
 * conditions of rounds played and score. Offline boots and resets the game manager, and Add joins
 * a keyboard player named after its number with a given score.
 */
using System.Linq;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    // GameManager's rules and the award line, on the Photon stand-in's offline room of the main menu
    public class GameManagerTests
    {
        static GameManager Offline()
        {
            Boot();
            Run("wait 0.1");
            GameManager.Instance.ResetGameProperties();
            return GameManager.Instance;
        }

        static LocalPlayer Add(GameManager game, int number, int score = 0)
        {
            LocalPlayer player = game.AddLocalPlayer(number, "Player " + number, null, true, null);
            player.playerStats.score = score;
            return player;
        }

        [Fact]
        public void BestStatAwardNamesTheBestStat()
        {
            // With every stat at zero, the claw line is the one shown.
            Assert.Equal("clawed other cats 0 times", new LocalPlayerStats().GetBestStatAwardText());
            // Three fish grabs beat 20 claws and 4 seconds with the fish.
            Assert.Equal("got the fish 3 times", new LocalPlayerStats { numCatsClawed = 20, timeWithFish = 4f, numTimesFishGrabbed = 3 }.GetBestStatAwardText());
            // 12.2 seconds is shown as 12.
            Assert.Equal("spent 12 seconds holding the fish", new LocalPlayerStats { numTimesFishGrabbed = 3, timeWithFish = 12.2f }.GetBestStatAwardText());
            Assert.Equal("knocked 5 things onto the floor", new LocalPlayerStats { numCatsClawed = 9, numItemsKnockedOnFloor = 5 }.GetBestStatAwardText());
        }

        [Fact]
        public void OfflinePlayersAreInsertedAtTheirNumber()
        {
            GameManager game = Offline();
            Add(game, 0);
            LocalPlayer second = Add(game, 1);
            Add(game, 2);
            // Removing player 1 and adding it again puts it back between 0 and 2, so the list
            // stays ordered by player number.
            game.localPlayers.Remove(second);
            Add(game, 1);
            Assert.Equal(new[] { 0, 1, 2 }, game.localPlayers.Select(p => p.playerNumber));
            // The colour comes from the player number's entry in playerColors.
            Assert.Equal(game.GameConfig.playerColors[2], game.GetLocalPlayerByPlayerNumber(2).playerColor);
            Add(game, 3);
            // With numbers 0 to 3 taken, a fifth player numbered 4 is refused and null is
            // returned.
            Assert.Null(game.AddLocalPlayer(4, "", null, true, null));
        }

        [Fact]
        public void LeadersAndVictoryConditions()
        {
            GameManager game = Offline();
            LocalPlayer first = Add(game, 0, 2), second = Add(game, 1, 2), third = Add(game, 2, 1);
            Assert.True(game.IsPlayerInLead(first) && game.IsPlayerInLead(second) && !game.IsPlayerInLead(third));
            Assert.True(game.AreMultiplePlayersInLead());
            second.playerStats.score = 1;
            Assert.False(game.AreMultiplePlayersInLead());
            // Once the scores are 2, 1 and 1, the victory positions are 0, 1 and 2, the tie on 1
            // being settled by join order.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { first, second, third }.Select(game.GetPlayerVictoryPosition));

            // With this config, three rounds played fall short and a fourth meets the condition.
            game.SetNumRoundsPlayed(3);
            Assert.False(game.AreVictoryConditionsMet());
            game.IncrementNumRoundsPlayed();
            Assert.True(game.AreVictoryConditionsMet());

            // With numRoundsToPlay at 0, four rounds played no longer win, and only a score of 3
            // does.
            game.GameConfig.numRoundsToPlay = 0;
            game.GameConfig.scoreForVictory = 3;
            Assert.False(game.AreVictoryConditionsMet());
            first.playerStats.score = 3;
            Assert.True(game.AreVictoryConditionsMet());
        }
    }
}
