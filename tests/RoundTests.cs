using System.Linq;
using InControl;
using Photon.Pun;
using UnityEngine;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    public class RoundTests
    {
        static GameManager Game => GameManager.Instance;
        static LevelManager Level => LevelManager.Instance;
        /// <summary>
        /// Counts every level load of the test, the first one included, so a single restart reads
        /// as 2.
        /// </summary>
        static int LevelStarts => Output.Count(line => line.StartsWith("LevelManager start"));

        // a local game: players join on the join screen (player 0 on pad 1, player 1 on the keyboard, players 2 and 3 on
        // pads 2 and 3; or custom controllers), then a level is loaded
        internal static void Join(int players, bool customControllers = false, string level = "Kitchen")
        {
            Boot("JoinScreen", customControllers: customControllers);
            string[] joins = customControllers ? new[] { "press Q", "press U" }
                : new[] { "pad 1 attach\npad 1 press Action1", "press Space", "pad 2 attach\npad 2 press Action1", "pad 3 attach\npad 3 press Action1" };
            // The "wait 1" lets the last join register before the level is loaded.
            Run(string.Join("\n", joins.Take(players)) + "\nwait 1\nload " + level);
        }

        // moves a cat's body so that its grab anchor touches the point (where the keys can't bring it in a test)
        static void Reach(Cat cat, Vector3 point) => cat.body.transform.position += point - cat.Grabber.grabAnchor.position;

        // after the countdown the player's cat grabs the fish and is moved into the goal; the game does the rest
        static void Win(int player)
        {
            // The countdown is still running at 1 s and over by 3.6 s, so the cat can only move
            // after this wait.
            Run("wait 3.6");
            Reach(CatOf(player), Level.fish.transform.position);
            Run("wait 0.1");
            // The goal's position in this level; holding the fish there ends the round.
            CatOf(player).body.transform.position = new Vector3(7.8f, -3.5f, 0f);
            // Covers the 4 s from the goal to the next scene, so each Win starts on a freshly
            // loaded scene.
            Run("wait 4.2");
        }

        [Fact]
        public void LocalRound()
        {
            Join(2);
            Run("wait 1");
            Cat pad = CatOf(0), keys = CatOf(1);
            FishPedestal pedestal = Find<FishPedestal>();
            SpawnAnchor anchor = Find<CatSpawner>().spawnAnchors[1];
            Assert.Equal(new Vector3(-3f, -3f, 0f), keys.body.transform.position);
            Assert.True(keys.body.isKinematic && Level.isCountingDown);
            Assert.True(Level.fish == pedestal.regularFish && pedestal.regularFishPlaceholder.activeSelf && !pedestal.luckyFish.gameObject.activeSelf);

            // the pad walks its cat left; the keyboard cat walks off the counter (till it is 1.3 left of the fish), jumps
            // up to the fish, then carries it under the pedestal to the goal (a second jump in the air does nothing)
            Run("pad 1 stick -1 0\nwait 2.6");
            Assert.False(keys.body.isKinematic || Level.isCountingDown || anchor.playerIndicator.activeSelf);
            Run("hold D");
            // Capped at 100 steps of 0.02 s (2 s), so a cat that never gets past -1.3 can't hang
            // the test; the assertion below then fails.
            for (int i = 0; i < 100 && keys.body.transform.position.x < -1.3f; i++)
                Run("wait 0.02");
            Run("release D\nwait 0.3\nhold W\npress Space\nwait 0.2\nrelease W\nwait 0.2\npress Space\nwait 0.6\nhold D\npad 1 stick 0 0");
            Assert.True(keys.HasFish && pad.body.transform.position.x < -6.2f);
            Run("wait 5");
            Assert.True(Level.HasRoundEnded);
            // The round ends in slow motion.
            Assert.Equal(0.2f, Time.timeScale);
            Assert.Equal(1, Game.localPlayers[1].playerStats.score);
            Assert.Equal(1, Game.localPlayers[1].playerStats.numTimesFishGrabbed);
            Assert.True(Game.localPlayers[1].playerStats.timeWithFish > 0.5f);
            Assert.Equal(1, Game.GetNumRoundsPlayed());
            Assert.Equal(keys.displayName, InGameUI.Instance.victoryNameText.text);
            Assert.Equal(keys.localPlayer.playerColor, InGameUI.Instance.victoryNameText.color);
            Assert.Same(keys.head.transform, Find<CameraController>().zoomTarget);
            Run("release D\nwait 1");
            Assert.True(Find<Camera>().orthographicSize < 4f);

            // 4 s after the goal: the next level, opening with the score board
            Run("wait 3.5");
            // The next level is picked at random, so the test checks that the loaded scene is the
            // one chosen.
            Assert.True(Printed("GetRandomLevel() chose level name: " + Scene));
            PlayerScoreCounter[] counters = InGameUI.Instance.playerScoreUI.playerScoreCounters.ToArray();
            Assert.True(InGameUI.Instance.playerScoreUI.gameObject.activeSelf && counters[1].crown.activeSelf && counters[1].fish[0].activeSelf);
            Assert.False(counters[0].crown.activeSelf || counters[0].fish[0].activeSelf || counters[0].blocker.activeSelf);
        }

        [Fact]
        public void RestartOptionsAndIdle()
        {
            Join(2);
            // Two presses of R give only one restart beyond the first load.
            Run("wait 1\npress R\nwait 3\npress R\nwait 0.1");
            Assert.Equal(2, LevelStarts);
            Run("wait 3.6\npad 1 press Start\nwait 0.1");
            Assert.Equal(3, LevelStarts);
            Run("wait 3.6\npress Escape\nwait 0.1");
            Assert.True(InGameUI.Instance.optionsMenu.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            // The third entry of the options menu returns to the main menu.
            Run("press DownArrow\nwait 0.1\npress DownArrow\nwait 0.1\npress Return\nwait 0.1");
            Assert.Equal("MainMenu", Scene);

            Join(2);
            // Join already waited 1 s, so the idle return falls between about 60 and 61.1 s
            // without input.
            Run("wait 59");
            Assert.Equal("Kitchen", Scene);
            Run("wait 1.1");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void CustomControllers()
        {
            Join(2, customControllers: true);
            Run("wait 4.5\nhold D\nwait 1\nrelease D");
            Assert.True(CatOf(0).body.transform.position.x > -5.5f);
            Run("press Q\nwait 0.05");
            Assert.True(CatOf(0).body.velocity.y > 0.5f);
            // With custom controllers a short hold of Escape restarts the level, and a hold of
            // over 3 s returns to the main menu.
            Run("hold Escape\nwait 1\nrelease Escape\nwait 0.1");
            Assert.Equal(2, LevelStarts);
            Run("hold Escape\nwait 3.1");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void LevelFromTheEditor()
        {
            Boot("Kitchen", editor: true);
            // Attached before the first frame runs, so it becomes Devices[0] and goes to player 0.
            InputManager.AttachDevice(new InputDevice("Pad")); // plugged in when Play is pressed
            Run("wait 1");
            Assert.Equal("Local Game Room (Editor Level Scene)", PhotonNetwork.CurrentRoom.Name);
            Assert.Same(InputManager.Devices[0], Game.localPlayers[0].inputDevice);
            Assert.True(Game.localPlayers[1].useKeyboard && Game.NumLocalPlayers == 2);
            Assert.Equal(2, Object.FindObjectsOfType<Cat>().Length);
            Run("wait 3\nhold Alpha1\nwait 0.5");
            // Holding Alpha1 in an editor level slows time, and releasing it restores it.
            Assert.Equal(0.05f, Time.timeScale);
            Run("release Alpha1\nwait 0.1");
            Assert.Equal(1f, Time.timeScale);
        }

        // four players (the fourth flipped): two regular rounds to player 0, one to player 2, the lucky round (+2) to
        // player 1: a tie between players 0 and 1, so a catch-of-the-day round for them alone, then the victory screen
        [Fact]
        public void LuckyAndTiebreakRounds()
        {
            Join(4);
            Run("wait 0.1");
            Assert.True(CatOf(3).leftHead.activeSelf && !CatOf(3).rightHead.activeSelf && CatOf(2).rightHead.activeSelf);
            Win(0);
            Win(0);
            Win(2);
            // Three regular rounds lead to the lucky fish round.
            Assert.Equal("LuckyFishScreen", Scene);
            Run("wait 3.1");
            FishPedestal pedestal = Find<FishPedestal>();
            Assert.True(Level.IsLuckyFishRound && Level.fish == pedestal.luckyFish && pedestal.luckyPedestal.activeSelf && !pedestal.regularPedestal.activeSelf);
            Win(1);
            // The lucky win scores 2, which ties players 0 and 1 at 2 each while player 2 has 1.
            Assert.True(Game.localPlayers[1].playerStats.score == 2 && Game.localPlayers[1].playerStats.hasWonLuckyFish);
            Assert.Equal("CatchOfTheDayScreen", Scene);
            Run("wait 3.1");
            pedestal = Find<FishPedestal>();
            PlayerScoreCounter[] counters = InGameUI.Instance.playerScoreUI.playerScoreCounters.ToArray();
            Assert.True(Level.IsTiebreakerRound && Level.fish == pedestal.goldFish);
            // Only the tied players get cats in the tiebreak round.
            Assert.Equal(new[] { 0, 1 }, Object.FindObjectsOfType<Cat>().Select(c => c.localPlayer.playerNumber).OrderBy(n => n));
            // The player left out of the tiebreak is blocked on the score board.
            Assert.True(counters[2].blocker.activeSelf && counters[1].luckyFish.activeSelf && counters[0].crown.activeSelf && counters[0].fish[1].activeSelf);
            Win(0);
            Assert.Equal("VictoryScreen", Scene);
        }

        // a foot landing on the cat that holds the fish (the keyboard cat jumps to free its feet, then is moved above it)
        // makes it drop the fish; the fish grabbed again at once is ejected
        [Fact]
        public void ClawingAndEjection()
        {
            Join(2);
            Run("wait 3.6");
            Cat holder = CatOf(0), clawer = CatOf(1);
            Fish fish = Level.fish;
            Reach(holder, fish.transform.position);
            Run("press Space\nwait 0.3");
            Assert.True(holder.HasFish);
            // 0.6 above the holder's body, so the clawer's feet come down on it.
            clawer.body.transform.position = holder.body.transform.position + new Vector3(0f, 0.6f, 0f);
            Run("wait 0.05");
            Assert.False(holder.HasFish);
            Assert.True(clawer.localPlayer.playerStats.numCatsClawed > 0);
            Reach(clawer, fish.transform.position);
            // A grab this soon after the drop counts as too many grabs, so the fish is ejected
            // instead.
            Run("wait 0.05");
            Assert.True(Printed("Fish grabbed too many times, ejecting!!!"));
            Assert.True(!clawer.HasFish && fish.ejectCooldownTimer > 0f && fish.grabbableBody.velocity.y > 0f);
        }

        // the keyboard cat jumps from the counter that its feet stick to; in the air a jump does nothing; a pad jumps too
        [Fact]
        public void JumpingNeedsAFootOnASurface()
        {
            Join(2);
            Run("wait 4.5");
            Foot[] feet = CatOf(1).GetComponentsInChildren<Foot>();
            Assert.Contains(feet, f => f.IsFootOnSurface && f.SurfaceJoint != null && f.CurrentSurface.name == "Counter");
            Rigidbody body = CatOf(1).body;
            Run("hold W\npress Space\nwait 0.1");
            float rising = body.velocity.y;
            Assert.True(rising > 3f && feet.All(f => !f.IsFootOnSurface));
            Run("press Space\nwait 0.05\nrelease W");
            // A second jump in the air adds no lift, so gravity has already slowed the rise.
            Assert.True(body.velocity.y < rising);
            Run("pad 1 press Action1\nwait 0.05");
            Assert.True(CatOf(0).body.velocity.y > 0.5f);
        }
    }
}
