/*
 * Drives the online flow of the game end to end through scripted steps: the join screen, the
 * waiting room, the instructions, a level and the victory screen. The helpers build on each other
 * (JoinScreen, then WaitingRoomWithBob, then LevelWithBob), so each test starts from the state it
 * needs. The other players act through PhotonServer calls and "remote" script steps, while the
 * local player acts through key presses. Each script passed to Run is a list of steps separated by
 * newlines.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    public class OnlineTests
    {
        // the join screen with the name kept in PlayerPrefs
        static JoinOnlineGameManager JoinScreen(string name, string roomName = "")
        {
            Boot("JoinOnlineGameScreen");
            // The name is written after booting but before the 0.1 s wait, and the first test
            // expects the name field to show it, so these steps must stay in this order.
            PlayerPrefs.SetString("PlayerName", name);
            Run("wait 0.1");
            JoinOnlineGameManager manager = Find<JoinOnlineGameManager>();
            // An empty room name is the default. With it, the first test's second join ends up in
            // the open room "den" rather than making its own.
            manager.roomNameInputField.text = roomName;
            return manager;
        }

        // Ann connects and waits in the room she made, with Bob
        static void WaitingRoomWithBob()
        {
            JoinScreen("Ann");
            // Return connects and makes a room. The 0.2 s wait covers connecting and loading the
            // waiting room, before Bob joins the same room.
            Run("press Return\nwait 0.2\nremote Bob join\nwait 0.1");
        }

        // ...both ready: the instructions, then a level
        static void LevelWithBob()
        {
            WaitingRoomWithBob();
            // Bob being ready and Ann pressing Return start the game. The 3.2 s wait covers the
            // instructions screen, so a LevelManager exists afterwards.
            Run("remote Bob ready\npress Return\nwait 3.2");
            Assert.NotNull(Find<LevelManager>());
        }

        /// <summary>
        /// Finds the player by nickname. First throws if no player in the room has that name.
        /// </summary>
        static int Score(string name) => GameManager.Instance.GetPlayerScore(PhotonNetwork.PlayerList.First(p => p.NickName == name));

        [Fact]
        public void JoinOnlineConnectsWithTheKeptNameAndRegionAndGoesToTheWaitingRoom()
        {
            JoinOnlineGameManager manager = JoinScreen("Ann");
            // The region is set before connecting, so the connection made on Return uses it, as
            // the CloudRegion check later shows.
            PlayerPrefs.SetString(PhotonPropertyKeys.NetworkRegionPlayerPrefsKey, "us");
            Assert.Equal("Ann", manager.playerNameInputField.textComponent.text);
            // Holding Return for one short step shows the connecting text before the key is
            // released and the connection completes.
            Run("hold Return\nwait 0.017");
            Assert.Equal("connecting...", manager.connectingInfoText.text);
            Run("release Return\nwait 0.02");
            Assert.Equal("connected!", manager.connectingInfoText.text);
            Assert.Equal("us", PhotonNetwork.CloudRegion);
            Run("wait 0.1");
            Assert.Equal("OnlineGameWaitingRoom", Scene);
            Assert.Equal(4, PhotonNetwork.CurrentRoom.MaxPlayers);
            Assert.Equal(0, GameManager.Instance.GetNumRoundsPlayed());

            // an open room is joined rather than a new one made
            JoinScreen("Cid");
            // Cid finds Bob's room open and joins it, so Bob stays master client and Cid is not.
            Photon.Realtime.Player bob = PhotonServer.RemoteJoin("Bob", null, "den");
            Run("press Return\nwait 0.1");
            Assert.Equal("den", PhotonNetwork.CurrentRoom.Name);
            Assert.False(PhotonNetwork.IsMasterClient);
        }

        [Fact]
        public void JoinOnlineRefusesAnEmptyNameShowsFailuresWithRetryAndCancels()
        {
            JoinOnlineGameManager manager = JoinScreen("", "den");
            Run("press Return\nwait 0.1");
            // With an empty name the field is pushed off x = 0 and comes back within 0.5 s, and no
            // connection is made.
            Assert.NotEqual(0f, manager.playerNameInputField.transform.localPosition.x);
            Run("wait 0.5");
            Assert.Equal(0f, manager.playerNameInputField.transform.localPosition.x, 3);
            Assert.False(PhotonNetwork.IsConnected);
            Assert.True(manager.optionsPanel.activeSelf);

            // the named room is full: the server's message and the retry button
            foreach (string name in new[] { "Bob", "Cid", "Dee", "Eve" })
                PhotonServer.RemoteJoin(name, null, "den");
            manager.playerNameInputField.text = "Ann";
            Run("press Return\nwait 0.1");
            Assert.Equal("Game full", manager.connectingErrorText.text);
            Assert.True(manager.retryButton.activeSelf);

            // cancel disconnects and shows the options again; cancel there goes to the menu
            Run("press Escape\nwait 0.1");
            Assert.False(PhotonNetwork.IsConnected);
            Assert.True(manager.optionsPanel.activeSelf);

            // the server cannot be reached: failed, then retry connects and joins the room once it has room
            PhotonServer.Available = false;
            Run("press Return\nwait 0.1");
            Assert.Equal("failed to connect :(", manager.connectingErrorText.text);
            PhotonServer.Available = true;
            PhotonServer.RemoteLeave("Eve");
            // Eve leaving frees a fourth place, so the retry reached with DownArrow then Return
            // can join "den".
            Run("press DownArrow\npress Return\nwait 0.1");
            Assert.Equal("OnlineGameWaitingRoom", Scene);
            Assert.Equal("den", PhotonNetwork.CurrentRoom.Name);

            JoinScreen("Ann");
            Run("press Escape\nwait 0.1");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void WaitingRoomShowsPlayersAndReadyMarksAndLeaves()
        {
            WaitingRoomWithBob();
            var manager = Find<OnlineGameWaitingRoomManager>();
            Cat cat = Find<Cat>();
            // The local cat carries a "[MY CAT]" prefix and player number 0.
            Assert.Equal("[MY CAT] Ann", cat.name);
            Assert.Equal(0, cat.localPlayer.playerNumber);
            // The count is derived from the four places: 4 − 2 present = 2 more, and after Bob
            // leaves, 4 − 1 = 3.
            Assert.Equal("waiting for 2 more cats", manager.playerCountText.text);
            // Slots follow join order, and an empty slot shows the placeholder text.
            Assert.Equal(new[] { "Ann", "Bob", "waiting\nfor player" }, manager.playerReadyStates.Take(3).Select(s => s.playerNameText.text));
            Run("remote Bob ready\nwait 0.1");
            Assert.True(manager.playerReadyStates[1].ready.activeSelf);
            Assert.False(manager.playerReadyStates[0].ready.activeSelf);
            Assert.True(manager.readySound.isPlaying);
            Run("remote Bob leave\nwait 0.1");
            Assert.Equal("waiting\nfor player", manager.playerReadyStates[1].playerNameText.text);
            Assert.Equal("waiting for 3 more cats", manager.playerCountText.text);
            Run("press Return\nwait 0.1");
            Assert.True(manager.playerReadyStates[0].ready.activeSelf);
            // Escape from the waiting room disconnects and goes back to the join screen.
            Run("press Escape\nwait 0.1");
            Assert.Equal("JoinOnlineGameScreen", Scene);
            Assert.False(PhotonNetwork.IsConnected);
        }

        [Fact]
        public void WaitingRoomStartsWhenTwoOrMoreAreAllReadyOrFourHaveWaitedFiveSeconds()
        {
            JoinScreen("Ann");
            // Ann alone is ready, yet the room stays open: one ready player does not start the
            // game.
            Run("press Return\nwait 0.2\npress Return\nwait 0.5");
            Assert.Equal("OnlineGameWaitingRoom", Scene);
            Run("remote Bob join\nwait 0.5");
            Assert.Equal("OnlineGameWaitingRoom", Scene);
            Run("remote Bob ready\nwait 0.1");
            Assert.Equal("InstructionsScreen", Scene);
            // Starting closes the room, and each player gets a different starting cat.
            Assert.False(PhotonNetwork.CurrentRoom.IsOpen);
            var cats = PhotonNetwork.PlayerList.Select(p => GameManager.Instance.GetPlayerStartingCatIndex(p)).ToList();
            Assert.Equal(2, cats.Distinct().Count());

            WaitingRoomWithBob();
            // Cid and Dee join at once, making four who are not all ready. The game has not
            // started at 4.8 s but has at 5.1 s.
            Run("remote Cid join\nremote Dee join\nwait 4.8");
            Assert.Equal("OnlineGameWaitingRoom", Scene);
            Run("wait 0.3");
            Assert.Equal("InstructionsScreen", Scene);
        }

        [Fact]
        public void OnlineGameToItsVictoryScreen()
        {
            WaitingRoomWithBob();
            GameManager.Instance.SetNumRoundsPlayed(3);     // the last round, the lucky one
            // Bob's spawn lets the countdown run, and 4.1 s later it is over.
            Run("remote Bob ready\npress Return\nwait 3.2\nremote Bob spawn\nwait 4.1");
            LevelManager level = Find<LevelManager>();
            Assert.False(level.isCountingDown);
            Assert.Equal(2, Object.FindObjectsOfType<Cat>().Length);

            // one vote does not restart; two do
            Run("press R\nwait 0.5");
            Assert.Same(level, Find<LevelManager>());
            Run("remote Bob vote\nwait 0.1");
            Assert.NotSame(level, Find<LevelManager>());
            Run("remote Bob spawn\nwait 4.1");

            // the winner's RPC ends the round; Ann adds her lucky score; Bob's client had added his
            Cat ann = Find<LevelManager>().cats[0];
            // The grab anchor's offset from the body places the anchor exactly on the fish.
            Vector3 grab = ann.Grabber.grabAnchor.position - ann.body.transform.position;
            ann.body.transform.position = Find<LevelManager>().fish.transform.position - grab;
            Run("wait 0.1");
            Assert.True(ann.HasFish);
            ann.body.transform.position = Find<VictoryTrigger>().transform.position;
            Run("wait 0.1");
            Assert.True(Find<LevelManager>().HasRoundEnded);
            Assert.Equal("Ann", Find<InGameUI>().victoryNameText.text);
            // A lucky win adds 2 to Ann's score. Bob's score is then set to 3, so he is named on
            // the victory screen.
            Assert.Equal(2, Score("Ann"));
            PhotonServer.RemoteSetProperties("Bob", new Hashtable { { PhotonPropertyKeys.PLAYER_SCORE, 3 } });
            Run("wait 4.1");
            Assert.Equal("VictoryScreen", Scene);
            Assert.Equal("Bob", Find<VictoryScreenUI>().victoryNameText.text);
            // The victory screen stays through 11.8 s and has moved to the menu within a further
            // 0.4 s.
            Run("wait 11.8");
            Assert.Equal("VictoryScreen", Scene);
            Run("wait 0.4");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void OnlineRoundWaitsForEveryCatReleasesALeaversFishAndEndsOnDisconnection()
        {
            LevelWithBob();
            Run("wait 3");
            Assert.True(Find<LevelManager>().isCountingDown);
            Assert.False(Find<InGameUI>().countdownTexts[0].activeSelf);
            // Without Bob's cat spawned, the countdown waits: its text is hidden, and the local
            // player cannot count down.
            Assert.False(GameManager.Instance.CanPlayerCountdown(PhotonNetwork.LocalPlayer));
            Run("remote Bob spawn\nwait 0.2");
            Assert.True(Find<InGameUI>().countdownTexts[0].activeSelf);

            Cat bob = Object.FindObjectsOfType<Cat>().First(c => !c.PhotonView.IsMine);
            Fish fish = Find<LevelManager>().fish;
            // The grab arrives as Bob's RPC on his cat's view, with the fish's view ID as its
            // argument.
            PhotonServer.RemoteRpc("Bob", bob.PhotonView.ViewID, "Grab", fish.PhotonView.ViewID);
            Run("wait 0.1");
            Assert.True(bob.HasFish);
            Run("remote Bob leave\nwait 0.1");
            Assert.False(fish.IsGrabbed);
            // This relies on Unity's overloaded equality, which reports a destroyed object as null
            // once Bob's cat is removed.
            Assert.True(bob == null);

            // Losing the connection ends the round and returns to the main menu.
            PhotonServer.DropClient();
            Run("wait 0.1");
            Assert.Equal("MainMenu", Scene);
        }
    }
}
