/*
 * Dialog that asks for a start problem number. OK sets DialogResult to true only when the masked
 * editor's value parses as a nonzero integer. In every other case a message box is shown and the
 * window stays open.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search {
    public partial class SetStartProblemNoWindow : WindowBase
    {
        public SetStartProblemNoWindow()
        {
            InitializeComponent();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.xamMaskedEditorStartNo.Value != null)
            {
                int index = 0;
                // A non-null value can still fail to parse, and that case shows the same prompt as
                // an empty editor.
                if (!int.TryParse(this.xamMaskedEditorStartNo.Value.ToString(), out index))
                {
                    MessageBoxEx.Show("開始番号を入力してください。", MessageBoxImage.Asterisk);
                }
                else
                {
                    if (index == 0)
                    {
                        MessageBoxEx.Show("開始番号には1以上の値を入力してください。", MessageBoxImage.Asterisk);
                        return;
                    }
                    // Setting DialogResult closes the dialog and makes ShowDialog return true to
                    // the caller.
                    this.DialogResult = true;
                }
            }
            else
            {
                MessageBoxEx.Show("開始番号を入力してください。", MessageBoxImage.Asterisk);
            }
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // No owner is passed; "0709" is the help topic ID in the CYTETEC help file.
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0709");
        }
    }
}
