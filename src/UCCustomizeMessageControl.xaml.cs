/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCCustomizeMessageControl.xaml の相互作用ロジック
    /// </summary>
    public partial class UCCustomizeMessageControl : UserControl
    {
        public UCCustomizeMessageControl()
        {
            InitializeComponent();
        }
    }
}
