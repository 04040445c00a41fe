/*
 * Builds and holds a view-model tree of a map service's layers, with one LayerTreeRoot per service
 * and one LayerTreeNode per layer beneath it. Expanding a root for the first time starts a
 * background load. The load reads the service's saved settings by PersistentSaveKey, requests the
 * service metadata, and then, on the UI thread, rebuilds ChildLayerList by walking the metadata's
 * layer hierarchy depth first. The loading, failed and succeeded flags drive IsInDefaultState and
 * CanImport, and the Set… methods keep both notified. Each node keeps the shared metadata object
 * and its own layer, and reads title, CRS, style and extents from them on demand.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;
using BelbeRio.Properties;
using BelbeRio.Utility.GIS.OWS;
using ZwGeoManaged;

namespace BelbeRio.ViewModel
{
    // 根目录
    public class LayerTreeRoot : ViewModelBase
    {
        public LayerTreeRoot(string customName, IServicesType type)
        {
            CustomName = customName;
            ServicesType = type;
        }

        private string _customName;
        public string CustomName
        {
            get { return _customName; }
            set { Set(ref _customName, value); }
        }

        public IServicesType ServicesType { get;}

        /// <summary>
        /// LoadChild uses this key to fetch the saved service settings; when the lookup finds
        /// nothing, the load does nothing at all.
        /// </summary>
        public PersistentKey PersistentSaveKey { get; set; }

        /// <summary>
        /// The code here only ever sets IsLoadSucceed to true. SetIsLoading and SetLoadingFail
        /// leave it as it is, so once a load has succeeded, expanding again does not reload.
        /// </summary>
        private bool _isLoadSucceed = false;
        private bool _isExpanded = false;
        private bool _isLoading = false;
        private bool _isLoadFail = false;

        public bool IsExpanded {
            get { return _isExpanded; } 
            set { 
                // Set returns true only when the value actually changes, so assigning true to an
                // already expanded root starts no load. Collapsing and expanding again after a
                // failed or never-started load starts a new attempt.
                if(Set(ref _isExpanded, value))
                {
                    if(IsExpanded && !_isLoadSucceed)
                    {
                        // LoadChildWithSaveData waits for the metadata request on whatever thread
                        // calls it, so the load runs on a thread-pool thread; the UI changes it
                        // makes are sent back through the dispatcher.
                        Task.Run(() => {
                            LoadChild();
                        });
                    }
                }
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            { 
                Set(ref _isLoading, value);
                // IsInDefaultState is computed from this flag, so its change has to be announced
                // by hand.
                RaisePropertyChanged("IsInDefaultState");
            }
        }

        public bool IsLoadFail
        {
            get { return _isLoadFail; }
            set
            { 
                Set(ref _isLoadFail, value);
                RaisePropertyChanged("IsInDefaultState");
            }
        }

        public bool IsLoadSucceed
        {
            get { return _isLoadSucceed; }
            set { Set(ref _isLoadSucceed, value); }
        }

        public bool IsInDefaultState
        {
            get
            {
                // Same expression as CanImport, but notified from the IsLoading and IsLoadFail
                // setters rather than from the Set… methods.
                return !IsLoadFail && !IsLoading;
            }
        }

        /// <summary>
        /// Clearing the fail flag here takes a retry out of the failed state as soon as it starts;
        /// IsLoadSucceed keeps its old value.
        /// </summary>
        public void SetIsLoading()
        {
            IsLoading = true;
            IsLoadFail = false;
            RaisePropertyChanged("CanImport");
        }

        public void SetLoadingFail()
        {
            IsLoadFail = true;
            IsLoading = false;
            RaisePropertyChanged("CanImport");
        }

        public void SetLoadSucceed()
        {
            IsLoading = false;
            IsLoadFail = false;
            IsLoadSucceed = true;
            RaisePropertyChanged("CanImport");
        }

        public bool CanImport
        {
            get { return !IsLoadFail && !IsLoading; }
        }


        public void LoadChildWithSaveData(CustomServicesSaveData saveData)
        {
            // CheckBeginInvokeOnUI runs the action directly when already on the UI thread and
            // queues it there otherwise. Queued actions run in order, so the list is cleared and
            // the loading state shown before either result handler below.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                ChildLayerList.Clear();
                SetIsLoading();
            });
            // The request runs on the calling thread, which is a background thread when the load
            // came from IsExpanded; a null result is treated as a failed load.
            ZwOWSManagedServiceMetadataObtain serviceMetadataObtain = MapLayerInfo.RequestMapData(saveData);

            if (serviceMetadataObtain == null)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    SetLoadingFail();
                });
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The tree is rebuilt inside the UI callback because ChildLayerList is a bound
                    // ObservableCollection; the success state is set only after the nodes are in
                    // place.
                    UpdateChildLayer(serviceMetadataObtain);
                    SetLoadSucceed();
                });
            }
        }

        public void LoadChild()
        {
            CustomServicesSaveData saveData = null;
            // When no saved data exists for the key, nothing is cleared and no flag changes, so
            // the root stays in whatever state it had.
            if (CustomServicesSaver.Get(PersistentSaveKey, out saveData))
            {
                LoadChildWithSaveData(saveData);
            }
            else
            {
                return;
            }
        }

        private ObservableCollection<LayerTreeNode> _childLayerList;
        public ObservableCollection<LayerTreeNode> ChildLayerList
        {
            get
            {
                // Created on first access; SetChildList may later replace this instance with
                // another.
                if (_childLayerList == null)
                {
                    _childLayerList = new ObservableCollection<LayerTreeNode>();
                }
                return _childLayerList;
            }
        }

        private void UpdateChildLayer(ZwOWSManagedServiceMetadataObtain serviceMetadataObtain)
        {
            ChildLayerList.Clear();
            // The service's top layer itself gets no node: its children become the root's direct
            // children.
            ZwOWSManagedLayer rootLayer = serviceMetadataObtain.GetRootLayer();
            generateLayerTree(rootLayer, serviceMetadataObtain, this);
        }

        private static void generateLayerTree(ZwOWSManagedLayer layer, ZwOWSManagedServiceMetadataObtain serviceMetadataObtain, LayerTreeRoot root)
        {
            List<ZwOWSManagedLayer> childList = layer.GetChild();
            // Depth first: each child node receives its whole subtree before it is added to its
            // parent. Example: top layer with children B and C, where B has child D, gives root →
            // [B → [D], C].
            foreach (ZwOWSManagedLayer childLayer in childList)
            {
                ZwOWSManagedLayerData data = serviceMetadataObtain.GetLayerData(childLayer);
                // The root's ServicesType is handed to every node, and each node gets the shared
                // metadata object so it can read its own layer data later.
                LayerTreeNode item = new LayerTreeNode(serviceMetadataObtain, childLayer, root.ServicesType);
                // Resolves to the LayerTreeNode overload below, which repeats the same walk for
                // every lower level.
                generateLayerTree(childLayer, serviceMetadataObtain, item);
                root.AddChild(item);
            }
        }

        private static void generateLayerTree(ZwOWSManagedLayer layer, ZwOWSManagedServiceMetadataObtain serviceMetadataObtain, LayerTreeNode layerInfo)
        {
            List<ZwOWSManagedLayer> childList = layer.GetChild();
            foreach (ZwOWSManagedLayer childLayer in childList)
            {
                ZwOWSManagedLayerData data = serviceMetadataObtain.GetLayerData(childLayer);
                LayerTreeNode item = new LayerTreeNode(serviceMetadataObtain, childLayer, layerInfo.ServicesType);
                generateLayerTree(childLayer, serviceMetadataObtain, item);
                layerInfo.AddChild(item);
            }
        }

        public void SetChildList(IList<LayerTreeNode> childList)
        {
            // Replaces the collection instance instead of refilling the old one, so bindings need
            // the explicit notification to pick up the new list; the items are copied from
            // childList.
            _childLayerList = new ObservableCollection<LayerTreeNode>(childList);
            RaisePropertyChanged("ChildLayerList");
        }

        public void AddChild(LayerTreeNode layerChildInfo)
        {
            ChildLayerList.Add(layerChildInfo);
        }
    }

    /// <summary>
    /// One layer of the service. Every displayed value is read from the metadata object and the
    /// layer on each property access, not cached.
    /// </summary>
    public class LayerTreeNode : ViewModelBase
    {
        private ObservableCollection<LayerTreeNode> _childLayerList;
        private ZwOWSManagedLayer _layer = null;
        private ZwOWSManagedServiceMetadataObtain _serviceMetadataObtain = null;


        public LayerTreeNode(ZwOWSManagedServiceMetadataObtain serviceMetadataObtain,
            ZwOWSManagedLayer layer, IServicesType servicesType)
        {
            _layer = layer;
            _serviceMetadataObtain = serviceMetadataObtain;
            ServicesType = servicesType;
        }

        public IServicesType ServicesType { get; }

        public ZwOWSManagedLayerData GetLayerData()
        {

            // Returns null when the node has no layer or no metadata object; ImportedLayerName
            // passes that null on.
            if (_layer != null && _serviceMetadataObtain != null)
            {
                 return _serviceMetadataObtain.GetLayerData(_layer);
            }
            return null;
        }

        #region LayerInfo

        /// <summary>
        /// LayerName, CRS, StyleName and MapExtents dereference _layer without a check, so they
        /// need a node built with a non-null layer.
        /// </summary>
        public string LayerName
        {
            get { return _layer.GetTitle(); }
        }

        public string ImportedLayerName
        {
            get
            {
                ZwOWSManagedLayerData layer = GetLayerData();
                if (layer != null)
                {
                    return layer.GetLayerTitle();
                }
                return null;
            }
        }

        public string CRS
        {
            get
            {
                string crs = null;
                // GetMapExtents returns the extents and hands back the CRS through the out
                // parameter; only the CRS is kept here.
                _layer.GetMapExtents(out crs);
                return crs;
            }
        }

        public string StyleName
        {
            get { return _layer.GetStyleName(); }
        }

        public string MapExtents
        {
            get {
                string crs = null;
                // Example: extents from (120.5, 30) to (121, 31.25) give "120.5,30,121,31.25".
                ZwSoft.ZwCAD.DatabaseServices.Extents3d extents = _layer.GetMapExtents(out crs);
                // The extents are formatted as "minX,minY,maxX,maxY" with the invariant culture's
                // number format, so the commas only separate the values.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3}", extents.MinPoint.X, extents.MinPoint.Y, extents.MaxPoint.X,  extents.MaxPoint.Y);
            }
        }

        /// <summary>
        /// The detail panel's rows for this layer: name, CRS, style and bounding box.
        /// </summary>
        public ObservableCollection<LayerMetadataInfo> LayerMetadataInfo
        {
            get
            {
                // A new collection is built on each read, so every access queries the layer again.
                return new ObservableCollection<LayerMetadataInfo>
                {
                    new LayerMetadataInfo(BelbeRioRes.IDS_MAPCATALOGUE_NAME_LOCALNAME, LayerName),
                    new LayerMetadataInfo(BelbeRioRes.IDS_MAPCATALOGUE_CRS_LOCALNAME, CRS),
                    new LayerMetadataInfo(BelbeRioRes.IDS_MAPCATALOGUE_STYLE_LOCALNAME, StyleName),
                    new LayerMetadataInfo(BelbeRioRes.IDS_MAPCATALOGUE_BOUNDING_BOX_LOCALNAME, MapExtents)
                };
            }
        }

        #endregion

        public bool IsQueryAble
        {
            get
            {
                // True only for a non-null layer with no sub-layers. This checks the service
                // layer, whereas IsLeaf checks ChildLayerList; the two agree for nodes built by
                // generateLayerTree, which creates one node per sub-layer.
                if (_layer != null && !_layer.GetChild().Any())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 此节点的所有子集
        /// </summary>
        public ObservableCollection<LayerTreeNode> ChildLayerList
        {
            get
            {
                if (_childLayerList == null)
                {
                    _childLayerList = new ObservableCollection<LayerTreeNode>();
                }
                return _childLayerList;
            }
        }

        /// <summary>
        /// 添加子节点
        /// </summary>
        /// <param name="layerChildInfo"></param>
        public void AddChild(LayerTreeNode layerChildInfo)
        {
            ChildLayerList.Add(layerChildInfo);
        }

        /// <summary>
        /// 该节点是否是叶子节点
        /// </summary>
        public bool IsLeaf()
        {
            // Reading ChildLayerList creates the collection if needed, so this never meets null.
            return ChildLayerList.Count == 0;
        }
    }
}
