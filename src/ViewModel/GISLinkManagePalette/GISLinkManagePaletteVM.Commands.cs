/*
 * Holds the single view model of the GIS link palette, which manages user-defined map service
 * connections. Connections are persisted through CustomServicesSaver and mirrored as LayerTreeRoot
 * entries in MapLayerInfo.LayerTreeNodeList, the collection the tree binds to; construction reads
 * each saved connection back into that list. Add, edit, remove and clear-all change the saved
 * store first and change the list only when the store reports success, so the two stay in step.
 * Loading a root's child layers from its service runs on a thread-pool task, and import hands a
 * selected queryable node's layer data to ZwOWSManagedMapData.AddLayer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ZwSoft.ZwCAD.Windows;
using System.Windows;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Threading;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using ZwGeoManaged;
using BelbeRio.Model;
using BelbeRio.Model.DataPersistence;
using BelbeRio.Properties;

namespace BelbeRio.ViewModel.GISLinkManagePalette
{
    public partial class GISLinkManagePaletteVM : ViewModelBase
    {
        /// <summary>
        /// Current tree selection; it drives EnableImported and the metadata details panel.
        /// </summary>
        private LayerTreeNode _selectedLayer;
        /// <summary>
        /// Backing value of DetailShow; starts true and is flipped by DetailMinMaxCommand.
        /// </summary>
        public bool _detailShow = true;

        private GISLinkManagePaletteVM()
        {
            ImportCommand = new RelayCommand<Object>(import);
            AddCustomServicesCommand = new RelayCommand(() => addCustomServices());
            RemoveCommand = new RelayCommand<LayerTreeRoot>(remove);
            RefreshCommand = new RelayCommand<LayerTreeRoot>(refresh);
            EditCommand = new RelayCommand<LayerTreeRoot>(edit);
            ClearAllCommand = new RelayCommand(clearAll);
            RefreshAllCommand = new RelayCommand(refreshAll);
            DetailMinMaxCommand = new RelayCommand(detailMinMax);

            // DispatcherHelper.Initialize records the dispatcher of the thread building this
            // instance, which MVVM Light's DispatcherHelper then uses to run work on that thread.
            DispatcherHelper.Initialize();
            InitialData();
        }

        /// <summary>
        /// If the store cannot be read, nothing is added and the list keeps whatever it held. Each
        /// root gets its saved key so that later edit, refresh and remove calls can find the stored
        /// record.
        /// </summary>
        public void InitialData()
        {
            IList<CustomServicesSaveData> listSaveData;
            bool isSuccess = CustomServicesSaver.ReadAllServicesSaveData(out listSaveData);
            if (!isSuccess)
            {
                return;
            }
            foreach (CustomServicesSaveData item in listSaveData)
            {
                IServicesType servicesTypeServices = ServicesTypeEnum.Get(item.ServicesType);
                LayerTreeRoot newRoot = new LayerTreeRoot(item.Name, servicesTypeServices);
                newRoot.PersistentSaveKey = item.DataSaveKey;
                MapLayerInfo.LayerTreeNodeList.Add(newRoot);
            }
        }

        /// <summary>
        /// Static field initializer: it runs the private constructor, and with it InitialData, once
        /// when the type is initialized.
        /// </summary>
        public static GISLinkManagePaletteVM Instance = new GISLinkManagePaletteVM();

        public ObservableCollection<LayerTreeRoot> LayerTreeNodeList { get { return MapLayerInfo.LayerTreeNodeList; } }

        public LayerTreeNode SelectedLayer
        {
            get { return _selectedLayer; }
            set
            {
                // EnableImported depends on the selection, so its change is announced only when
                // Set reports a new value.
                if (Set(ref _selectedLayer, value))
                {
                    RaisePropertyChanged("EnableImported");
                }
                // The refresh raises LayerMetadataInfoList, which the details panel binds to.
                RefreshLayerMetadataInfoList();
            }
        }

        public bool DetailShow
        {
            get { return _detailShow; }
            set { Set(ref _detailShow, value); }
        }

        public bool EnableImported
        {
            get
            {
                // False with nothing selected; otherwise the node's own IsQueryAble decides
                // whether import is offered.
                return _selectedLayer != null && _selectedLayer.IsQueryAble;
            }
        }

        public RelayCommand<Object> ImportCommand { get; }

        public RelayCommand AddCustomServicesCommand { get; }

        public RelayCommand<LayerTreeRoot> RemoveCommand { get; }

        public RelayCommand<LayerTreeRoot> RefreshCommand { get; }

        public RelayCommand<LayerTreeRoot> EditCommand { get; }

        public RelayCommand ClearAllCommand { get; }

        public RelayCommand RefreshAllCommand { get; }

        public RelayCommand DetailMinMaxCommand { get; }

        private void detailMinMax()
        {
            DetailShow = !DetailShow;
        }

        /// <summary>
        /// Every root goes through refresh, which starts its own background task, so this loop
        /// returns at once and the loads may finish in any order.
        /// </summary>
        private void refreshAll()
        {
            foreach (LayerTreeRoot item in MapLayerInfo.LayerTreeNodeList)
            {
                refresh(item);
            }
        }

        /// <summary>
        /// The tree is cleared only when RemoveAll reports success; otherwise it keeps its entries
        /// and no message is shown.
        /// </summary>
        private void clearAll()
        {
            if (CustomServicesSaver.RemoveAll())
            {
                MapLayerInfo.LayerTreeNodeList.Clear();
            }
        }

        /// <summary>
        /// Loads the saved record, shows the connection dialog on a CustomServicesInfo built from
        /// it, converts the result back and writes it over the stored record. Nothing happens when
        /// the key is not found or the dialog is cancelled.
        /// </summary>
        private void edit(LayerTreeRoot layerTreeNode)
        {
            CustomServicesSaveData saveData;
            if (CustomServicesSaver.Get(layerTreeNode.PersistentSaveKey, out saveData))
            {
                CustomServicesInfo customServicesInfo = new CustomServicesInfo(saveData);
                Boolean isOk = WindowManager.CustomServicesInfoWindow(ref customServicesInfo);
                if (isOk)
                {
                    CustomServicesSaveData newSaveData;
                    isOk = customServicesInfo.ToSaveData(out newSaveData);
                    if (!isOk)
                    {
                        WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_MAPCATALOGUE_UNVALID_INPUT_LOCALNAME);
                        return;
                    }
                    // Modify takes the key by ref and can hand back a different one, so the node's
                    // key is replaced only after a successful write.
                    PersistentKey key = layerTreeNode.PersistentSaveKey;
                    if (!CustomServicesSaver.Modify(ref key, newSaveData))
                    {
                        WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_MAPCATALOGUE_MODIFIED_FAIL_LOCALNAME);
                        return;
                    }
                    layerTreeNode.PersistentSaveKey = key;
                    layerTreeNode.CustomName = newSaveData.Name;
                    // Child layers are reloaded only when a connection field changed; a rename
                    // alone just updates CustomName. The reload runs on a thread-pool task with
                    // the new record.
                    if (needRequest(saveData, newSaveData))
                    {
                        Task.Run(()=> 
                        {
                            layerTreeNode.LoadChildWithSaveData(newSaveData);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Compares URL, version, service type, user name and password, but not Name. Example:
        /// records that differ only in Name give false, so no reload is started.
        /// </summary>
        private bool needRequest(CustomServicesSaveData oldSaveData,CustomServicesSaveData newSaveData)
        {
            if(oldSaveData.Url!=newSaveData.Url|| oldSaveData.Version != newSaveData.Version ||
               oldSaveData.ServicesType != newSaveData.ServicesType || oldSaveData.UserName != newSaveData.UserName||
               oldSaveData.Password != newSaveData.Password)
            {
                return true;
            }
            return false;
        }

        private void remove(LayerTreeRoot layer)
        {
            // The root leaves the tree only after its saved record is removed; a failed removal
            // shows an error and keeps it.
            if (!CustomServicesSaver.Remove(layer.PersistentSaveKey))
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_MAPCATALOGUE_REMOVE_FAIL_LOCALNAME);
            }
            else
                MapLayerInfo.LayerTreeNodeList.Remove(layer);
        }

        private void refresh(LayerTreeRoot layer)
        {
            // The record lookup happens inside the task as well, so nothing here blocks the UI;
            // when the key is not found the task ends without loading.
            Task.Run(() => 
            {
                CustomServicesSaveData saveData;
                if (CustomServicesSaver.Get(layer.PersistentSaveKey, out saveData))
                {
                    layer.LoadChildWithSaveData(saveData);
                }
            });
        }

        /// <summary>
        /// Returns false when the dialog is cancelled, the input cannot be converted or the save
        /// fails, and true only after a new root has been stored and added.
        /// </summary>
        public bool addCustomServices()
        {
            #region Create random name

            CustomServicesInfo customServicesInfo = new CustomServicesInfo();
            // Tries the localized base name with 0, 1, 2 and so on appended and keeps the first
            // unused one. With a base of Custom and Custom0 taken, the default becomes Custom1.
            // The loop ends only when IsNameExists returns false.
            int index = 0;
            while (true)
            {
                string customName = BelbeRioRes.IDS_MAPCATALOGUE_CUSTOM_NAME_LOCALNAME + index;
                if (!MapLayerInfo.IsNameExists(customName))
                {
                    customServicesInfo.CustomName = customName;
                    break;
                }
                index++;
            }
            #endregion

            bool isOk= WindowManager.CustomServicesInfoWindow(ref customServicesInfo);

            if (isOk)
            {
                CustomServicesSaveData customServicesSaveData=null;
                bool isSuccess = customServicesInfo.ToSaveData(out customServicesSaveData);
                if (!isSuccess)
                {
                    WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_MAPCATALOGUE_ADD_FAIL_LOCALNAME);
                    return false;
                }
                // An invalid key means the record was not stored, so no root is created and an
                // error is shown.
                PersistentKey key = CustomServicesSaver.Save(customServicesSaveData);
                if (key.IsValid())
                {
                    IServicesType servicesTypeServices = ServicesTypeEnum.Get(customServicesSaveData.ServicesType);
                    LayerTreeRoot newRoot = new LayerTreeRoot(customServicesSaveData.Name, servicesTypeServices);
                    newRoot.PersistentSaveKey = key;
                    MapLayerInfo.LayerTreeNodeList.Add(newRoot);
                    newRoot.IsExpanded = true;
                }
                else
                {
                    WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_MAPCATALOGUE_ADD_FAIL_LOCALNAME);
                    return false;
                }
            }
            return isOk;
        }

        /// <summary>
        /// The parameter is untyped; after the model-space check, null or anything that is not a
        /// LayerTreeNode is ignored.
        /// </summary>
        private void import(Object layerTreeNode)
        {
            if (!ZwGeoCmdsUtilManaged.IsInModelSpace())
            {
                WindowManager.ErrorMessageWindow(BelbeRioRes.IDS_GEOCONTENT_ONLY_IN_MODELSPACE_LOCALNAME);
                return;
            }

            if (layerTreeNode != null)
            {
                int count = 0;
                if (layerTreeNode is LayerTreeNode)
                {
                    importNode(layerTreeNode as LayerTreeNode, ref count);
                }
            }
        }

        /// <summary>
        /// A node is imported only when it is queryable and GetLayerData returns non-null data;
        /// other nodes are skipped without a message.
        /// </summary>
        private void importNode(LayerTreeNode layerTreeNode, ref int count)
        {
            if (layerTreeNode.IsQueryAble)
            {
                var layerData = layerTreeNode.GetLayerData();
                if (layerData != null)
                {
                    ZwOWSManagedMapData.AddLayer(layerData);
                }
            }
        }
    }
}
