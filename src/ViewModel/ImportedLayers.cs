/*
 * Holds the layers imported into the current document in a shared observable list, each item
 * wrapping a native layer data object. Changes to visibility and dynamic status are pushed to the
 * native map data, but only in model space; elsewhere an error is shown and the value stays as it
 * is.
 */
using ZwGeoManaged;
using System.Collections.ObjectModel;

namespace BelbeRio.ViewModel
{
    public class ImportedLayers
    {
        /// <summary>
        /// One static list shared by every user, so the UI can bind to it directly.
        /// </summary>
        public static ObservableCollection<ImportedLayerInfo> CurrDocLayerInfoList
        {
            get
            {
                return _currDocLayerInfoList;
            }
        }

        private static ObservableCollection<ImportedLayerInfo> _currDocLayerInfoList =
            new ObservableCollection<ImportedLayerInfo>();
        private static bool _inited = false;
    }

    public class ImportedLayerInfo:GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Both flags are read once from the native layer here; later reads return these cached
        /// values.
        /// </summary>
        public ImportedLayerInfo(string layerName, ZwOWSManagedLayerData layerData)
        {
            LayerName = layerName;
            LayerData = layerData;
            _visibility = layerData.GetLayerShowStatus();
            _isDynamic = layerData.GetLayerDynamicStatus();
        }

        public string LayerName { get; }

        public ZwOWSManagedLayerData LayerData { get; }

        public bool Visibility
        {
            get => _visibility;
            set
            {
                // Compares with the live native status rather than the cached field, so a value
                // the layer already has causes no work.
                if (value == LayerData.GetLayerShowStatus())
                    return;
                if (!ZwGeoCmdsUtilManaged.IsInModelSpace())
                {
                    WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_MODELSPACE_LOCALNAME);
                    return;
                }
                // The cached value is set and the change raised before the native layer is
                // updated.
                Set(ref _visibility, value);
                ZwOWSManagedMapData.SetLayerShowStatus(LayerData, Visibility);
            }
        }

        public bool IsDynamic
        {
            get => _isDynamic;
            set
            {
                // Uses the same rules as Visibility: compare with the live status, require model
                // space, then write to the native layer.
                if (value == LayerData.GetLayerDynamicStatus())
                    return;
                if (!ZwGeoCmdsUtilManaged.IsInModelSpace())
                {
                    WindowManager.ErrorMessageWindow(Properties.BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_MODELSPACE_LOCALNAME);
                    return;
                }
                Set(ref _isDynamic, value);
                ZwOWSManagedMapData.SetLayerDynamicStatus(LayerData, IsDynamic);
            }
        }

        private bool _visibility;
        private bool _isDynamic;
    }
}
