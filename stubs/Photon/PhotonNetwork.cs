// Stand-in for PUN 2's PhotonNetwork (and ServerSettings): offline mode, connecting to the in-process PhotonServer,
// matchmaking, rooms, properties, Instantiate, RPCs, RaiseEvent, LoadLevel, time. Online answers come on a later
// frame (PhotonServer's queue), offline ones at once. Not here: lobbies, room lists, reconnecting, the message queue
// pause while a level loads, PhotonNetwork.Destroy, cleanup of our own objects when we leave a room.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        const string BestRegionPrefsKey = "PUNCloudBestRegion";

        static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static bool offlineMode, connecting, connected, joining;
        static int session;                 // counts connections; answers for an older one are dropped
        static string region;
        static Room room;
        static Player localPlayer = new Player();
        static LoadBalancingClient client = new LoadBalancingClient();
        static ServerSettings settings = new ServerSettings();

        static PhotonNetwork()
        {
            PhotonServer.Init();
        }

        internal static void ResetState()
        {
            targets.Clear();
            offlineMode = connecting = connected = joining = false;
            session++;
            region = null;
            room = null;
            localPlayer = new Player();
            client = new LoadBalancingClient();
            settings = new ServerSettings();
            AutomaticallySyncScene = false;
        }

        public static bool AutomaticallySyncScene { get; set; }
        public static LoadBalancingClient NetworkingClient => client;
        public static ServerSettings PhotonServerSettings => settings;
        public static Player LocalPlayer => localPlayer;
        public static Room CurrentRoom => room;
        public static bool InRoom => room != null;
        public static bool IsConnected => offlineMode || connected;
        public static bool IsMasterClient => offlineMode || (room != null && room.masterClientId == localPlayer.ActorNumber);
        public static Player[] PlayerList => room != null ? room.SortedPlayers : new Player[0];
        public static string CloudRegion => connected ? region : null;
        public static double Time => UnityEngine.Time.unscaledTime;

        public static string BestRegionSummaryInPreferences
        {
            get { return PlayerPrefs.GetString(BestRegionPrefsKey, ""); }
            set { PlayerPrefs.SetString(BestRegionPrefsKey, value ?? ""); }
        }

        static string State => offlineMode ? (room != null ? "Joined (offline)" : "ConnectedToMasterServer (offline)")
            : room != null ? "Joined" : joining ? "Joining" : connected ? "ConnectedToMasterServer" : connecting ? "Connecting" : "Disconnected";

        public static int GetPing() => connected ? PhotonServer.Ping(region) : 0;

        public static bool OfflineMode
        {
            get { return offlineMode; }
            set
            {
                if (value == offlineMode)
                    return;
                if (value && (connected || connecting))
                {
                    Debug.LogError("Can't start OFFLINE mode while connected!");
                    return;
                }
                if (value)
                {
                    offlineMode = true;
                    Callback(t => t.OnConnectedToMaster());
                }
                else
                {
                    LeaveRoom();
                    offlineMode = false;
                }
            }
        }

        public static bool ConnectUsingSettings()
        {
            if (connected || connecting)
            {
                Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + State);
                return false;
            }
            if (offlineMode)
            {
                OfflineMode = false;
                Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            }
            connecting = true;
            int current = ++session;
            string fixedRegion = settings.AppSettings.FixedRegion;
            PhotonServer.Post(() =>
            {
                if (current != session)
                    return;
                connecting = false;
                string chosen;
                DisconnectCause cause = PhotonServer.Connect(fixedRegion, out chosen);
                if (cause != DisconnectCause.None)
                {
                    session++;
                    Callback(t => t.OnDisconnected(cause));
                    return;
                }
                connected = true;
                region = chosen;
                Callback(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static void Disconnect()
        {
            if (offlineMode)
            {
                LeaveRoom();
                offlineMode = false;
                Callback(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            }
            else if (connected || connecting)
            {
                Drop(DisconnectCause.DisconnectByClientLogic);
            }
        }

        // the connection ends now; OnDisconnected comes next frame
        internal static void Drop(DisconnectCause cause)
        {
            LeaveRoom();
            connected = connecting = joining = false;
            session++;
            PhotonServer.Post(() => Callback(t => t.OnDisconnected(cause)));
        }

        public static bool JoinRandomRoom()
        {
            if (offlineMode)
                return EnterOfflineRoom("JoinRandomRoom", "offline room", null);
            if (!CanMatchmake("JoinRandomRoom"))
                return false;
            Request(() =>
            {
                Room found = PhotonServer.FindRandomRoom();
                if (found == null)
                    Callback(t => t.OnJoinRandomFailed(PhotonServer.NoRandomMatchFound, "No match found"));
                else
                    Join(found, false);
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null)
        {
            if (offlineMode)
                return EnterOfflineRoom("CreateRoom", roomName ?? "offline room", roomOptions);
            if (!CanMatchmake("CreateRoom"))
                return false;
            Request(() =>
            {
                if (roomName != null && PhotonServer.FindRoom(roomName) != null)
                    Debug.LogWarning("CreateRoom failed: a game with the specified id already exists: " + roomName);
                else
                    Join(PhotonServer.CreateRoom(roomName, roomOptions), true);
            });
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (offlineMode)
                return EnterOfflineRoom("JoinOrCreateRoom", roomName, roomOptions);
            if (!CanMatchmake("JoinOrCreateRoom"))
                return false;
            Request(() =>
            {
                Room found = PhotonServer.FindRoom(roomName);
                short code = 0;
                string refusal = found != null ? PhotonServer.Refusal(found, out code) : null;
                if (found == null)
                    Join(PhotonServer.CreateRoom(roomName, roomOptions), true);
                else if (refusal != null)
                    Callback(t => t.OnJoinRoomFailed(code, refusal));
                else
                    Join(found, false);
            });
            return true;
        }

        static bool EnterOfflineRoom(string operation, string roomName, RoomOptions roomOptions)
        {
            if (room != null)
            {
                Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            room = new Room(roomName, roomOptions, true);
            room.Add(localPlayer);
            Callback(t => t.OnCreatedRoom());
            Callback(t => t.OnJoinedRoom());
            return true;
        }

        static bool CanMatchmake(string operation)
        {
            if (connected && room == null && !joining)
                return true;
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Current state: " + State);
            return false;
        }

        static void Request(Action answer)
        {
            int current = session;
            joining = true;
            PhotonServer.Post(() =>
            {
                if (current != session)
                    return;
                joining = false;
                answer();
            });
        }

        static void Join(Room joined, bool created)
        {
            joined.Add(localPlayer);
            room = joined;
            if (created)
                Callback(t => t.OnCreatedRoom());
            Callback(t => t.OnJoinedRoom());
        }

        static void LeaveRoom()
        {
            if (room == null)
                return;
            Room left = room;
            room = null;
            if (left.offline)
                left.Remove(localPlayer);
            else
                PhotonServer.Leave(left, localPlayer);
            localPlayer.ActorNumber = -1;
            localPlayer.CustomProperties.Remove(PlayerNumbering.RoomPlayerIndexedProp);
        }

        public static void LoadLevel(string levelName)
        {
            SceneManager.LoadScene(levelName);
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (room == null)
            {
                Debug.LogError("Can not Instantiate before the client joined/created a room. State: " + State);
                return null;
            }
            return Spawn(prefabName, position, rotation, localPlayer.ActorNumber, null);
        }

        // instantiates a Resources prefab inactive, gives its views their ids and owner, then activates it (as PUN's pool)
        internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int actorNr, int[] viewIds)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("DefaultPool failed to load \"" + prefabName + "\". Make sure it's in a \"Resources\" folder.");
                return null;
            }
            if (prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
            {
                Debug.LogError("PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: " + prefabName);
                return null;
            }
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            prefab.SetActive(wasActive);
            PhotonView[] views = instance.GetComponentsInChildren<PhotonView>(true);
            for (int i = 0; i < views.Length; i++)
                views[i].Register(viewIds != null && i < viewIds.Length ? viewIds[i] : PhotonView.AllocateId(actorNr), actorNr);
            instance.SetActive(wasActive);
            return instance;
        }

        internal static void Rpc(PhotonView view, string methodName, RpcTarget target, object[] args)
        {
            if (room == null)
            {
                Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
                return;
            }
            bool toLocal = target == RpcTarget.All || target == RpcTarget.AllBuffered || target == RpcTarget.AllViaServer
                || target == RpcTarget.AllBufferedViaServer || (target == RpcTarget.MasterClient && IsMasterClient);
            if (!toLocal)
                return;
            PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, Time, view);
            bool viaServer = target == RpcTarget.AllViaServer || target == RpcTarget.AllBufferedViaServer;
            if (viaServer && !room.offline)
                Deliver(room, () => view.Execute(methodName, args, info));
            else
                view.Execute(methodName, args, info);
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (room == null)
            {
                Debug.LogWarning("RaiseEvent(" + eventCode + ") failed. Your event is not being sent! Check if your are in a Room");
                return false;
            }
            ReceiverGroup receivers = raiseEventOptions != null ? raiseEventOptions.Receivers : ReceiverGroup.Others;
            if (receivers == ReceiverGroup.All || (receivers == ReceiverGroup.MasterClient && IsMasterClient))
            {
                EventData data = new EventData { Code = eventCode, CustomData = eventContent, Sender = localPlayer.ActorNumber };
                if (room.offline)
                    client.Receive(data);
                else
                    Deliver(room, () => client.Receive(data));
            }
            return true;
        }

        // offline (or outside a room) the properties change at once; online the server applies them next frame
        internal static bool SetProperties(Room owner, Player player, Hashtable properties, Hashtable expected)
        {
            if (properties == null || properties.Count == 0)
                return false;
            Hashtable changes = new Hashtable(properties);
            if (owner == null || owner.offline)
            {
                if (owner == null && player == null)
                    return false;
                if (Apply(player != null ? player.CustomProperties : owner.CustomProperties, changes, expected) && player != null && owner != null)
                    Callback(t => t.OnPlayerPropertiesUpdate(player, changes));
                return true;
            }
            Deliver(owner, () =>
            {
                if (Apply(player != null ? player.CustomProperties : owner.CustomProperties, changes, expected) && player != null && room == owner)
                    Callback(t => t.OnPlayerPropertiesUpdate(player, changes));
            }, true);
            return true;
        }

        internal static bool Apply(Hashtable target, Hashtable changes, Hashtable expected)
        {
            if (expected != null && expected.Any(e => !Equals(target[e.Key], e.Value)))
                return false;
            foreach (var change in changes)
            {
                if (change.Value == null)
                    target.Remove(change.Key);
                else
                    target[change.Key] = change.Value;
            }
            return true;
        }

        // runs next frame if the local client is still in that room (always, for the server's own part)
        internal static void Deliver(Room to, Action action, bool serverSide = false)
        {
            PhotonServer.Post(() =>
            {
                if (serverSide || room == to)
                    action();
            });
        }

        internal static bool IsOnline => connected || connecting;

        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            if (!targets.Contains(target))
                targets.Add(target);
        }

        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) => targets.Remove(target);

        internal static void Callback(Action<MonoBehaviourPunCallbacks> call)
        {
            foreach (MonoBehaviourPunCallbacks target in targets.ToList())
            {
                if (target != null && targets.Contains(target))
                    call(target);
            }
        }
    }
}
