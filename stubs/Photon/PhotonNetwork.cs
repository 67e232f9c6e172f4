// Stand-in for PUN 2's PhotonNetwork: offline mode, connecting to the in-process PhotonServer, matchmaking, properties,
// Instantiate, RPCs, RaiseEvent (its code only), LoadLevel, time; online answers come next frame. Not here: lobbies,
// Destroy, reconnects, pausing messages during a level load, destroying our own objects on leaving a room (the next
// scene load does).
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
        static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static bool offlineMode, connecting, connected, joining;
        static int session;     // counts connections; answers meant for an older one are dropped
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
            offlineMode = connecting = connected = joining = AutomaticallySyncScene = false;
            session++;
            region = null;
            room = null;
            localPlayer = new Player();
            client = new LoadBalancingClient();
            settings = new ServerSettings();
        }

        public static bool AutomaticallySyncScene { get; set; }
        public static LoadBalancingClient NetworkingClient => client;
        public static ServerSettings PhotonServerSettings => settings;
        public static Player LocalPlayer => localPlayer;
        public static Room CurrentRoom => room;
        public static bool InRoom => room != null;
        public static bool IsConnected => offlineMode || IsOnline;     // true while connecting too, as PUN's
        public static bool IsMasterClient => offlineMode || (room != null && room.masterClientId == localPlayer.ActorNumber);
        public static Player[] PlayerList => room != null ? room.players.OrderBy(p => p.ActorNumber).ToArray() : new Player[0];
        public static string CloudRegion => connected ? region : null;
        /// <summary>
        /// Uses local unscaled time here; PUN's Time is the server's clock, shared by the clients
        /// in a room.
        /// </summary>
        public static double Time => UnityEngine.Time.unscaledTime;
        public static int GetPing() => connected ? PhotonServer.Ping(region) : 0;
        internal static bool IsOnline => connected || connecting;

        // kept in PlayerPrefs as PUN does: "best;ping;region;region;..."
        public static string BestRegionSummaryInPreferences
        {
            get { return PlayerPrefs.GetString("PUNCloudBestRegion", ""); }
            set { PlayerPrefs.SetString("PUNCloudBestRegion", value ?? ""); }
        }

        public static bool OfflineMode
        {
            get { return offlineMode; }
            set
            {
                if (value == offlineMode)
                    return;
                if (value && IsOnline)
                {
                    Debug.LogError("OfflineMode stays off: the client is connected or connecting");
                    return;
                }
                if (!value)
                    LeaveRoom();
                offlineMode = value;
                if (value)
                    Callback(t => t.OnConnectedToMaster());
            }
        }

        public static bool ConnectUsingSettings()
        {
            if (IsOnline)
            {
                Debug.LogWarning("ConnectUsingSettings: already connected or connecting");
                return false;
            }
            OfflineMode = false;
            connecting = true;
            int current = ++session;
            string fixedRegion = settings.AppSettings.FixedRegion;
            PhotonServer.Post(() =>
            {
                if (current != session)
                    return;
                connecting = false;
                DisconnectCause cause = PhotonServer.Connect(fixedRegion, out region);
                connected = cause == DisconnectCause.None;
                if (connected)
                    Callback(t => t.OnConnectedToMaster());
                else
                    Callback(t => t.OnDisconnected(cause));
            });
            return true;
        }

        public static void Disconnect()
        {
            if (offlineMode)
            {
                OfflineMode = false;
                Callback(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            }
            else if (IsOnline)
            {
                Drop(DisconnectCause.DisconnectByClientLogic);
            }
        }

        // the connection ends now (leaving the room); OnDisconnected comes next frame
        internal static void Drop(DisconnectCause cause)
        {
            LeaveRoom();
            connected = connecting = joining = false;
            session++;
            PhotonServer.Post(() => Callback(t => t.OnDisconnected(cause)));
        }

        public static bool JoinRandomRoom() => Matchmake("JoinRandomRoom", null, null, true, false);

        public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
            Matchmake("CreateRoom", roomName, roomOptions, false, true);

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
            Matchmake("JoinOrCreateRoom", roomName, roomOptions, true, true);

        static bool Matchmake(string operation, string roomName, RoomOptions options, bool join, bool create)
        {
            if (offlineMode ? room != null : !connected || room != null || joining)
            {
                Debug.LogError(operation + ": " + (offlineMode ? "already in the offline room" : "not connected, already in a room or still joining one"));
                return false;
            }
            if (offlineMode)
            {
                Enter(new Room(roomName ?? "offline room", options, true), true);
                return true;
            }
            int current = session;
            joining = true;
            PhotonServer.Post(() =>
            {
                if (current != session)
                    return;
                joining = false;
                Room found = !join ? null : roomName == null ? PhotonServer.FindRandomRoom() : PhotonServer.FindRoom(roomName);
                short code = 0;
                string refusal = found != null ? PhotonServer.Refusal(found, out code) : null;
                // When the named room already exists and joining is not allowed, as with
                // CreateRoom, this stub only logs a warning and calls no callback; PUN calls
                // OnCreateRoomFailed.
                if (found == null && !create)
                    Callback(t => t.OnJoinRandomFailed(PhotonServer.NoRandomMatchFound, "No match found"));
                else if (refusal != null)
                    Callback(t => t.OnJoinRoomFailed(code, refusal));
                else if (found != null)
                    Enter(found, false);
                else if (roomName != null && PhotonServer.FindRoom(roomName) != null)
                    Debug.LogWarning("CreateRoom: there is a room named " + roomName + " already");
                else
                    Enter(PhotonServer.CreateRoom(roomName, options), true);
            });
            return true;
        }

        static void Enter(Room joined, bool created)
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
            PhotonServer.Leave(room, localPlayer);
            room = null;
            localPlayer.ActorNumber = -1;
            localPlayer.CustomProperties.Remove(PlayerNumbering.RoomPlayerIndexedProp);
        }

        // the other players (only data here) would follow through AutomaticallySyncScene
        public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

        /// <summary>
        /// group is ignored here; in PUN it sets the interest group of the new object's
        /// PhotonViews.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            if (room != null)
                return Spawn(prefabName, position, rotation, localPlayer.ActorNumber, null);
            Debug.LogError("Instantiate " + prefabName + ": not in a room");
            return null;
        }

        // instantiates a Resources prefab inactive, gives its views their ids and owner, then activates it (as PUN's pool)
        internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int actorNr, int[] viewIds)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null || prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
            {
                Debug.LogError("PhotonNetwork.Instantiate: no prefab with a PhotonView in Resources at \"" + prefabName + "\"");
                return null;
            }
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
            prefab.SetActive(wasActive);
            PhotonView[] views = instance.GetComponentsInChildren<PhotonView>(true);
            for (int i = 0; i < views.Length; i++)
                views[i].Register(viewIds != null ? viewIds[i] : PhotonView.AllocateId(actorNr), actorNr);
            instance.SetActive(wasActive);
            return instance;
        }

        /// <summary>
        /// Every target except Others runs the method on this client, MasterClient included even
        /// when this client is not the master; in PUN, that target runs it only on the master
        /// client.
        /// </summary>
        internal static void Rpc(PhotonView view, string methodName, RpcTarget target, object[] args)
        {
            if (room == null)
            {
                Debug.LogWarning("RPC " + methodName + " not sent: not in a room");
                return;
            }
            if (target == RpcTarget.Others)
                return;
            PhotonMessageInfo info = new PhotonMessageInfo(Time);
            if (target == RpcTarget.AllViaServer && !room.offline)
                Deliver(room, () => view.Execute(methodName, args, info));
            else
                view.Execute(methodName, args, info);
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (room == null)
            {
                Debug.LogWarning("RaiseEvent " + eventCode + " not sent: not in a room");
                return false;
            }
            ReceiverGroup receivers = raiseEventOptions != null ? raiseEventOptions.Receivers : ReceiverGroup.Others;
            if (receivers == ReceiverGroup.Others)
                return true;
            EventData data = new EventData { Code = eventCode };
            if (room.offline)
                client.Receive(data);
            else
                Deliver(room, () => client.Receive(data));
            return true;
        }

        // offline (or outside a room) the properties change at once; online the server applies them next frame
        internal static bool SetProperties(Room owner, Player player, Hashtable properties, Hashtable expected)
        {
            if (properties == null || properties.Count == 0 || (owner == null && player == null))
                return false;
            Hashtable changes = new Hashtable(properties);
            Action apply = () =>
            {
                // A room's properties change here without any OnRoomPropertiesUpdate callback,
                // which PUN sends to the room's clients.
                if (Apply(player != null ? player.CustomProperties : owner.CustomProperties, changes, expected) && player != null && owner != null && room == owner)
                    Callback(t => t.OnPlayerPropertiesUpdate(player, changes));
            };
            if (owner == null || owner.offline)
                apply();
            else
                PhotonServer.Post(apply);
            return true;
        }

        // merges changes (a null value removes the key) if every expected value matches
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

        // runs next frame if the local client is still in that room
        internal static void Deliver(Room to, Action action) => PhotonServer.Post(() =>
        {
            if (room == to)
                action();
        });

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
