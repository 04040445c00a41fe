/*
 * Code-behind for a WPF user control defined in XAML. Its constructor only loads that markup.
 */
using System.Windows.Controls;

namespace BelbeRio.UI
{
    /// <summary>
    /// TreeLoadFailIcon.xaml 的交互逻辑
    /// </summary>
    public partial class TreeLoadFailIcon : UserControl
    {
        public TreeLoadFailIcon()
        {
            InitializeComponent();
        }
    }
}
