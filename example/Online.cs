// The example's `remote` commands: other online players, acted through the Photon stand-in's server.
namespace Pounce.Example
{
    static class Online
    {
        public static void Remote(string name, string action)
        {
        }
    }
}
