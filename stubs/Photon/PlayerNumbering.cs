// Stand-in for PUN 2's PlayerNumbering utility: gives the local player the lowest free number in its room (player
// property "pNr") and raises OnPlayerNumberingChanged when numbers change or it starts in a room; GetPlayerNumber().
// Not here: SortedPlayers, dontDestroyOnLoad, renumbering on clashes (other players take a number as they join).
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;

namespace Photon.Pun.UtilityScripts
{
    public class PlayerNumbering : MonoBehaviourPunCallbacks
    {
        public const string RoomPlayerIndexedProp = "pNr";

        public static event Action OnPlayerNumberingChanged;

        [NonSerialized] string numbering;   // "actor=number;..." when last raised

        internal static void ResetState() => OnPlayerNumberingChanged = null;

        internal static int LowestFreeNumber(Room room)
        {
            HashSet<int> used = new HashSet<int>(room.players.Select(p => p.GetPlayerNumber()));
            int number = 0;
            while (used.Contains(number))
                number++;
            return number;
        }

        void Start()
        {
            if (PhotonNetwork.InRoom)
                Refresh(true);
        }

        public override void OnJoinedRoom() => Refresh(false);
        public override void OnPlayerEnteredRoom(Player newPlayer) => Refresh(false);
        public override void OnPlayerLeftRoom(Player otherPlayer) => Refresh(false);

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            if (changedProps.ContainsKey(RoomPlayerIndexedProp))
                Refresh(false);
        }

        void Refresh(bool raise)
        {
            Room room = PhotonNetwork.CurrentRoom;
            if (room == null)
                return;
            Player local = PhotonNetwork.LocalPlayer;
            if (local.GetPlayerNumber() < 0)
            {
                // taken at once, so that a player joining meanwhile does not take it too; the others hear of it as an update
                int number = LowestFreeNumber(room);
                local.CustomProperties[RoomPlayerIndexedProp] = number;
                local.SetCustomProperties(new Hashtable { { RoomPlayerIndexedProp, number } });
            }
            string now = string.Join(";", PhotonNetwork.PlayerList.Select(p => p.ActorNumber + "=" + p.GetPlayerNumber()));
            if (raise || now != numbering)
            {
                numbering = now;
                OnPlayerNumberingChanged?.Invoke();
            }
        }
    }

    public static class PlayerNumberingExtensions
    {
        public static int GetPlayerNumber(this Player player)
        {
            object number = player != null ? player.CustomProperties[PlayerNumbering.RoomPlayerIndexedProp] : null;
            return number is int n ? n : -1;
        }
    }
}
