using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 読み込み中を表す回転する輪 (見た目は LoadingSpinner.xaml のテンプレート)
    /// </summary>
    public partial class LoadingSpinner : Control
    {
        public LoadingSpinner()
        {
            InitializeComponent();
        }
    }
}
