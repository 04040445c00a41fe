/*
 * Drives the dialog that lists online map services from a saved configuration, loads each map's
 * layer metadata in the background and adds the chosen layer to the drawing. AddMapWindowVM builds
 * one PlatformMapListData per configured map with a cover image, plus a type list headed by a
 * synthetic "all" entry, and filters the list view by the selected type and the search text.
 * Selecting a map that is neither loading nor loaded marks it loading on the UI thread and
 * requests its layer on a worker task with its type's key. The result is then posted back to the
 * UI thread, where the item's extent, CRS text and load state change. Import acts only on a loaded
 * item and then signals the view to close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;
using BelbeRio.Properties;
using ZwGeoManaged;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace BelbeRio.ViewModel.AddMapWindow
{
    /// <summary>
    /// One row of the map list: the map's configuration, its service type, and the load state and
    /// layer results filled in after a background request. The layer data is written on the worker
    /// thread and read later by import, once the UI-thread state shows the load completed.
    /// </summary>
    public class PlatformMapListData : ViewModelBase
    {
        private BitmapImage _coverImage;
        private Extents3d _extent;

        private ZwOWSManagedLayerData _layerData = null;

        public string _coordinateText = null;

        private LoadState _loadState = LoadState.kUnload;

        public PlatformMapListData(PlatformMapInfo mapInfo, PlatformMapType mapType)
        {
            MapInfo = mapInfo;
            MapType = mapType;
        }

        public PlatformMapType MapType { get; }

        public PlatformMapInfo MapInfo { get; }

        /// <summary>
        /// Runs on a worker thread. When the map needs a key, a null or empty key returns null
        /// without contacting the service. Any failure returns null.
        /// </summary>
        public ZwOWSManagedLayer TryRequestLayerData(string key)
        {
            // Example: for a map flagged NeedKey whose type has no key yet, the request ends here
            // with null, and the item is then shown as failed.
            if (MapInfo.NeedKey && string.IsNullOrEmpty(key))
            {
                return null;
            }

            ZwOWSManagedMapServiceData serviceData = new ZwOWSManagedMapServiceData();
            serviceData.Initial(MapInfo.Url, MapInfo.StyleLabel, "1.0.0", "", "");
            // The key is passed on even when it is null or empty for maps that do not need one.
            serviceData.SetKey(key);

            ZwOWSManagedServiceMetadataObtain obtain = new ZwOWSManagedServiceMetadataObtain();
            if (obtain.GetMetadataIsSuccess(serviceData))
            {
                ZwOWSManagedLayer root = obtain.GetRootLayer();

                // Only the first child layer is loaded; a root without children fails the request.
                var layerToLoad = root.GetChild().FirstOrDefault();
                var newLayerData = layerToLoad == null ? null : obtain.GetLayerData(layerToLoad);

                if (newLayerData != null)
                {
                    // _layerData changes only on success, so a failed retry keeps any layer data
                    // from an earlier load.
                    _layerData = newLayerData;
                    return layerToLoad;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Sends the result to the UI thread through DispatcherHelper, which relies on the
        /// Initialize call made in the AddMapWindowVM constructor. A null layer marks the item
        /// failed. Otherwise the extent and CRS text are set before the item is marked complete, so
        /// bindings already see the data when LoadComplete turns true.
        /// </summary>
        public void UpdateLayerDataOnUi(ZwOWSManagedLayer layer)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                //刷新界面
                if (null != layer)
                {
                    string crs = null;
                    // The CRS that GetMapExtents gives through crs is shown as the coordinate
                    // text.
                    this.Extent = layer.GetMapExtents(out crs);
                    this.CoordinateText = crs;
                    
                    SetLoadComplete();
                }
                else
                {
                    SetLoadFail();
                }
            });
        }

        public ZwOWSManagedLayerData LayerData
        {
            get { return _layerData; }
        }

        public BitmapImage CoverImage
        {
            get { return _coverImage; }
            set { Set(ref _coverImage, value, false, "CoverImage"); }
        }

        public string CoordinateText
        {
            get { return _coordinateText; }
            set { Set(ref _coordinateText, value, false, "CoordinateText"); }
        }

        public Extents3d Extent
        {
            get { return _extent; }
            set { Set(ref _extent, value, false, "Extent"); }
        }

        /// <summary>
        /// An item moves from kUnload to kOnLoading when a request starts, then to kLoadComplete or
        /// kLoadFail. A retry returns it to kOnLoading.
        /// </summary>
        enum LoadState
        {
            kUnload,
            kLoadComplete,
            kOnLoading,
            kLoadFail
        };

        private LoadState _LoadState
        {
            get
            {
                return _loadState;
            }

            set
            {
                // Set returns true only when the value changed, so the three derived flags are
                // announced again only on a real state change.
                if(Set(ref _loadState, value, false, "_LoadState"))
                {
                    RaisePropertyChanged("LoadComplete");
                    RaisePropertyChanged("OnLoading");
                    RaisePropertyChanged("LoadFail");
                }
            }
        }

        public bool LoadComplete
        {
            get { return _loadState == LoadState.kLoadComplete; }
        }

        public bool OnLoading
        {
            get { return _loadState == LoadState.kOnLoading; }
        }

        public bool LoadFail
        {
            get { return _loadState == LoadState.kLoadFail; }
        }


        public void SetLoadComplete()
        {
            _LoadState = LoadState.kLoadComplete;
        }

        public void SetOnLoading()
        {
            _LoadState = LoadState.kOnLoading;
        }

        public void SetLoadFail()
        {
            _LoadState = LoadState.kLoadFail;
        }
    }

    /// <summary>
    /// 添加网络地图对话框ViewModel
    /// </summary>
    public class AddMapWindowVM : ViewModelBase
    {
        /// <summary>
        /// This type object is created here and is not part of the configuration; the filter
        /// compares against it by reference to mean "no type restriction".
        /// </summary>
        PlatformMapType _allType = new PlatformMapType();   //自定义的平台类型:全部
        private bool _isNoMapFound = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="platformMapConfigContent">序列化到本地的在线地图配置信息</param>
        public AddMapWindowVM(PlatformMapConfigContent platformMapConfigContent)
        {
            
            if (platformMapConfigContent == null)
            {
                return;
            }


            DispatcherHelper.Initialize();

            _platformMapConfigContent = platformMapConfigContent;

            //地图处理
            PlatformMapList = new List<PlatformMapListData>();
            // Maps without a cover name are left out of the list. Each kept map's type is looked
            // up by its SourceLabel in the type dictionary.
            foreach (var mapInfo in _platformMapConfigContent.PlatformMapInfoList)
            {
                if (mapInfo.CoverName == null)
                    continue;

                Bitmap bitmap = (Bitmap)Properties.BelbeRioRes.ResourceManager.GetObject(mapInfo.CoverName);
                PlatformMapType mapType = _platformMapConfigContent.PlatformMapTypeDictionary[mapInfo.SourceLabel];
                PlatformMapListData newMap = new PlatformMapListData(mapInfo, mapType);
                newMap.CoverImage = BitMapTo(bitmap);
                PlatformMapList.Add(newMap);
            }

            //地图类型处理
            _allType.Name = Properties.BelbeRioRes.IDS_ADDGEOMAP_ALL_MAP_TYPE_LOCALNAME;
            PlatformMapTypeList = new List<PlatformMapType> { _allType };
            foreach (var type in  _platformMapConfigContent.PlatformMapTypeDictionary.Values)
            {
                PlatformMapTypeList.Add(type);
            }

            // The type is set first because its setter runs Refresh, which installs the filter and
            // moves the view to its first item. Setting SelectedMapListData next starts loading
            // the first configured map.
            SelectedMapType = PlatformMapTypeList[0];           //地图类型处理在Refresh()之前
            SelectedMapListData = PlatformMapList[0];

            TryWithInputKeyCommand = new RelayCommand(TryWithInputKey);
            ImportCommand = new RelayCommand(import);
            HelpCommand = new RelayCommand(help);

        }
        /// <summary>
        /// Copies the GDI+ bitmap, disposes the input, saves the copy as BMP into memory and
        /// decodes that into a WPF BitmapImage. OnLoad caching reads the whole stream during
        /// EndInit, so the image stays usable after the stream is disposed at the end of the using
        /// block. The caller must not use the passed bitmap afterwards.
        /// </summary>
        private static BitmapImage BitMapTo(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Bitmap thisBitmap = new Bitmap(bitmap);
                bitmap.Dispose();
                thisBitmap.Save(ms, ImageFormat.Bmp);
                thisBitmap.Dispose();
                ms.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        public ICollectionView PlatformMapListView
        {
            get
            {
                // CollectionViewSource returns the same default view for the same list on every
                // call, so the filter set in Refresh stays on it.
                return CollectionViewSource.GetDefaultView(PlatformMapList);
            }
        }

        public IList<PlatformMapListData> PlatformMapList { get; }

        public IList<PlatformMapType> PlatformMapTypeList { get; }

        public PlatformMapListData SelectedMapListData
        {
            get { return _selectedMapListData; }
            set
            {
                if (Set(ref _selectedMapListData, value, false, "SelectedMapListData"))
                {
                    if (SelectedMapListData != null)
                    {
                        // A map that is already loading or loaded is not requested again when it
                        // is reselected; failed or unloaded maps are requested again.
                        if (!SelectedMapListData.OnLoading && !SelectedMapListData.LoadComplete)
                        {
                            TryUpdateMapData(SelectedMapListData);
                        }
                    }
                }
            }
        }

        private void TryUpdateMapData(PlatformMapListData needUpdateMapListData)
        {
            // The item is marked loading on the calling thread before the task starts, so
            // reselecting it during the request does not start a second request.
            needUpdateMapListData.SetOnLoading();

            //异步请求并更新界面
            Task.Run(() =>
            {
                // The key belongs to the map's type, so every map that shares that type uses the
                // same stored key.
                string key = needUpdateMapListData.MapType.Key;
                ZwOWSManagedLayer layer = needUpdateMapListData.TryRequestLayerData(key);

                needUpdateMapListData.UpdateLayerDataOnUi(layer);
            });
        }

        /// <summary>
        /// 使用输入的KEY进行地图请求
        /// </summary>
        public RelayCommand TryWithInputKeyCommand { get; }

        /// <summary>
        /// 导入地图到当前打开的文件
        /// </summary>
        public RelayCommand ImportCommand { get; }

        /// <summary>
        /// 提示帮助
        /// </summary>
        public RelayCommand HelpCommand { get; }
        private void help()
        {
            ZwSoft.ZwCAD.ApplicationServices.Application.InvokeHelp(null, null);
        }

        /// <summary>
        /// Acts only on a completed load that has layer data. The layer is given the map's
        /// configured name as its title and added to the map data, and a closeOk message is sent to
        /// recipients of the AddMapWindow view type.
        /// </summary>
        private void import()
        {
            if (SelectedMapListData != null && SelectedMapListData.LoadComplete)
            {
                ZwOWSManagedLayerData layerData = SelectedMapListData.LayerData;
                if (layerData != null)
                {
                    layerData.SetLayerTitle(SelectedMapListData.MapInfo.Name);
                    ZwOWSManagedMapData.AddLayer(layerData);

                    Messenger.Default.Send<string, BelbeRio.View.AddMapWindow>("closeOk");
                }
            }
        }

        private void TryWithInputKey()
        {
            // An empty input retries with the key already stored on the type and leaves that key
            // as it is. A non-empty input is used once, and the box is cleared right away, before
            // the request finishes.
            if (InputKey == null || InputKey.Length == 0)
            {
                TryUpdateMapData(SelectedMapListData);
                return;
            }

            TryUpdateMapDataWithNewKey(SelectedMapListData, InputKey);
            InputKey = null;
        }

        private void TryUpdateMapDataWithNewKey(PlatformMapListData needUpdateMapListData, string key)
        {
            needUpdateMapListData.SetOnLoading();

            //异步请求并更新界面
            Task.Run(() =>
            {
                ZwOWSManagedLayer layer = needUpdateMapListData.TryRequestLayerData(key);
                if (layer != null)
                {
                    // The new key is stored on the shared type, and the configuration saved, only
                    // after the service accepted it, so a rejected key leaves the saved key
                    // unchanged.
                    needUpdateMapListData.MapType.Key = key;
                    PlatformMapConfig.SaveConfig(_platformMapConfigContent);
                }
                //无论请求是否成功，更新需要展示的界面
                needUpdateMapListData.UpdateLayerDataOnUi(layer);
            });

        }

        private void Refresh()
        {
            // Assigning the filter again and refreshing checks every item against the current type
            // and search text. The empty-result check that follows controls the no-result hint.
            PlatformMapListView.Filter = PlatformMapList_Filter;

            PlatformMapListView.Refresh();

            //默认选中第一个
            PlatformMapListView.MoveCurrentToFirst();

            // 设置搜索结果是否为空，这里控制提示语句的显示
            if (PlatformMapListView.Cast<object>().Count() == 0)
                IsNoMapFound = true;
            else
                IsNoMapFound = false;
        }

        /// <summary>
        /// Raises a change on every assignment, even when the new value equals the old one.
        /// </summary>
        public bool IsNoMapFound
        {
            get
            {
                return _isNoMapFound;
            }
            set
            {
                _isNoMapFound = value;
                RaisePropertyChanged("IsNoMapFound");
            }
        }

        /// <summary>
        /// 获取或设置所选的地图来源类型
        /// </summary>
        public PlatformMapType SelectedMapType
        {
            get { return _selectedMapType; }
            set
            {
                //过滤
                if (Set(ref _selectedMapType, value, false, "SelectedMapType"))
                    Refresh();
            }
        }

        /// <summary>
        /// 获取或设置输入的Key值
        /// </summary>
        public string InputKey
        {
            get { return _inputKey; }
            set
            {
                Set(ref _inputKey, value, false, "InputKey");
            }
        }

        /// <summary>
        /// 获取或设置搜索文本
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                //过滤
                if (Set(ref _searchText, value, false, "SearchText"))
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// 过滤器
        /// </summary>
        /// <param name="item">列表项</param>
        /// <returns>是否满足筛选条件</returns>
        private bool PlatformMapList_Filter(object item)
        {

            PlatformMapListData mapData = item as PlatformMapListData;

            if (mapData != null)
            {
                PlatformMapInfo mapInfo = mapData.MapInfo;
                PlatformMapType mapType = _platformMapConfigContent.PlatformMapTypeDictionary[mapInfo.SourceLabel];

                // Example: with the "all" type selected and SearchText "road", an item named "Road
                // Map" passes because both sides are lower-cased. A null SearchText lets every
                // item of the matching type pass. Types other than "all" are matched by Name, not
                // by reference.
                if (SelectedMapType == _allType || mapType.Name.CompareTo(SelectedMapType.Name) == 0)
                {
                    if (SearchText != null)
                    {
                        return mapInfo.Name.ToLower().Contains(SearchText.ToLower());
                    }
                    return true;
                }
            }
            return false;
        }
        private PlatformMapType _selectedMapType;   //选中的平台类型
        private PlatformMapListData _selectedMapListData;
        private string _searchText; //搜索框输入文本

        private PlatformMapConfigContent _platformMapConfigContent;

        private string _inputKey;
    }
}
