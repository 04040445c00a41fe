using System.Collections.ObjectModel;
using BelbeRio.Utility;
using BelbeRio.Utility.GIS.Google;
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
using BelbeRio.ViewModel.ManagerInstance;
using BelbeRio.View;

namespace BelbeRio.ViewModel.GISLinkManagePalette
{
    public class GISLinkManagePaletteVM : ViewModelBase
    {
        #region 成员变量
        private ObservableCollection<LayerTreeNode> _layerTreeNodes;
        /// <summary>
        /// 整个地图树列表
        /// LayerTreeNode的存储包括：文件夹+本地图层
        /// </summary>
        public ObservableCollection<LayerTreeNode> LayerTreeNodes
        {
            // Created lazily so bindings never see null. After the setter assigns null, the next
            // get creates a new empty collection.
            get
            {
                if (null == _layerTreeNodes) _layerTreeNodes = new ObservableCollection<LayerTreeNode>();
                return _layerTreeNodes;
            }

            set
            {
                _layerTreeNodes = value;
                RaisePropertyChanged("LayerTreeNodes");
            }
        }

        private LayerTreeNode _selectedLayer;
        /// <summary>
        /// 选中节点（用户选择了哪个节点
        /// </summary>
        public LayerTreeNode SelectedLayer
        {
            get
            {
                return _selectedLayer;
            }

            // Raises no change for SelectedLayer itself. The refresh raises LayerMetadataInfoList,
            // which the details panel binds to.
            set
            {
                _selectedLayer = value;
                RealFreshFormFieldList();
            }
        }
        private ObservableCollection<LayerMetadataInfo> _layerMetadataInfoList;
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

        public GISLinkManagePaletteVM()
        {

        }




        /// <summary>
        /// 在数据有效时刷新InfoPanel
        /// 其实就是更新了数据上下文，这个上下文更新后，绑定了上下文的字段自动变化了
        /// </summary>
        private void RealFreshFormFieldList()
        {
            // A null selection clears the details panel.
            if (null != _selectedLayer)
            {
                // Assigns the node's own collection, so changes to it show in the panel without
                // another refresh.
                LayerMetadataInfoList = _selectedLayer.LayerMetadataInfo;
            }
            else LayerMetadataInfoList = null;
        }
    }
}
