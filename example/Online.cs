// The online scenes (JoinOnlineGameScreen, OnlineGameWaitingRoom) and the example's `remote` commands: other
// online players, acted through the Photon stand-in's server.
using System;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using static Pounce.Example.Build;

namespace Pounce.Example
{
    static class Online
    {
        public static void JoinOnlineGameScreen()
        {
            MakeCamera();
            // Navigation events are off in this scene.
            MakeEventSystem(true, navigation: false);
            Music("MenuMusic");
            // inactive until its fields are set: its Awake builds the name field's wiggle
            GameObject managerObject = Go("JoinOnlineGameManager");
            managerObject.SetActive(false);
            managerObject.Add<UIInputController>();
            JoinOnlineGameManager manager = managerObject.Add<JoinOnlineGameManager>();
            Transform canvas = Ui("Canvas").transform;

            manager.optionsPanel = Ui("OptionsPanel", canvas);
            // Within the options panel, the name field is at y 100, the room field at 0 and the
            // buttons at -100.
            manager.playerNameInputField = InputField("PlayerNameInputField", manager.optionsPanel.transform, "player name", 100f);
            manager.roomNameInputField = InputField("RoomNameInputField", manager.optionsPanel.transform, "room name (optional)", 0f);
            manager.optionsButtonContainer = Ui("Buttons", manager.optionsPanel.transform, 0f, -100f).transform;
            MakeButton("ConnectButton", manager.optionsButtonContainer, "connect", manager.Connect);
            MakeButton("CancelButton", manager.optionsButtonContainer, "cancel", manager.OnCancelButtonPressed);

            manager.connectingPanel = Ui("ConnectingPanel", canvas);
            manager.connectingInfoText = UiText("ConnectingInfo", manager.connectingPanel.transform, "", 0f, 100f);
            manager.connectingErrorText = UiText("ConnectingError", manager.connectingPanel.transform, "", 0f, 50f);
            manager.connectingButtonContainer = Ui("Buttons", manager.connectingPanel.transform, 0f, -100f).transform;
            // Both panels' cancel buttons call the same handler, and retry calls the same Connect
            // as the connect button.
            MakeButton("CancelButton", manager.connectingButtonContainer, "cancel", manager.OnCancelButtonPressed);
            manager.retryButton = MakeButton("RetryButton", manager.connectingButtonContainer, "retry", manager.Connect).gameObject;
            managerObject.SetActive(true);
        }

        static TMP_InputField InputField(string name, Transform parent, string label, float y)
        {
            GameObject go = Ui(name, parent, 0f, y);
            // The label sits 200 to the left of the field; the field's text component is a new
            // empty text child.
            UiText("Label", go.transform, label, -200f);
            return go.Add<TMP_InputField>(f => f.textComponent = UiText("Text", go.transform, ""));
        }

        public static void OnlineGameWaitingRoom()
        {
            MakeCamera();
            Music("MenuMusic");
            Menus.Room(null);
            GameObject managerObject = Go("OnlineGameWaitingRoomManager");
            // The manager object is inactive while its fields are set, as on the join screen, and
            // is activated only after the last one.
            managerObject.SetActive(false);
            OnlineGameWaitingRoomManager manager = managerObject.Add<OnlineGameWaitingRoomManager>();
            manager.playerCountText = WorldText("PlayerCount", managerObject.transform, "", 0f, 3.5f);
            for (int i = 0; i < 4; i++)
            {
                // Ready states use the level anchors' x at y 1.5, and each player's cat spawn
                // position is at the same x at y -3.5.
                GameObject state = Go("PlayerReadyState" + i, managerObject.transform, Levels.AnchorX[i], 1.5f);
                manager.playerReadyStates.Add(state.Add<OnlinePlayerReadyStateUI>(s =>
                {
                    s.playerNameText = WorldText("Name", state.transform, "");
                    // ready is the "ready!" text's object, 0.8 below the name.
                    s.ready = WorldText("Ready", state.transform, "ready!", 0f, -0.8f).gameObject;
                }));
                manager.catSpawnPositions.Add(Go("CatSpawnPosition" + i, managerObject.transform, Levels.AnchorX[i], -3.5f).transform);
            }
            manager.joinSound = MakeSound("JoinSound", managerObject.transform);
            manager.readySound = MakeSound("ReadySound", managerObject.transform);
            managerObject.SetActive(true);
            // PlayerNumbering is added after the manager is active.
            Go("PlayerNumbering").Add<PlayerNumbering>();
        }

        // another online player: `remote NAME join|ready|spawn|vote|leave`
        public static void Remote(string name, string action)
        {
            switch (action)
            {
                case "join":
                    // A joining remote starts unready, with score 0, no lucky fish and no
                    // countdown allowed.
                    PhotonServer.RemoteJoin(name, new Hashtable
                    {
                        { PhotonPropertyKeys.IS_PLAYER_READY, false }, { PhotonPropertyKeys.PLAYER_SCORE, 0 },
                        { PhotonPropertyKeys.HAS_PLAYER_WON_LUCKY_FISH, false }, { PhotonPropertyKeys.CAN_PLAYER_COUNTDOWN, false },
                    });
                    break;
                case "ready":
                    // Only the ready flag is sent.
                    PhotonServer.RemoteSetProperties(name, new Hashtable { { PhotonPropertyKeys.IS_PLAYER_READY, true } });
                    break;
                case "spawn":
                    Spawn(name);
                    break;
                case "vote":
                    // A vote needs the remote's cat in the scene; the RPC is sent as that remote
                    // on the cat's view.
                    Cat cat = CatOf(PhotonServer.FindRemote(name));
                    if (cat != null)
                        PhotonServer.RemoteRpc(name, cat.PhotonView.ViewID, "VoteToRestartLevel");
                    else
                        Debug.Log("remote: " + name + " has no cat to vote with");
                    break;
                case "leave":
                    PhotonServer.RemoteLeave(name);
                    break;
                default:
                    // Any other action throws, naming it.
                    throw new ArgumentException("unknown remote action " + action);
            }
        }

        /// <summary>
        /// Finds a cat by the actor number that owns its view; a null player never matches, so the
        /// result is null.
        /// </summary>
        static Cat CatOf(Player player)
        {
            foreach (Cat cat in UnityEngine.Object.FindObjectsOfType<Cat>())
            {
                if (player != null && cat.PhotonView.OwnerActorNr == player.ActorNumber)
                    return cat;
            }
            return null;
        }

        // its cat at its number's anchor (of the level's CatSpawner, or the waiting room's), as its own client spawns it
        static void Spawn(string name)
        {
            Player player = PhotonServer.FindRemote(name);
            // A player who isn't found gets -1, which stops the spawn below.
            int number = player != null ? player.GetPlayerNumber() : -1;
            CatSpawner spawner = UnityEngine.Object.FindObjectOfType<CatSpawner>();
            OnlineGameWaitingRoomManager room = UnityEngine.Object.FindObjectOfType<OnlineGameWaitingRoomManager>();
            if (number < 0 || (spawner == null && room == null))
            {
                Debug.Log("remote: " + name + " cannot spawn: " + (number < 0 ? "in no room" : "no spawn anchors here"));
                return;
            }
            // A level's CatSpawner is used before the waiting room; a waiting-room anchor is built
            // with only a transform, so its flipCat stays false.
            SpawnAnchor anchor = spawner != null ? spawner.spawnAnchors[number] : new SpawnAnchor { anchorTransform = room.catSpawnPositions[number] };
            // It is the first round unless NUM_ROUNDS_PLAYED holds an int above 0; a missing or
            // non-int value counts as the first round.
            bool firstRound = !(PhotonNetwork.CurrentRoom.CustomProperties[PhotonPropertyKeys.NUM_ROUNDS_PLAYED] is int rounds && rounds > 0);
            // The first round reads the starting cat index, later rounds the current one.
            object index = player.CustomProperties[firstRound ? PhotonPropertyKeys.PLAYER_STARTING_CAT_INDEX : PhotonPropertyKeys.PLAYER_CURRENT_CAT_INDEX];
            GameConfig config = GameManager.Instance.GameConfig;
            // An index that isn't an int falls back to the player number: player 2 with no index
            // property spawns catPrefabs[2].
            string catName = config.catPrefabs[index is int i ? i : number].name;
            int viewId = PhotonServer.RemoteInstantiate(name, "Network Prefabs/Cats/" + catName, anchor.anchorTransform.position, Quaternion.identity);
            // A view id of 0 stops here, before Setup and the countdown flag.
            if (viewId == 0)
                return;
            Color color = config.playerColors[number];
            // Setup gets the player number, the name, the colour as an RGB Vector3 without alpha,
            // and -1 to flip the cat or 1 otherwise.
            PhotonServer.RemoteRpc(name, viewId, "Setup", number, name, new Vector3(color.r, color.g, color.b), anchor.flipCat ? -1 : 1);
            // The remote is allowed to count down only once its cat is set up.
            PhotonServer.RemoteSetProperties(name, new Hashtable { { PhotonPropertyKeys.CAN_PLAYER_COUNTDOWN, true } });
        }
    }
}
