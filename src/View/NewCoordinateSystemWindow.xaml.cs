/*
 * Code-behind that only loads the XAML; any behaviour comes from the markup and its bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelbeRio.View
{
    /// <summary>
    /// Interaction logic for NewCoordinateSystemWindow.xaml
    /// </summary>
    public partial class NewCoordinateSystemWindow : Window
    {
        public NewCoordinateSystemWindow()
        {
            InitializeComponent();
        }
    }
}
