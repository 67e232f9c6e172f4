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

        // as Photon's: a missing key reads as null
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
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
