/*
 * Hosts the detailed search condition control for a named user database target, and
 * DataSourceDocument passes straight through to that control. The filter button saves the freeword
 * into the condition root and raises StartSearch. The subscriber runs the search itself and closes
 * this window on success.
 */
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// FilterUserProblemWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FilterUserProblemWindow : WindowBase
    {
        public XDocument DataSourceDocument
        {
            get => ucSearchDetailMain.DataSourceDocument;
            set => ucSearchDetailMain.DataSourceDocument = value;
        }

        public event EventHandler StartSearch;
        /// <summary>
        /// This delegate type hides System.EventHandler inside the class, so StartSearch uses it.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e);

        public FilterUserProblemWindow(string targetName)
        {
            InitializeComponent();
            textBlockRegisterTarget.Text = targetName;
            borderTitleBar.MouseLeftButtonDown += (c, d) =>
            {
                this.DragMove();
            };
            
            Loaded += (sender, e) =>
            {
                setWindowSize();
            };
        }


        private void buttonFilter_Click(object sender, RoutedEventArgs e)
        {
            var doc = DataSourceDocument;
            if (doc == null) return;
            var root = doc.Root;
            if (root == null) return;
            ucSearchDetailMain.ucSearchFromFreewordComboBox.SaveFreeword(root);
            // The subscriber reads DataSourceDocument, including the freeword just saved, to run
            // its search.
            StartSearch(this, EventArgs.Empty);
        }

        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            // Resets the conditions in the search control without starting a search.
            ucSearchDetailMain.ClearSearchConditions();
        }

        private void buttonDispSettingInformation_Click(object sender, RoutedEventArgs e)
        {
            //情報表示を開く
            ucSearchDetailMain.dialogWindowSettingInformation.WindowState = Infragistics.Controls.Interactions.WindowState.Normal;
        }

        /// <summary>
        /// [ヘルプ]ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0164");
        }

    }
}
