/*
 * Code-behind that only loads the XAML for this window; any logic lives in the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelbeRio.View.Windows
{
    /// <summary>
    /// Interaction logic for NewProjectedCoordinateSystem.xaml
    /// </summary>
    public partial class NewProjectedCoordinateSystem : Window
    {
        public NewProjectedCoordinateSystem()
        {
            InitializeComponent();
        }
    }
}
