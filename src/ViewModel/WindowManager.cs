/*
 * Static helpers for modal UI: the connection dialog shown over the host's main window, and three
 * MessageBox wrappers that share one caption and differ in icon and buttons.
 */
using System.Windows;
using BelbeRio.Model;
using BelbeRio.View;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace BelbeRio.ViewModel
{
    public class WindowManager
    {
        /// <summary>
        /// A null result from ShowModalWindow, such as closing the window without setting a result,
        /// becomes false and is treated as cancel.
        /// </summary>
        public static bool CustomServicesInfoWindow(ref CustomServicesInfo info)
        {
            CreateConnectionWindowVM vm = new CreateConnectionWindowVM(info);
            CreateConnectionWindow window = new CreateConnectionWindow(vm);
            return ZwSoft.ZwCAD.ApplicationServices.Core.Application.ShowModalWindow(ZwSoft.ZwCAD.ApplicationServices.Core.Application.MainWindow.Handle, window) ?? false;
        }

        public static void ErrorMessageWindow(string errorMessage)
        {
            MessageBox.Show(errorMessage, "ZWCAD",
                           MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void OkMessageWindow(string okMessage)
        {
            MessageBox.Show(okMessage, "ZWCAD",
                           MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// True only when OK is pressed; Cancel or closing the box gives false.
        /// </summary>
        public static bool QuestionMessageWindow(string questionMessage)
        {
            return MessageBox.Show(questionMessage, "ZWCAD",
                           MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }
    }
}
