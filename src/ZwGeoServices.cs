/*
 * Creates and caches the two dockable palette sets, the map catalogue and the map contents panel,
 * each hosting a WPF view inside a WinForms ElementHost. The Create methods build a set on first
 * call and return the cached one on every later call, and the static properties expose it. Each
 * set forwards its Show and Hide transitions to ZwGeoCmdsUtilManaged as 1 or 0. The Get...Wnd
 * methods give callers the native window handle, or IntPtr.Zero when the corresponding Create
 * method has not run yet.
 */
using System;
using ZwSoft.ZwCAD.Windows;

namespace BelbeRio
{
    public static class ZwGeoServices
    {
        /// <summary>
        /// Null until CreateMapCataloguePaletteSet runs; only this class can assign it.
        /// </summary>
        public static PaletteSet MapCataloguePaletteSet
        {
            get;
            private set;
        }
        public static PaletteSet MapContentPaletteSet
        {
            get;
            private set;
        }

        /// <summary>
        /// Lazy creation: the first call configures the set and attaches the state handler, and
        /// later calls skip all of that, so the handler is never added twice.
        /// </summary>
        public static PaletteSet CreateMapCataloguePaletteSet()
        {
            if (null == MapCataloguePaletteSet)
            {
                // The title and the light and dark icon pairs come from the BelbeRioRes resources.
                // The large icon properties reuse the same images as the small ones.
                MapCataloguePaletteSet = new PaletteSet(Properties.BelbeRioRes.IDS_MAPCATALOGUE_TITLE_LOCALNAME);
                {
                    MapCataloguePaletteSet.LightThemedIcon = Properties.BelbeRioRes.GeoMap_MCPanel_MapLink_Light;
                    MapCataloguePaletteSet.LargeLightThemedIcon = Properties.BelbeRioRes.GeoMap_MCPanel_MapLink_Light;
                    MapCataloguePaletteSet.DarkThemedIcon = Properties.BelbeRioRes.GeoMap_MCPanel_MapLink;
                    MapCataloguePaletteSet.LargeDarkThemedIcon = Properties.BelbeRioRes.GeoMap_MCPanel_MapLink;

                    var _Palette = new View.GISLinkManagePalette();
                    {
                        // The view model is a shared singleton instance, so the palette displays
                        // that global state and not a fresh copy.
                        _Palette.DataContext = ViewModel.GISLinkManagePalette.GISLinkManagePaletteVM.Instance;
                    }
                    // ElementHost is the bridge that lets the WPF control sit inside the
                    // PaletteSet. AutoSize makes it follow the size of its child.
                    var _ElementHost = new System.Windows.Forms.Integration.ElementHost()
                    {
                        AutoSize = true,
                        Child = _Palette
                    };
                    // The palette is added under the name "host" as the set's single tab.
                    MapCataloguePaletteSet.Add("host", _ElementHost);

                    MapCataloguePaletteSet.Dock = DockSides.Left;

                    MapCataloguePaletteSet.MinimumSize = new System.Drawing.Size(200, 250);

                    // The handler reacts only to Hide (sends 0) and Show (sends 1); every other
                    // StateEventIndex value is ignored.
                    MapCataloguePaletteSet.StateChanged += new PaletteSetStateEventHandler
                    (
                        (obj, sender) =>
                        {
                            var states = sender.NewState;

                            if (states == StateEventIndex.Hide)
                            {
                                ZwGeoManaged.ZwGeoCmdsUtilManaged.SetMCTState(0);
                            }
                            else if (states == StateEventIndex.Show)
                            {
                                ZwGeoManaged.ZwGeoCmdsUtilManaged.SetMCTState(1);
                            }
                        }

                    );
                }
            }
            return MapCataloguePaletteSet;
        }

        /// <summary>
        /// Follows the same lazy pattern as CreateMapCataloguePaletteSet but with its own
        /// resources, view, view model, top docking and a smaller minimum size of 150 by 200.
        /// </summary>
        public static PaletteSet CreateMapContentPaletteSet()
        {
            if (null == MapContentPaletteSet)
            {
                MapContentPaletteSet = new PaletteSet(Properties.BelbeRioRes.IDS_GEOCONTENT_TITLE_LOCALNAME);
                {
                    MapContentPaletteSet.LightThemedIcon = Properties.BelbeRioRes.ZWRC_GEO_MAPCONTENTS_LIGHT;
                    MapContentPaletteSet.LargeLightThemedIcon = Properties.BelbeRioRes.ZWRC_GEO_MAPCONTENTS_LIGHT;
                    MapContentPaletteSet.DarkThemedIcon = Properties.BelbeRioRes.ZWRC_GEO_MAPCONTENTS;
                    MapContentPaletteSet.LargeDarkThemedIcon = Properties.BelbeRioRes.ZWRC_GEO_MAPCONTENTS;

                    var _Palette = new View.GISContentManagePalette();
                    {
                        _Palette.DataContext = ViewModel.GISContentManagePalette.GISContentManagePaletteVM.Instance;
                    }
                    var _ElementHost = new System.Windows.Forms.Integration.ElementHost()
                    {
                        AutoSize = true,
                        Child = _Palette
                    };
                    MapContentPaletteSet.Add("host", _ElementHost);

                    MapContentPaletteSet.Dock = DockSides.Top;

                    MapContentPaletteSet.MinimumSize = new System.Drawing.Size(150, 200);

                    // Reports visibility through SetMCTTState rather than SetMCTState, so the two
                    // palettes keep separate state.
                    MapContentPaletteSet.StateChanged += new PaletteSetStateEventHandler
                    (
                        (obj, sender) =>
                        {
                            var states = sender.NewState;

                            if (states == StateEventIndex.Hide)
                            {
                                ZwGeoManaged.ZwGeoCmdsUtilManaged.SetMCTTState(0);
                            }
                            else if (states == StateEventIndex.Show)
                            {
                                ZwGeoManaged.ZwGeoCmdsUtilManaged.SetMCTTState(1);
                            }
                        }

                    );
                }
            }
            return MapContentPaletteSet;
        }

        /// <summary>
        /// Callers must treat IntPtr.Zero as meaning the palette was never created.
        /// </summary>
        public static IntPtr GetMapCataloguePaletteSetWnd()
        {
            if (null != MapCataloguePaletteSet)
            {
                //和ui通信的方式
                return MapCataloguePaletteSet.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Like the catalogue getter, this reads the Handle only after CreateMapContentPaletteSet
        /// has assigned the set.
        /// </summary>
        public static IntPtr GetMapContentsPaletteSetWnd()
        {
            if (null != MapContentPaletteSet)
            {
                //和ui通信的方式
                return MapContentPaletteSet.Handle;
            }
            return IntPtr.Zero;
        }
    }
}
