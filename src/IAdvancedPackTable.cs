/*
 * Defines the add-in's entry contract and a base implementation. Initialize stores the host,
 * resolves the MapBasic application for the add-in name, registers the pack URI scheme, and then
 * creates the event source from both. Unload does nothing here and is meant to be overridden.
 */
using System;
using MapInfo.Events;
using MapInfo.Types;

namespace MapInfo.MiPro.Samples.AdvancedPackTableAddIn
{
    public interface IAdvancedPackTable
    {
        IMapBasicApplication CurrentInstance { get; set; }
        void Initialize(IMapInfoPro app, string addInName);
        void Unload();
    }

    /// <summary>
    ///     Defines the entry point provided by the Add-In for MapInfo Pro.
    /// </summary>
    public class AdvancedPackTableBase : IAdvancedPackTable
    {
        protected IMapInfoPro  MapInfoApplication;
        protected IMapInfoEvents MapInfoEvent;

        public IMapBasicApplication CurrentInstance { get; set; }

        public virtual void Initialize(IMapInfoPro app, string addInName)
        {
            MapInfoApplication = app;
            CurrentInstance = MapInfoApplication.GetMapBasicApplication(addInName);

            //// Allows the Uri to use the PACK:URI format
            UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);

            // This call needs CurrentInstance, so it must follow the lookup above.
            MapInfoEvent = MapInfoEvents.InitializeEvents(app, CurrentInstance);
        }

        public virtual void Unload()
        {
        }
    }
}
