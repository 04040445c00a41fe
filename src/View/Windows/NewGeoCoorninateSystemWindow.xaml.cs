using System.Windows;
using System.Windows.Controls;

namespace BelbeRio.View.Windows
{
    /// <summary>
    /// Interaction logic for NewGeoCoorninateSystemWindow.xaml
    /// </summary>
    public partial class NewGeoCoorninateSystemWindow : Window
    {
        /// <summary>
        /// No code-behind logic beyond loading the XAML markup.
        /// </summary>
        public NewGeoCoorninateSystemWindow()
        {
            InitializeComponent();
        }
    }
}
