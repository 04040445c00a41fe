/*
 * Code-behind for the connection dialog, which uses a view model supplied by the caller. It closes
 * with true when that view model sends "closeOk" to this window type, and with false on Cancel or
 * Escape.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelbeRio.ViewModel;

namespace BelbeRio.View
{
    /// <summary>
    /// Interaction logic for CreateConnectionWindow.xaml
    /// </summary>
    public partial class CreateConnectionWindow : Window
    {
        public CreateConnectionWindow(CreateConnectionWindowVM vm)
        {
            InitializeComponent();
            DataContext = vm;
            this.KeyDown += keyDown;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // CreateConnectionWindowVM sends "closeOk" to this window type only after its URL and
            // name checks pass.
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
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Sets a true result directly, with none of the checks the view model runs before it sends
        /// "closeOk".
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        

        /// <summary>
        /// Escape is handled like Cancel, giving a false result.
        /// </summary>
        private void keyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = false;
            }
        }
        
    }
}
