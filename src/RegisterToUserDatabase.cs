/*
 * Drives the dialogs that add a problem file to a user database, and provides path and naming
 * helpers that the importer also uses. RegisterUserProblem and RegisterLayoutedProblem first
 * settle on a target database. That is either the last search target or the ids carried in the
 * problem's attached XML, and otherwise a selection dialog. They then show a
 * RegisterToUserDatabaseWindow owned by a native window handle. The SearchInit and the latest
 * window are kept on the instance, so Problem reflects the most recent dialog. The static helpers
 * keep each problem folder under 1000 files and pick file names that are unused anywhere under a
 * database folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Interop;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// ユーザDBに登録するためのクラスです。
    /// </summary>
    public class RegisterToUserDatabase
    {
        /// <summary>
        /// Created on the first registration call and reused by later calls, including the target
        /// selection dialog, even when a later call passes a different viewID.
        /// </summary>
        private SearchInit searchInit = null;
        /// <summary>
        /// Holds the latest registration dialog so that Problem can read its result after
        /// ShowDialog returns.
        /// </summary>
        private RegisterToUserDatabaseWindow registUserProblemWindow = null;

        /// <summary>
        /// 一時的にコピーした問題の情報を取得します。
        /// </summary>
        public ProblemInfo Problem
        {
            get
            {
                if (this.registUserProblemWindow == null)
                {
                    return null;
                }
                else
                {
                    return this.registUserProblemWindow.Problem;
                }
            }
        }

        /// <summary>
        /// <see cref="RegisterToUserDatabase"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public RegisterToUserDatabase()
        {

        }

        /// <summary>
        /// 指定したファイルのコピーを作成し、ユーザDBに登録します。
        /// </summary>
        /// <param name="viewID">問題を登録するViewのID。</param>
        /// <param name="hwndOwner">このダイアログを所有するWindowのハンドル。</param>
        /// <param name="originalFilePath">問題ファイルのフルパス。</param>
        /// <param name="natieveFileName">問題ファイルのファイル名。</param>
        /// <param name="author">作者。</param>
        /// <param name="originalAuthor">引用元。</param>
        /// <param name="title">タイトル。</param>
        /// <param name="isLayout">レイアウト後かどうか。</param>
        /// <returns>ダイアログの処理が成功したかどうか。</returns>
        public bool? RegisterUserProblem(int viewID, IntPtr hwndOwner, string originalFilePath,
            string natieveFileName, string author, string originalAuthor, string title, bool isLayout)
        {
            try
            {
                if (this.searchInit == null)
                {
                    this.searchInit = new SearchInit(viewID, true);
                }

                Target target = null;
                // 最後に選択したデータベースがあれば取得
                if (this.searchInit != null)
                {
                    // The last searched database is tried first. Only when it resolves to nothing
                    // does the user get the selection dialog.
                    target = GlobalMethod.GetTargetFromID(searchInit.LastSearchTarget);
                }

                // データベースの選択
                if (target == null)
                {
                    target = this.getTarget(hwndOwner);
                }

                // それでもデータベースが無ければ終了
                if (target == null)
                {
                    return false;
                }

                this.registUserProblemWindow = new RegisterToUserDatabaseWindow(originalFilePath, natieveFileName, author,
                    originalAuthor, title, target, this.searchInit);

                // レイアウト後の問題かどうか
                this.registUserProblemWindow.IsLayout = isLayout;

                // 登録ダイアログの表示
                if (this.registUserProblemWindow != null)
                {
                    // Sets the owner from a raw handle, which makes the WPF dialog modal over the
                    // caller's native window.
                    WindowInteropHelper helper = new WindowInteropHelper(registUserProblemWindow);
                    helper.Owner = hwndOwner;

                    bool? result = registUserProblemWindow.ShowDialog();
                    if (result == true)
                    {
                        MessageBoxEx.Show("ユーザデータベースへの登録が完了しました。", MessageBoxImage.Asterisk);
                    }
                    // Returns the dialog's own result, and the completion message appears only for
                    // true.
                    return result;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and false is returned. The window is closed
                // so it does not stay open after a failure.
                MessageBoxEx.Show(ex.Message, MessageBoxImage.Error);
                if (this.registUserProblemWindow != null)
                {
                    this.registUserProblemWindow.Close();
                }
                return false;
            }
        }

        /// <summary>
        /// 指定したファイルのコピーを作成し、ユーザDBに登録します。
        /// </summary>
        /// <param name="viewID">問題を登録するViewのID。</param>
        /// <param name="hwndOwner">このダイアログを所有するWindowのハンドル。</param>
        /// <param name="originalFilePath">問題ファイルのフルパス。</param>
        /// <param name="title">タイトル。</param>
        /// <param name="author">作者。</param>
        /// <param name="originalAuthor">引用元。</param>
        /// <param name="natieveFileName">問題ファイルのファイル名。</param>
        /// <param name="informationData">問題に付加されているXMLファイルのxmlデータ。</param>
        /// <param name="isUDB">UDBからのデータかどうか。</param>
        /// <returns>ダイアログの処理が成功したかどうか。</returns>
        public bool? RegisterLayoutedProblem(int viewID, IntPtr hwndOwner, string originalFilePath, string title,
            string author, string originalAuthor, string natieveFileName, string informationData, bool isUDB)
        {
            try
            {
                if (this.searchInit == null)
                {
                    this.searchInit = new SearchInit(viewID, true);
                }

                XElement problemInfomationData = null;
                Target target = null;

                // 問題に付加されているXMLの中を見てデータベースIDを取得する
                XElement problemdata = null;
                // informationData is optional. When it is given it must be well-formed XML, or
                // Parse throws and the catch shows the error.
                if (!string.IsNullOrWhiteSpace(informationData))
                {
                    problemdata = XElement.Parse(informationData);
                }

                if (problemdata != null)
                {
                    // 検索ダイアログで選ばれたチャプター
                    string targetID = null;
                    XElement searchCondition = problemdata.Element("searchcondition");
                    if (searchCondition != null)
                    {
                        XElement conditions = searchCondition.Element("conditions");
                        if (conditions != null)
                        {
                            // The id chosen in the search dialog only ranks candidates, because
                            // target is resolved from the information elements below. Without
                            // probleminformations, the selection dialog is still shown.
                            targetID = (string)conditions.Attribute("id");
                        }
                    }

                    // 問題情報に付加されていた情報の取得（なくてもOK）
                    problemInfomationData = problemdata.Element("probleminformations");

                    // 問題情報のチェック
                    if (problemInfomationData != null)
                    {
                        // DBIDを含んでるか
                        IEnumerable<XElement> informations = problemInfomationData.Elements("information");
                        if (informations != null)
                        {
                            // 検索時に選ばれたidを持っているinformation
                            XElement targetInformation = null;

                            if (!string.IsNullOrWhiteSpace(targetID))
                            {
                                // Example: conditions id "B" with information ids A and B picks B.
                                // With ids A and C nothing matches, so the first, A, is used.
                                targetInformation = informations.Where(information =>
                                {
                                    return string.Compare((string)(information.Attribute("id")), targetID) == 0;
                                }).FirstOrDefault() ?? informations.FirstOrDefault();
                            }
                            else
                            {
                                targetInformation = informations.FirstOrDefault();
                            }

                            if (targetInformation != null)
                            {
                                // The id is read again from the chosen element, so the fallback
                                // element decides the target.
                                targetID = (string)(targetInformation.Attribute("id"));
                                // 対象のDB
                                target = GlobalMethod.GetTargetFromID(targetID);
                            }
                        }
                    }
                }

                // 問題にもとからDBIDが付加されていない場合
                if (target == null)
                {
                    // データベースの選択
                    target = this.getTarget(hwndOwner);

                    // それでもデータベースが無ければ終了
                    if (target == null)
                    {
                        return false;
                    }
                }

                // Uses a different window constructor from RegisterUserProblem: title and file
                // name swap positions, and the attached information and the isUDB flag are passed
                // as well.
                this.registUserProblemWindow = new RegisterToUserDatabaseWindow(originalFilePath, title, author,
                    originalAuthor, natieveFileName, target, problemInfomationData, isUDB, this.searchInit);

                // 登録ダイアログの表示
                if (this.registUserProblemWindow != null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(registUserProblemWindow);
                    helper.Owner = hwndOwner;

                    bool? result = registUserProblemWindow.ShowDialog();
                    if (result == true)
                    {
                        MessageBoxEx.Show("ユーザデータベースへの登録が完了しました。", MessageBoxImage.Asterisk);
                    }
                    return result;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // On failure the window reference is dropped rather than closed, so Problem then
                // returns null.
                this.registUserProblemWindow = null;
                MessageBoxEx.Show(ex.Message, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// 登録済みの旧バージョンのユーザDBを新バージョンにインポートします。
        /// </summary>
        public void RegisterOldData()
        {
            try
            {
                ImportUDB importUDB = new ImportUDB();
                DirectoryInfo importDirectoryInfo = new DirectoryInfo(GlobalMethod.CYTETECOldPath);
                if (importDirectoryInfo != null && importDirectoryInfo.Exists)
                {
                    // Each *_U folder under the old install path is imported as one old-format
                    // database. ImportOldUDB handles its own errors and its results are not read,
                    // so the outer catch only covers listing the folders.
                    DirectoryInfo[] udbDirectoryInfo = importDirectoryInfo.GetDirectories("*_U");
                    foreach (DirectoryInfo info in udbDirectoryInfo)
                    {
                        importUDB.ImportOldUDB(info.FullName);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// データベースを取得します。
        /// </summary>
        /// <param name="hwndOwner"></param>
        /// <returns></returns>
        private Target getTarget(IntPtr hwndOwner)
        {
            SelectTargetWindow selectTargetWindow = new SelectTargetWindow(this.searchInit);

            WindowInteropHelper helper = new WindowInteropHelper(selectTargetWindow);
            helper.Owner = hwndOwner;

            Target target = null;
            // Only an explicit false counts as cancel. A dialog that closes any other way but has
            // no selection gets the error message below.
            if (selectTargetWindow.ShowDialog() == false)
            {
                return null;
            }
            else
            {
                target = selectTargetWindow.SelectedTarget;
            }

            if (target == null)
            {
                MessageBoxEx.Show("登録対象の情報取得に失敗しました。", MessageBoxImage.Error);
                return null;
            }

            return target;
        }

        /// <summary>
        /// 指定したデータベースのオーサリングモード前のディレクトリ情報を取得します。
        /// </summary>
        /// <param name="target">チャプター情報。</param>
        /// <returns></returns>
        public static string GetTargetDirectory(Target target)
        {
            // Example: a target whose Directory is "DB01" maps to DB01 under the user database
            // root, the folder ImportUDB fills and ExportUDB zips as part of that root.
            if (target != null)
            {
                // データベースのDBディレクトリ
                return Path.Combine(GlobalMethod.STDBUDBDataPath, target.Directory);
            }
            return null;
        }

        /// <summary>
        /// 指定したデータベースのオーサリングモード前の問題情報ファイルのフルパスを取得します。
        /// </summary>
        /// <param name="target">チャプター情報。</param>
        /// <returns></returns>
        public static string GetTargetProblemInfoPath(Target target)
        {
            // A null target gives null rather than a path.
            if (target != null)
            {
                // データベースのDBディレクトリ
                string databasePath = GetTargetDirectory(target);
                if (databasePath != null)
                {
                    // データベースのDBディレクトリ
                    return Path.Combine(databasePath, "problem_info.xml");
                }
            }
            return null;
        }

        /// <summary>
        /// ユーザDBで使用する問題ファイルのファイル名を取得します。
        /// (特定のフォルダの下で問題ファイルの数が1000以上にならないように、フォルダ内でランダムにファイル名を作成します。)
        /// </summary>
        /// <returns>ファイル名。</returns>
        public static string GetRandomFileNameForUDB(DirectoryInfo directoryInfo)
        {
            string fileName = null;
            Random r = new Random();

            int ranNum = 0;

            FileInfo[] existingFiles = null;
            // ファイルがすでに存在したら繰り返す。
            do
            {
                ranNum = r.Next();
                // r.Next() is never negative, so the modulo leaves 0 to 999999. d7 pads to seven
                // digits, so 1234567 becomes 234567 and the name U0234567.SDW, and the digit after
                // U is always 0.
                ranNum %= 1000000;

                // ファイル名の作成
                fileName = string.Format("U{0:d7}.SDW", ranNum);

                // Searches the whole tree under the folder, so a name is unique across all its
                // subfolders. The loop repeats until an unused name is found.
                existingFiles = directoryInfo.GetFiles(fileName, SearchOption.AllDirectories);

            } while (existingFiles.Count() != 0);

            return fileName;
        }

        /// <summary>
        /// directoryInfoが示すフォルダ内にあるサブフォルダの中で、
        /// フォルダ内ファイルが1000未満のサブフォルダのフォルダ名を取得します。
        /// (ない場合は新しくサブフォルダを作って、そのフォルダ名を取得)
        /// </summary>
        /// <param name="directoryInfo"></param>
        /// <returns>フォルダ名</returns>
        public static string GetDirectoryHasUnder1000Files(DirectoryInfo directoryInfo)
        {
            string directoryName = null;

            DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();

            foreach (DirectoryInfo sub in subDirectories)
            {
                // Subfolders are taken in the order GetDirectories returns them, and the first
                // with fewer than 1000 files is used. Files inside a subfolder's own subfolders
                // are not counted.
                if (sub.GetFiles().Count() < 1000)
                {
                    directoryName = sub.Name;
                    break;
                }
            }

            if (directoryName == null)
            {
                // When no subfolder has room, the new name is the current subfolder count: three
                // full subfolders give "3". CreateSubdirectory leaves an existing folder of that
                // name as it is.
                directoryName = subDirectories.Count().ToString();
                directoryInfo.CreateSubdirectory(directoryName);
            }

            return directoryName;
        }

    }
}
