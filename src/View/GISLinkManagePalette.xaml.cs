/*
 * The GIS link palette control keeps its colour theme in step with COLORTHEME, just as the content
 * palette does. It also feeds the tree view's selection into GISLinkManagePaletteVM.SelectedLayer.
 * A right-click selects the item under the cursor first, so context actions apply to the node that
 * was clicked. On Unloaded it detaches from the host event and from the MvvmLight messenger.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using BelbeRio.Reactor;
using BelbeRio.ViewModel;
using BelbeRio.ViewModel.GISLinkManagePalette;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Runtime;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Command;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace BelbeRio.View
{
    /// <summary>
    /// GISLinkManagePalette.xaml 的交互逻辑
    /// </summary>
    public partial class GISLinkManagePalette : UserControl
    {
        public GISLinkManagePalette()
        {
            InitializeComponent();
        }

        private void GISLinkManager_Loaded(object sender, RoutedEventArgs e)
        {
            Application.SystemVariableChanged += ColorThemeChangeHandle;
            setColorTheme();
        }

        /// <summary>
        /// 设置目录取消事件挂接的函数
        /// </summary>
        private void GISLinkManager_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.SystemVariableChanged -= ColorThemeChangeHandle;
            // This removes every MvvmLight Messenger registration held for this control, whatever
            // the message type.
            Messenger.Default.Unregister(this);
        }
        private void setColorTheme()
        {
            ResourceDictionary colorTheme = new ResourceDictionary();
            colorTheme.Source = new Uri(ColorTheme.GetColorThemePath());
            // As in the content palette, the last merged dictionary is the slot the theme
            // replaces.
            var lastIndex = Resources.MergedDictionaries.Count - 1;
            if (lastIndex >= 0)
            {
                Resources.MergedDictionaries[lastIndex] = colorTheme;
            }
        }
        private void ColorThemeChangeHandle(object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Name == "COLORTHEME")
                setColorTheme();
        }

        private void LayerTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            GISLinkManagePaletteVM vm = this.DataContext as GISLinkManagePaletteVM;
            if (null != vm)
            {
                TreeView tv = sender as TreeView;
                // A selected item that is not a LayerTreeNode sets SelectedLayer to null. When the
                // DataContext is not the palette view model, the change is ignored.
                vm.SelectedLayer = tv.SelectedItem as LayerTreeNode;
            }
        }

        /// <summary>
        /// 当TreeView中的Item被选中时，右击时可以判断当前右击树节点是否选中
        /// 免去忘记右键选择的情况
        /// </summary>
        /// <param name="sender">sender不经常使用</param>
        /// <param name="e">事件参数，包含事件源</param>
        public void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When no TreeViewItem is found, the selection stays unchanged.
            var tv = GetTemplatedAncestor<TreeViewItem>(e.OriginalSource as FrameworkElement);
            if (null != tv)
            {
                tv.IsSelected = true;
            }
        }
        /// <summary>
        /// 从事件元素开始递归，然后不停地在视图树中向上追溯，最终返回当前最近的TreeViewItem
        /// </summary>
        /// <typeparam name="T">要查找的元素类型</typeparam>
        /// <param name="element">右击的事件元素节点</param>
        /// <returns>最近的元素TreeViewItem</returns>
        private static T GetTemplatedAncestor<T>(FrameworkElement element) where T : FrameworkElement
        {
            // This follows TemplatedParent links rather than visual parents. For example, for a
            // TextBlock produced by an item's data template, it goes TextBlock, then its
            // ContentPresenter, then the TreeViewItem. It returns null once a TemplatedParent is
            // not a FrameworkElement.
            return element is T ? element as T : element.TemplatedParent is FrameworkElement ? GetTemplatedAncestor<T>(element.TemplatedParent as FrameworkElement) : default(T);
        }
    }
}
