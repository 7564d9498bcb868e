/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search.Windows
{
    /// <summary>
    /// UCSelectAddOrSearch.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSelectAddOrSearch : UserControl
    {
        public UCSelectAddOrSearch()
        {
            InitializeComponent();
        }
    }
}
