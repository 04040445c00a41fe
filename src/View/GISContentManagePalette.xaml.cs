/*
 * The content palette control applies the colour-theme dictionary when it loads. While loaded, it
 * follows COLORTHEME changes through the host's SystemVariableChanged event. It subscribes on
 * Loaded and unsubscribes on Unloaded, so a control removed from the tree stops reacting to the
 * event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Runtime;
using GalaSoft.MvvmLight.Messaging;
using BelbeRio.ViewModel;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace BelbeRio.View
{
    /// <summary>
    /// GISContentMangePalette.xaml 的交互逻辑
    /// </summary>
    public partial class GISContentManagePalette : UserControl
    {

        public GISContentManagePalette()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Application.SystemVariableChanged += ColorThemeChangeHandle;
            setColorTheme();
        }

        /// <summary>
        /// 设置目录取消事件挂接的函数
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.SystemVariableChanged -= ColorThemeChangeHandle;
        }


        private void setColorTheme()
        {
            ResourceDictionary colorTheme = new ResourceDictionary();
            colorTheme.Source = new Uri(ColorTheme.GetColorThemePath());
            // The last merged dictionary is treated as the theme slot and replaced in place. Any
            // dictionary declared after the theme would be overwritten, and with no merged
            // dictionaries no theme is applied.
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
    }
}
