// Stand-in for Photon Realtime: Player, Room (shared with the in-process PhotonServer), RoomOptions, TypedLobby,
// DisconnectCause, regions, RaiseEventOptions, the LoadBalancingClient. Not here: lobbies, web flags, authentication.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        internal Room room;

        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; set; } = "";
        public Hashtable CustomProperties { get; } = new Hashtable();

        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
        {
            return PhotonNetwork.SetProperties(room, this, propertiesToSet, expectedValues);
        }
    }

    public class Room
    {
        internal readonly List<Player> players = new List<Player>();
        internal readonly bool offline;
        internal int nextActorNumber = 1;
        internal int masterClientId;

        internal Room(string name, RoomOptions options, bool offline)
        {
            Name = name;
            MaxPlayers = options != null ? options.MaxPlayers : 0;
            this.offline = offline;
        }

        public string Name { get; }
        public bool IsOpen { get; set; } = true;
        public int MaxPlayers { get; }
        public int PlayerCount => players.Count;
        public Hashtable CustomProperties { get; } = new Hashtable();

        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null)
        {
            return PhotonNetwork.SetProperties(this, null, propertiesToSet, expectedValues);
        }

        internal void Add(Player player)
        {
            player.ActorNumber = nextActorNumber++;
            player.room = this;
            players.Add(player);
            if (players.Count == 1)
                masterClientId = player.ActorNumber;
        }

        // the master client passes to the lowest actor number left
        internal void Remove(Player player)
        {
            players.Remove(player);
            player.room = null;
            if (masterClientId == player.ActorNumber)
                masterClientId = players.Count > 0 ? players.Min(p => p.ActorNumber) : 0;
        }
    }

    public class RoomOptions
    {
        /// <summary>
        /// Only MaxPlayers is kept here, while Photon's RoomOptions also has IsOpen, IsVisible,
        /// PlayerTtl and other settings.
        /// </summary>
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    /// <summary>
    /// Only five causes here, while Photon Realtime's DisconnectCause has more, such as
    /// ClientTimeout and MaxCcuReached.
    /// </summary>
    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        ServerTimeout,
        InvalidRegion,
        DisconnectByClientLogic
    }

    public class Region
    {
        public string Code;
        public int Ping;
    }

    public class RegionHandler
    {
        public List<Region> EnabledRegions = new List<Region>();
        /// <summary>
        /// The best region is just the lowest ping in the fixed region table, and nothing is
        /// pinged, unlike Photon, which pings each region.
        /// </summary>
        public Region BestRegion => EnabledRegions.OrderBy(r => r.Ping).FirstOrDefault();

        // "best;ping;code;code;..." as PUN keeps it in BestRegionSummaryInPreferences
        public string SummaryToCache =>
            BestRegion == null ? null : BestRegion.Code + ";" + BestRegion.Ping + ";" + string.Join(";", EnabledRegions.Select(r => r.Code));
    }

    /// <summary>
    /// Unlike Photon Realtime, this stub has no MasterClient receiver group.
    /// </summary>
    public enum ReceiverGroup
    {
        Others,
        All
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public class AppSettings
    {
        public string AppIdRealtime = "";
        public string FixedRegion = "";
    }

    public class LoadBalancingClient
    {
        public event Action<EventData> EventReceived;
        public string AppId { get; set; } = "";
        public bool IsUsingNameServer { get; set; }

        // asks the name server for its regions: BestRegionSummaryInPreferences, then OnRegionListReceived, next frame
        public bool ConnectToNameServer()
        {
            IsUsingNameServer = true;
            PhotonServer.Post(() =>
            {
                if (!PhotonServer.Available)
                {
                    IsUsingNameServer = false;
                    PhotonNetwork.Callback(t => t.OnDisconnected(DisconnectCause.ExceptionOnConnect));
                    return;
                }
                RegionHandler regions = PhotonServer.RegionList();
                PhotonNetwork.BestRegionSummaryInPreferences = regions.SummaryToCache;
                PhotonNetwork.Callback(t => t.OnRegionListReceived(regions));
            });
            return true;
        }

        internal void Receive(EventData data) => EventReceived?.Invoke(data);
    }
}
