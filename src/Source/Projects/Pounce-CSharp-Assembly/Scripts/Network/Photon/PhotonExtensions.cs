/*
 * Extension methods that wrap one name/value pair in a Photon Hashtable and send it with
 * SetCustomProperties, for rooms and for players. The overloads taking oldValue also pass an
 * expected-properties table. Photon then applies the change only if the server still holds
 * oldValue for that key, making the update a check-and-set.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Photon.Pun.UtilityScripts;

public static class PhotonExtensions
{
    public static void SetCustomProperty(this Room room, string propName, object value)
    {
        ExitGames.Client.Photon.Hashtable prop = new ExitGames.Client.Photon.Hashtable();
        prop.Add(propName, value);

        room.SetCustomProperties(prop);
    }

    public static void SetCustomProperty(this Room room, string propName, object value, object oldValue)
    {
        ExitGames.Client.Photon.Hashtable prop = new ExitGames.Client.Photon.Hashtable();
        prop.Add(propName, value);

        ExitGames.Client.Photon.Hashtable oldProp = new ExitGames.Client.Photon.Hashtable();
        oldProp.Add(propName, oldValue);

        // The second table holds the expected current value; if another client changed it first,
        // this update is not applied.
        room.SetCustomProperties(prop, oldProp);
    }



    public static void SetCustomProperty(this Photon.Realtime.Player player, string propName, object value)
    {
        ExitGames.Client.Photon.Hashtable prop = new ExitGames.Client.Photon.Hashtable();
        prop.Add(propName, value);

        player.SetCustomProperties(prop);
    }

    public static void SetCustomProperty(this Photon.Realtime.Player player, string propName, object value, object oldValue)
    {
        ExitGames.Client.Photon.Hashtable prop = new ExitGames.Client.Photon.Hashtable();
        prop.Add(propName, value);

        ExitGames.Client.Photon.Hashtable oldProp = new ExitGames.Client.Photon.Hashtable();
        oldProp.Add(propName, oldValue);

        // Same check-and-set as the room overload, applied to one player's properties.
        player.SetCustomProperties(prop, oldProp);
    }
}
