/*
 * Wraps a UIElement that, when it is a WPF Window, can be shown modeless, modal or as a dialog
 * with the CAD main window as its owner, so the window stays tied to the CAD application. Every
 * member first casts UI to Window. When UI is unset or not a Window, each one does nothing, or
 * returns false or null. UI must therefore be set, by the constructor or the property, before any
 * show, close or hide call.
 */
using System.Windows;
using System.Windows.Interop;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace BelbeRio.Utility
{
    /// <summary>
    /// 提供封装了WindowsBase.dll::System.Windows.UIElement，依附于该UI元素实例化显示窗体界面，
    /// 实现窗体打开时的原通过Owner属性记录依附到CAD主窗体从而实现内置窗体效果
    /// </summary>
    public  class BaseViewModel : NotificationObject
    {
       
        public UIElement  UI { get; set; }

        public BaseViewModel() { }

       
        public BaseViewModel(UIElement ui) { this.UI = ui; }

        /// <summary>
        /// 以CAD主窗体为所有者显示窗体。
        /// </summary>
        public void ShowWindow()
        {
            Window win = this.UI as Window;
            if (win != null)
            {
                // Ownership is set through WindowInteropHelper because the owner is a native
                // window handle, not a WPF Window.
                System.Windows.Interop.WindowInteropHelper wih = new WindowInteropHelper(win);
                wih.Owner = ZwSoft.ZwCAD.ApplicationServices.Application.GetMainOwner();
                win.Show();
            }
        }
        public bool? ShowModalWindow()
        {
            Window win = this.UI as Window;
            if (win != null)
            {
                System.Windows.Interop.WindowInteropHelper wih = new WindowInteropHelper(win);
                wih.Owner = ZwSoft.ZwCAD.ApplicationServices.Application.GetMainOwner();
                // Modal display is handed to the CAD host's ShowModalWindow together with its main
                // window handle, and that call's result is returned as it is.
                return ZwSoft.ZwCAD.ApplicationServices.Core.Application.ShowModalWindow(ZwSoft.ZwCAD.ApplicationServices.Core.Application.MainWindow.Handle, win);
            }
            return false;
        }

        /// <summary>
        /// 以当前窗体为所有者显示子对话框
        /// </summary>
        public bool? ShowDialog(Window child)
        {
            Window win = this.UI as Window;
            if (win != null)
            {
                // The child is owned by this window rather than by CAD, so it stays above this
                // dialog.
                child.Owner = win;
                return child.ShowDialog();
            }
            return false;
        }
        public bool? ShowState
        {
            get
            {
                Window win = this.UI as Window;
                if (win != null)
                {
                    // Reads and writes the window's DialogResult. In WPF, assigning it while the
                    // window is open through ShowDialog closes that window with the assigned
                    // value.
                    return win.DialogResult;
                }
                return null;
            }
            set
            {
                Window win = this.UI as Window;
                if (win != null)
                {
                    win.DialogResult = value;
                }
            }
        }

        /// <summary>
        /// 以CAD主窗体为所有者显示对话框
        /// </summary>
        public bool? ShowDialog()
        {
            Window win = this.UI as Window;
            if (win != null)
            {
                System.Windows.Interop.WindowInteropHelper wih = new WindowInteropHelper(win);
                wih.Owner = ZwSoft.ZwCAD.ApplicationServices.Application.GetMainOwner();
                return win.ShowDialog();
            }
            return false;
        }
        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void Close()
        {
            Window win = this.UI as Window;
            if (win != null)
            {
                win.Close();
            }
        }
        public void Hide()
        {
            Window win = this.UI as Window;
            if (win != null)
            {
                win.Hide();
            }
        }
  
    }
}
