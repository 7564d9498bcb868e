/*
 * Tool window for importing and exporting user database data. Import can run in one of two modes.
 * Older data is imported from a folder with ImportOldUDB, and current data from a .sudb file with
 * ImportNowUDB. The user is asked which mode to use only when the converter path is set and the
 * folder exists; otherwise the current-format import runs directly. Each import or export result
 * is mapped to one message box. After import the temporary directory is deleted, and export shows
 * a wait cursor while it runs.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UDBManagerToolWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class UDBManagerToolWindow : WindowBase
    {
        public UDBManagerToolWindow()
        {
            InitializeComponent();
        }

        #region イベント
        /// <summary>
        /// 登録ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonRegister_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// 編集ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// インポートボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonImport_Click(object sender, RoutedEventArgs e)
        {
            // No is the default, so when the question is skipped the current-format file import
            // runs.
            MessageBoxResult selectBtn = MessageBoxResult.No;

            // The question appears only if the converter path is non-blank and that directory
            // exists.
            if (!String.IsNullOrWhiteSpace(GlobalMethod.CYTETECConverterPath) &&
                Directory.Exists(GlobalMethod.CYTETECConverterPath))
            {
                // No is the default button. Choosing Cancel ends the handler at the final else
                // branch without importing.
                selectBtn = MessageBoxEx.Show(
                    "Studyaid D.B.2011(Ver.16) 以前のユーザーデータベース情報をインポートしますか？\n\n" +
                    "Studyaid D.B.2011(Ver.16) 以前のユーザーデータベース情報をインポートする場合は[はい(Y)]を選択。\n" +
                    "そうでない場合は[いいえ(N)]を選択。", MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question, MessageBoxResult.No);
            }

            ImportUDB iudb = new ImportUDB();
            ImportUDB.ImportResult result;
            if (selectBtn == MessageBoxResult.Yes)
            {
                //以前のバージョンをインポートする

                var ofd = new System.Windows.Forms.FolderBrowserDialog();//VBと同じようにInputBoxの簡易版を使用するため、Forms.FolderBrowserDialogにする

                ofd.Description = "インポートするユーザーデータベースの登録フォルダーを選択してください。";
                // Only existing folders can be chosen.
                ofd.ShowNewFolderButton = false;

                // Cancelling returns before any import and also skips the temporary-directory
                // cleanup at the end.
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    //キャンセル時は処理を行わない
                    return;
                }

                result = iudb.ImportOldUDB(ofd.SelectedPath);
            }
            else if (selectBtn == MessageBoxResult.No)
            {
                //最新のユーザデータベースをインポートする
                var ofd = new System.Windows.Forms.OpenFileDialog();
                // The file dialog lists only files with the .sudb extension.
                ofd.Filter = "Studyaid D.B.ユーザデータベースファイル(*.sudb)|*.sudb";
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    //キャンセル時は処理を行わない
                    return;
                }

                result = iudb.ImportNowUDB(ofd.FileName);
            }
            else
            {
                return;
            }

            // The error text is built before the result is known, but only Error and Worning show
            // it. With LastImportData and LastMessage both empty, it is just the closing sentence
            // saying the import did not complete. With both set, it reads: the found-data line,
            // the message, a blank line, then that closing sentence.
            string errorMessage = string.Empty;
            if (!String.IsNullOrEmpty(iudb.LastImportData))
            {
                errorMessage = String.Format("指定したフォルダーには「{0}」のユーザーデータベース情報がみつかりましたが、\n", iudb.LastImportData);
            }
            if (!String.IsNullOrEmpty(iudb.LastMessage))
            {
                errorMessage += string.Format("{0}\n\n", iudb.LastMessage);
            }
            errorMessage += "インポートは正しく完了しませんでした。";

            switch (result)
            {
                case ImportUDB.ImportResult.Success:
                    MessageBoxEx.Show("インポートが完了しました。", MessageBoxImage.Information);
                    break;
                case ImportUDB.ImportResult.NoData:
                    MessageBoxEx.Show(
                        "指定したフォルダーには有効なユーザーデータベース情報が見つかりませんでした。\n", MessageBoxImage.Information);
                    break;
                case ImportUDB.ImportResult.Error:
                    // Error and Worning both show the same assembled text with the Hand icon.
                    MessageBoxEx.Show(errorMessage, MessageBoxImage.Hand);
                    break;
                case ImportUDB.ImportResult.NotInstall:
                    MessageBoxEx.Show("指定したフォルダーにあるユーザーデータベースのインポート先となるデータベースがインストールされていません。\nインポートは実行されませんでした。", MessageBoxImage.Information);
                    break;
                case ImportUDB.ImportResult.ContainError:
                    MessageBoxEx.Show(
                        "インポートが終了しましたが、一部のユーザーデータベースはインポートされませんでした。",
                        MessageBoxImage.Exclamation);
                    break;
                case ImportUDB.ImportResult.Worning:
                    MessageBoxEx.Show(errorMessage, MessageBoxImage.Hand);
                    break;
                // Any other result value shows no message.
                default:
                    break;
            }
            // Cleanup runs after the result has been handled, for every result value, including
            // those that show no message.
            iudb.DeleteUDBTempDirectory();
        }

        /// <summary>
        /// エクスポートボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonExport_Click(object sender, RoutedEventArgs e)
        {
            // UDBデータをエクスポート
            this.Cursor = Cursors.Wait;
            // The wait cursor is already set before the exporter is created and run.
            ExportUDB eudb = new ExportUDB();
            switch (eudb.Run())
            {
                case ExportUDB.ExportResult.Success:
                    MessageBoxEx.Show("エクスポートが完了しました。", MessageBoxImage.Information);
                    break;
                case ExportUDB.ExportResult.NoData:
                    MessageBoxEx.Show("ユーザーデータベースには1問も登録されていないため、エクスポートを実行しませんでした。", MessageBoxImage.Information);
                    break;
                case ExportUDB.ExportResult.Error:
                    // On error, the exporter's own last error message is shown.
                    MessageBoxEx.Show(eudb.LastErrorMessage, MessageBoxImage.Hand);
                    break;
                default:
                    break;
            }
            // The arrow cursor comes back only after the result message has been shown.
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// ヘルプボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the application's help file at a fixed topic ID.
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0161");
        }

        #endregion
    }
}
