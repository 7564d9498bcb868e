/*
 * Dialog in which the user enters how many questions to pick at random. The OK handler accepts the
 * masked editor's value only when it parses as a nonzero integer, and only then sets DialogResult;
 * any other input shows a message and leaves the window open.
 */
using System.Windows;
using System.Windows.Controls;

namespace  Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// ランダム抽出設定ウィンドウ
    /// </summary>
    public partial class SetRandomSelectCountWindow : WindowBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SetRandomSelectCountWindow()
        {
            this.InitializeComponent();
        }

        #region PrivateMethod

        /// <summary>
        /// OKボタンが押されたイベント
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void buttonOK_Click( object sender, RoutedEventArgs e )
        {
            if ( xamMaskedEditorSelectCount.Value != null )
            {
                int value = 0;
                // The value is turned into text before parsing, so any value whose text is not an
                // integer, such as "abc", fails here.
                if ( !int.TryParse( xamMaskedEditorSelectCount.Value.ToString(), out value ) )
                {
                    MessageBoxEx.Show( "問題数を入力してください。", MessageBoxImage.Asterisk );
                    return;
                }

                if ( value == 0 )
                {
                    MessageBoxEx.Show( "問題数には1以上の値を入力してください。", MessageBoxImage.Asterisk );
                    return;
                }

                // Setting DialogResult closes a window opened with ShowDialog and returns true to
                // the caller.
                DialogResult = true;
            }
            else
            {
                // An empty editor gets the same message as unparseable input.
                MessageBoxEx.Show( "問題数を入力してください。", MessageBoxImage.Asterisk );
                return;
            }
        }

        /// <summary>
        /// ヘルプボタンが押されたイベント
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void buttonHelp_Click( object sender, RoutedEventArgs e )
        {
            // Opens the help file at a fixed topic identifier, with no owner control.
            System.Windows.Forms.Help.ShowHelp( null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0707" );
        }

        #endregion
    }
}
