// Stand-in for the Photon Cloud (name, master and game servers), in-process: regions with pings, rooms, matchmaking,
// and the other players, who are only data acted by the host (the example's `remote` commands). Answers reach the
// local client next frame (Engine.EarlyUpdate). Not here: lobbies, latency beyond a frame, other clients' game code.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonServer
    {
        internal const short GameClosed = 32764, GameFull = 32765, NoRandomMatchFound = 32760;

        static readonly Dictionary<string, int> regions = new Dictionary<string, int>    // region token -> ping in ms
        {
            { "asia", 190 }, { "au", 260 }, { "cae", 95 }, { "eu", 30 }, { "in", 150 }, { "jp", 230 }, { "kr", 220 },
            { "ru", 60 }, { "rue", 110 }, { "sa", 200 }, { "us", 90 }, { "usw", 140 }, { "za", 170 }
        };
        public static bool Available = true;                                 // false: connecting fails
        static readonly List<Room> rooms = new List<Room>();
        static List<Action> queue = new List<Action>();
        static int createdRooms;

        static PhotonServer()
        {
            Engine.EarlyUpdate += Deliver;
            Engine.OnReset += Reset;
        }

        internal static void Init()
        {
        }

        static void Reset()
        {
            rooms.Clear();
            queue.Clear();
            Available = true;
            createdRooms = 0;
            PhotonNetwork.ResetState();
            PhotonView.ResetIds();
            PlayerNumbering.ResetState();
        }

        internal static void Post(Action action) => queue.Add(action);

        static void Deliver()
        {
            List<Action> due = queue;
            queue = new List<Action>();
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static RegionHandler RegionList()
        {
            RegionHandler handler = new RegionHandler();
            handler.EnabledRegions.AddRange(regions.OrderBy(r => r.Key, StringComparer.Ordinal).Select(r => new Region { Code = r.Key, Ping = r.Value }));
            return handler;
        }

        internal static int Ping(string region) => regions.TryGetValue(region ?? "", out int ping) ? ping : 0;

        // the fixed region, or else the best one (kept in BestRegionSummaryInPreferences)
        internal static DisconnectCause Connect(string fixedRegion, out string region)
        {
            RegionHandler handler = RegionList();
            region = string.IsNullOrEmpty(fixedRegion) ? handler.BestRegion?.Code : fixedRegion;
            if (!Available)
                return DisconnectCause.ExceptionOnConnect;
            if (region == null || !regions.ContainsKey(region))
                return DisconnectCause.InvalidRegion;
            if (string.IsNullOrEmpty(fixedRegion))
                PhotonNetwork.BestRegionSummaryInPreferences = handler.SummaryToCache;
            return DisconnectCause.None;
        }

        internal static Room FindRoom(string name) => rooms.FirstOrDefault(r => r.Name == name);
        internal static Room FindRandomRoom() => rooms.FirstOrDefault(r => Refusal(r, out short code) == null);

        internal static string Refusal(Room room, out short code)
        {
            bool full = room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers;
            code = !room.IsOpen ? GameClosed : full ? GameFull : (short)0;
            return !room.IsOpen ? "Game closed" : full ? "Game full" : null;
        }

        internal static Room CreateRoom(string name, RoomOptions options)
        {
            Room room = new Room(name ?? new Guid(++createdRooms, 0, 0, new byte[8]).ToString(), options, false);
            rooms.Add(room);
            return room;
        }

        internal static void Leave(Room room, Player player)
        {
            room.Remove(player);
            if (room.PlayerCount == 0)
                rooms.Remove(room);
        }

        // ---- host-facing: the other players. Their actions change the server at once; the local client hears next frame.

        public static Player FindRemote(string nickName) =>
            rooms.SelectMany(r => r.players).FirstOrDefault(p => p != PhotonNetwork.LocalPlayer && p.NickName == nickName);

        static Player Remote(string nickName, string action)
        {
            Player player = FindRemote(nickName);
            if (player == null)
                Debug.Log("PhotonServer: " + nickName + " cannot " + action + ": in no room");
            return player;
        }

        // joins the local client's online room (or the named one, made if missing) with these properties and the
        // lowest free player number, as its own PlayerNumbering would take; null (and a log line) when refused
        public static Player RemoteJoin(string nickName, Hashtable properties = null, string roomName = null, int maxPlayers = 4)
        {
            Room room = roomName != null ? FindRoom(roomName) : PhotonNetwork.CurrentRoom;
            string refusal = FindRemote(nickName) != null ? "already in a room"
                : roomName == null && (room == null || room.offline) ? "the local client is in no online room"
                : room != null ? Refusal(room, out short code) : null;
            if (refusal != null)
            {
                Debug.Log("PhotonServer: " + nickName + " cannot join: " + refusal);
                return null;
            }
            room = room ?? CreateRoom(roomName, new RoomOptions { MaxPlayers = maxPlayers });
            Player player = new Player { NickName = nickName };
            if (properties != null)
                PhotonNetwork.Apply(player.CustomProperties, new Hashtable(properties), null);
            player.CustomProperties[PlayerNumbering.RoomPlayerIndexedProp] = PlayerNumbering.LowestFreeNumber(room);
            room.Add(player);
            PhotonNetwork.Deliver(room, () => PhotonNetwork.Callback(t => t.OnPlayerEnteredRoom(player)));
            return player;
        }

        public static void RemoteSetProperties(string nickName, Hashtable properties)
        {
            Player player = Remote(nickName, "set properties");
            Hashtable changes = new Hashtable(properties);
            if (player != null && PhotonNetwork.Apply(player.CustomProperties, changes, null))
                PhotonNetwork.Deliver(player.room, () => PhotonNetwork.Callback(t => t.OnPlayerPropertiesUpdate(player, changes)));
        }

        // its PhotonNetwork.Instantiate: owned by it, the object appears next frame; returns the (root) view id or 0
        public static int RemoteInstantiate(string nickName, string prefabName, Vector3 position, Quaternion rotation)
        {
            Player player = Remote(nickName, "instantiate");
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            int count = prefab != null ? prefab.GetComponentsInChildren<PhotonView>(true).Length : 0;
            if (player != null && count == 0)
                Debug.LogError("PhotonNetwork.Instantiate: no prefab with a PhotonView in Resources at \"" + prefabName + "\"");
            if (player == null || count == 0)
                return 0;
            int[] viewIds = Enumerable.Range(0, count).Select(i => PhotonView.AllocateId(player.ActorNumber)).ToArray();
            PhotonNetwork.Deliver(player.room, () => PhotonNetwork.Spawn(prefabName, position, rotation, player.ActorNumber, viewIds));
            return viewIds[0];
        }

        // an RPC it sent, run on the local copy of the view
        public static void RemoteRpc(string nickName, int viewId, string methodName, params object[] args)
        {
            Player player = Remote(nickName, "send " + methodName);
            double sent = PhotonNetwork.Time;
            if (player != null)
                PhotonNetwork.Deliver(player.room, () =>
                {
                    PhotonView view = PhotonView.Find(viewId);
                    if (view == null)
                        Debug.LogWarning("RPC " + methodName + " from " + nickName + " lost: no view " + viewId + " here");
                    else
                        view.Execute(methodName, args, new PhotonMessageInfo(sent));
                });
        }

        // the master client passes on; its objects are destroyed after OnPlayerLeftRoom, what it owned goes to the room
        public static void RemoteLeave(string nickName)
        {
            Player player = Remote(nickName, "leave");
            if (player == null)
                return;
            Room room = player.room;
            Leave(room, player);
            PhotonNetwork.Deliver(room, () =>
            {
                PhotonNetwork.Callback(t => t.OnPlayerLeftRoom(player));
                PhotonView.ActorLeft(player.ActorNumber);
            });
        }

        // the connection to the local client breaks: OnDisconnected(ServerTimeout) next frame
        public static void DropClient()
        {
            if (PhotonNetwork.IsOnline)
                PhotonNetwork.Drop(DisconnectCause.ServerTimeout);
        }
    }
}
