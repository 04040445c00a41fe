/*
 * This part of the palette view model holds the layer tree collection bound by the palette and the
 * metadata list shown for the selected layer. RefreshLayerMetadataInfoList keeps that list in step
 * with _selectedLayer, replacing it with the node's metadata or clearing it to null.
 */
using System.Collections.ObjectModel;
using BelbeRio.Utility;
using GalaSoft.MvvmLight.Messaging;
using BelbeRio.Model.DataPersistence;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using System.Windows.Interop;
using BelbeRio.Properties;
using ZwSoft.ZwCAD.Runtime;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json.Linq;
using BelbeRio.Utility.GIS.OWS;
using System.Windows;
using ZwGeoManaged;
using BelbeRio.Reactor;
using BelbeRio.View;

namespace BelbeRio.ViewModel.GISLinkManagePalette
{
    public partial class GISLinkManagePaletteVM
    {
        #region 成员变量
        private ObservableCollection<LayerTreeNode> _layerTreeNodes;
        /// <summary>
        /// 整个地图树列表
        /// LayerTreeNode的存储包括：文件夹+本地图层
        /// </summary>
        public ObservableCollection<LayerTreeNode> LayerTreeNodes
        {
            get
            {
                // The tree collection is created on first read. Even after the setter assigns
                // null, the next read returns a new empty collection.
                if (null == _layerTreeNodes) _layerTreeNodes = new ObservableCollection<LayerTreeNode>();
                return _layerTreeNodes;
            }

            set
            {
                _layerTreeNodes = value;
                RaisePropertyChanged("LayerTreeNodes");
            }
        }

        private ObservableCollection<LayerMetadataInfo> _layerMetadataInfoList;
        /// <summary>
        /// Unlike LayerTreeNodes, this list is not created lazily and is null whenever no layer is
        /// selected.
        /// </summary>
        public ObservableCollection<LayerMetadataInfo> LayerMetadataInfoList
        {
            get
            {
                return _layerMetadataInfoList;
            }

            set
            {
                _layerMetadataInfoList = value;
                RaisePropertyChanged("LayerMetadataInfoList");
            }
        }
        #endregion




        /// <summary>
        /// 在数据有效时刷新InfoPanel
        /// 其实就是更新了数据上下文，这个上下文更新后，绑定了上下文的字段自动变化了
        /// </summary>
        private void RefreshLayerMetadataInfoList()
        {
            // The whole collection property is replaced rather than its items edited, so bindings
            // pick up the new list through the change notification.
            if (null != _selectedLayer)
            {
                LayerMetadataInfoList = _selectedLayer.LayerMetadataInfo;
            }
            else LayerMetadataInfoList = null;
        }
    }
}
