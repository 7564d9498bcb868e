/*
 * Modal picker that hosts a target selection control and closes as soon as the control reports a
 * target, exposing the choice as SelectedTarget.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// SelectTargetWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectTargetWindow : WindowBase
    {
        /// <summary>選択された登録対象</summary>
        public Target SelectedTarget { get; private set; }

        public SelectTargetWindow(SearchInit searchInit)
        {
            this.InitializeComponent();
            // SelectedTarget stays null when the dialog closes without a selection.
            this.SelectedTarget = null;

            // The control uses the caller's search initialization, so it offers the same targets
            // as the search screen.
            UCSelectSearchTarget ucSelectSearchTarget = new UCSelectSearchTarget(searchInit, null, false);

            this.frameSearchMain.Child = ucSelectSearchTarget;

            // 対象が選ばれた場合のイベント
            ucSelectSearchTarget.TargetSelected += (selectedTarget) =>
            {
                this.SelectedTarget = selectedTarget;
                // Setting DialogResult closes the modal dialog, and ShowDialog then returns true
                // to the caller.
                this.DialogResult = true;
            };

            this.borderTitleBar.MouseLeftButtonDown += (c, d) => this.DragMove();
            this.Loaded += (sender, e) => this.setWindowSize();
        }

        /// <summary>
        /// ヘルプボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // This window uses a fixed help topic of its own.
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0753");
        }
    }
}
