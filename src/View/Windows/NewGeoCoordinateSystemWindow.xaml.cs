/*
 * Code-behind that only loads the XAML for this window; any logic lives in the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelbeRio.View.Windows
{
    /// <summary>
    /// Interaction logic for NewGeoCoordinateSystemWindow.xaml
    /// </summary>
    public partial class NewGeoCoordinateSystemWindow : Window
    {
        public NewGeoCoordinateSystemWindow()
        {
            InitializeComponent();
        }
    }
}
