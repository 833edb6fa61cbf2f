// Stand-in for the host program's add-in events, namespace MapInfo.Events. No registry serves
// the real API.
using System;
using MapInfo.Types;

namespace MapInfo.Events
{
    public interface IMapInfoEvents
    {
        event EventHandler<IMapInfoControl> HelpExecuted;
    }

    public static class MapInfoEvents
    {
        /// <summary>Gives the events of the host stand-in, which raises them itself.</summary>
        public static IMapInfoEvents InitializeEvents(IMapInfoPro app, IMapBasicApplication application)
        {
            return (IMapInfoEvents)app;
        }
    }
}
