/*
 * Code-behind that selects and scrolls to a row of the DataGrid_CS grid whenever an object message
 * with the "ScrollTable" token arrives.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using BelbeRio.ViewModel;

namespace BelbeRio.View.Windows
{
    /// <summary>
    /// Interaction logic for SetCoordinateSystemWindow.xaml
    /// </summary>
    public partial class SetCoordinateSystemWindow : Window
    {
        public SetCoordinateSystemWindow()
        {
            InitializeComponent();

            // The token keeps other object messages from reaching this handler.
            Messenger.Default.Register<object>(this, "ScrollTable", scrollToItem);
            // Unregistering on Closed stops the messenger from calling into a window that has been
            // closed.
            Closed += (sender, e) => Messenger.Default.Unregister(this);
        }

        private void scrollToItem(object item)
        {
            DataGrid_CS.SelectedItem = item;
            DataGrid_CS.ScrollIntoView(item);
        }
    }
}
