/*
 * Code-behind for a modal dialog whose view model is built from the supplied map config content.
 * It closes with a true result when a "closeOk" string message arrives, and with false on Cancel
 * or Escape.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelbeRio.Model.DataPersistence;
using BelbeRio.ViewModel.AddMapWindow;

namespace BelbeRio.View
{
    /// <summary>
    /// Interaction logic for AddMapWindow.xaml
    /// </summary>
    public partial class AddMapWindow : Window
    {
        public AddMapWindow(PlatformMapConfigContent content)
        {
            InitializeComponent();
            DataContext = new AddMapWindowVM(content);
            this.KeyDown += keyDown;
        }

        /// <summary>
        /// The messenger registration is made on load and removed on unload, so the window only
        /// reacts to "closeOk" while it is loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<string>(this, mess =>
            {
                if (mess == "closeOk")
                {
                    DialogResult = true;
                }
            });
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes every message registration held for this window.
            Messenger.Default.Unregister(this);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void keyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }
        
    }
}
