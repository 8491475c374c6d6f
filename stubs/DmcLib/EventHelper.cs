// Stand-in for DmcLib's EventHelper (private helper library): raises an event if anybody listens.
using System;

namespace DmcLib.Events
{
    public static class EventHelper
    {
        public static void FireEvent(object sender, EventHandler handler)
        {
            handler?.Invoke(sender, EventArgs.Empty);
        }
    }
}
