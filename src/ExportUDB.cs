/*
 * Packs the whole user database folder into a .sudb zip file that the user picks, and reports the
 * outcome through ExportResult. Run refuses to export when the folder is missing or holds no
 * problem_info.xml. It encodes zip entry names in Shift_JIS so that the importer can read them
 * back. Failures leave a fixed text in LastErrorMessage.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    class ExportUDB
    {
        /// <summary>
        /// エクスポートの結果リストです。
        /// </summary>
        public enum ExportResult
        {
            /// <summary>
            ///　成功
            /// </summary>
            Success = 0,

            /// <summary>
            /// キャンセル
            /// </summary>
            Cancel = 1,

            /// <summary>
            /// エラー
            /// </summary>
            Error = 2,

            /// <summary>
            /// データがない
            /// </summary>
            NoData = 3
        }

        private Encoding shift_jisEncoding = Encoding.GetEncoding("shift_jis");

        /// <summary>
        /// 最後に取得したエラーメッセージを取得します。
        /// </summary>
        public string LastErrorMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// 実行を行います。
        /// </summary>
        /// <returns></returns>
        public ExportResult Run()
        {
            this.LastErrorMessage = string.Empty;
            try
            {
                DirectoryInfo udbDirectory = new DirectoryInfo(GlobalMethod.STDBUDBDataPath);
                if (!udbDirectory.Exists)
                {
                    return ExportResult.NoData;
                }

                // Every subfolder is searched. A folder that holds only files other than
                // problem_info.xml counts as empty, and nothing is exported.
                FileInfo[] fileInfos = udbDirectory.GetFiles("problem_info.xml", 
                    SearchOption.AllDirectories);
                if (fileInfos == null || fileInfos.Count() < 1)
                {
                    return ExportResult.NoData;
                }

                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "Studyaid D.B.ユーザデータベースファイル(*.sudb)|*.sudb";
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return ExportResult.Cancel;
                }
                string savePath = saveFileDialog.FileName;

                if (udbDirectory.Exists)
                {
                    // ZipStrings.CodePage is a process-wide SharpZipLib setting. Setting Shift_JIS
                    // here matches what the importer sets before extracting, so Japanese entry
                    // names survive the round trip.
                    ZipStrings.CodePage = Encoding.GetEncoding("shift_jis").CodePage;
                    FastZip fastZip = new FastZip();
                    // Recursion is on and both filters are null, so no file or folder is excluded
                    // and the archive mirrors the whole user database folder.
                    fastZip.CreateZip(savePath, udbDirectory.FullName, true, (string)null, (string)null);
                }
                return ExportResult.Success;
            }
            catch (System.Exception)
            {
                // Any failure, whether in the dialog or while writing the zip, ends here with this
                // fixed message, and the exception text is dropped.
                this.LastErrorMessage = "エクスポート中にエラーが発生しました。\n" +
                    "エクスポートは完了していません。";

                return ExportResult.Error;
            }
        }
    }
}
