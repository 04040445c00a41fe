/*
 * Code-behind for a WPF user control whose look comes from its XAML. The constructor only loads
 * that markup.
 */
using System.Windows.Controls;

namespace BelbeRio.UI
{
    /// <summary>
    /// TreeLoadAnimation.xaml 的交互逻辑
    /// </summary>
    public partial class TreeLoadAnimation : UserControl
    {
        public TreeLoadAnimation()
        {
            InitializeComponent();
        }
    }
}
