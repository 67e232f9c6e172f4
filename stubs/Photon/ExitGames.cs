// Stand-in for ExitGames.Client.Photon (Photon's client library): Hashtable, EventData (its code only), SendOptions.
// Not here: serialization, the protocol, peers; SendOptions change nothing.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(IDictionary<object, object> other) : base(other)
        {
        }

        // a missing key reads as null (GetPlayerNumber and expected values count on it)
        public new object this[object key]
        {
            get { return ContainsKey(key) ? base[key] : null; }
            set { base[key] = value; }
        }
    }

    public class EventData
    {
        public byte Code;
    }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions();
    }
}
