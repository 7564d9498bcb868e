/*
 * Static helpers for this search code: file and directory operations that reset attributes before
 * they write, copy or delete, lazily cached paths derived from the entry assembly's location, and
 * builders that turn data-folder XML into search lists. Most path properties compute their value
 * once into a private static field and reuse it, and they build on each other: data and cache
 * paths come from the root path, which comes from the executable path. File helpers report results
 * as bool? or ResultType, with null or Error standing for a caught exception, so most callers
 * never see a throw. Target, package and cache helpers read shared state from other global tables
 * and from the lazily loaded SearchTargetData.
 */
using Dorlania.CYTETEC.PrintCreator.Search;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Microsoft.VisualBasic;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// デバッグ側で使用する共通メソッド群
    /// </summary>
    public class GlobalMethod
    {
        /// <summary>
        /// 取得したファイルバージョンの情報
        /// </summary>
        public enum GetXMLFileVersionReturnValue
        {
            /// <summary>
            /// 取得成功
            /// </summary>
            Success = 0,

            /// <summary>
            /// ファイルが存在しない
            /// </summary>
            NoExist = 1,

            /// <summary>
            /// バージョン情報無し
            /// </summary>
            NoVersion = 2,
        }

        /// <summary>SaveXDocument処理結果</summary>
        public enum ResultType
        {
            /// <summary>エラー</summary>
            Error = -1,

            /// <summary>成功</summary>
            Success = 0,

            /// <summary>コピー・移動元ディレクトリが見つからない</summary>
            SourceNotFound = 1,

            /// <summary>コピー・移動先に同名ディレクトリが存在し、置換が無効</summary>
            DestExist = 2
        }

        #region 定数定義

        /// <summary>STDBインストールディレクトリ情報</summary>
        private static string cytetecExePath = null;

        /// <summary>STDBヘルプファイルのフルパス情報</summary>
        private static string cytetecHelpPath = null;

        /// <summary>STDBのルートディレクトリ情報</summary>
        private static string cytetecRootPath = null;

        /// <summary>STDBのドキュメントルートディレクトリ情報</summary>
        private static string cytetecDataPath = null;

        /// <summary>CYTETEC UDBデータルートディレクトリ情報</summary>
        private static string cytetecUDBDataPath = null;

        /// <summary>CYTETECApplicationDataディレクトリ情報</summary>
        private static string cytetecAppPath = null;

        /// <summary>STDBの一時データディレクトリ情報</summary>
        private static string cytetecTempPath = null;

        /// <summary>STDBのプレビュー画像格納ディレクトリ情報</summary>
        private static string cytetecPreviewImagePath = null;

        /// <summary>STDBの相関配置から生成するプレビュー画像格納ディレクトリ情報</summary>
        private static string cytetecPreviewImageForRelatedPath = null;

        /// <summary>STDBの選択問題から生成するプレビュー画像格納ディレクトリ情報</summary>
        private static string cytetecPreviewImageForSelectedProblemPath = null;

        /// <summary>STDBのデータ変換実行ファイル格納ディレクトリ情報</summary>
        private static string cytetecConverterPath = null;

        /// <summary>STDBに存在しているデータの一部一時退避先パス情報</summary>
        private static string cytetecOldPath = null;

        /// <summary>STDBのキャッシュフォルダ情報</summary>
        private static string cytetecCacheDataPath = null;

        /// <summary>WebView2ディレクトリ情報</summary>
        private static string webView2Path = null;

        /// <summary>
        /// 収録ターゲット情報
        /// </summary>
        private static SearchTarget searchTargetData = null;

        /// <summary>挿絵イメージの表示状態</summary>
        private static bool bookImageVisible = true;

        #endregion

        #region INI読み込みなど

        /// <summary>
        /// iniファイルから値の取得
        /// </summary>
        /// <param name="lpAppName">セクション名</param>
        /// <param name="lpKeyName">キー</param>
        /// <param name="lpDefault">キーが見つからない場合の値</param>
        /// <param name="lpReturnedString">値を格納するバッファ</param>
        /// <param name="nSize">バッファのサイズ</param>
        /// <param name="lpFileName">ファイル名</param>
        /// <returns>成功：coreから値取得成功の情報</returns>
        [DllImport("kernel32.dll")]
        private static extern uint GetPrivateProfileString(System.String lpAppName,
            System.String lpKeyName, System.String lpDefault, System.Text.StringBuilder lpReturnedString,
            uint nSize, System.String lpFileName);

        #endregion

        #region ファイル・ディレクトリ操作

        /// <summary>
        /// XMLファイルの保存
        /// </summary>
        /// <param name="saveDocument">保存するXmlDocument</param>
        /// <param name="saveFilePath">保存先ファイルパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? SaveXDocument(XDocument saveDocument, string saveFilePath)
        {
            // Returns true after writing, false only when the document is null, and null when any
            // step throws, so callers that care whether an exception happened must tell false from
            // null.
            try
            {
                if (saveDocument == null) return false;

                // Creates any missing folders on the target path first. A bare file name with no
                // folder yields an empty directory string, which CreateDirectory rejects, so such
                // a path ends in the null result.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));

                // An existing file may be read-only, and Save cannot overwrite it in that state,
                // so its attributes are reset to Normal first.
                if (System.IO.File.Exists(saveFilePath)) System.IO.File.SetAttributes(saveFilePath, FileAttributes.Normal);

                saveDocument.Save(saveFilePath);

                return true;
            }
            catch (Exception)
            {
                // 例外発生しているのでエラーを返す
                return null;
            }
        }

        /// <summary>
        /// ディレクトリのコピー
        /// </summary>
        /// <param name="sourcePath">コピーするディレクトリのパス</param>
        /// <param name="destPath">先のファイルパス</param>
        /// <param name="isReplace">同名のファイルを意思表示で置換するか/しないか、未指定であれば、コピーは実行されない</param>
        /// <returns>ResultType結果</returns>
        public static ResultType DirectoryCopy(string sourcePath, string destPath, bool? isReplace)
        {
            // Results by case when the destination exists: isReplace null gives DestExist and
            // nothing is touched. isReplace true with an existing source deletes the destination
            // and rebuilds it. isReplace false keeps the destination and copies into it, so files
            // with matching names are overwritten and other files remain.
            try
            {
                // DirectoryInfo caches existence when it is first queried, which is why the code
                // calls Refresh after deleting or creating the destination.
                DirectoryInfo source = new DirectoryInfo(sourcePath);
                DirectoryInfo dest = new DirectoryInfo(destPath);

                // 先が存在する場合
                if (dest.Exists)
                {
                    // 置き換える場合、先を削除する（コピー元が無い場合は削除しない）
                    if (isReplace == true && source.Exists) DirectoryDelete(dest);

                    // 置き換えを決めていない場合、エラーとする
                    else if (isReplace == null) return ResultType.DestExist;

                    // After the delete above, the cached Exists value would still say true;
                    // refreshing it lets the creation branch below run.
                    dest.Refresh();
                }

                // This check runs after the destination step. With isReplace true and a missing
                // source, the destination is left as it was when SourceNotFound is returned.
                if (!source.Exists) return ResultType.SourceNotFound;

                // ディレクトリを作成
                if (!dest.Exists)
                {
                    // Any result other than true aborts the copy as Error, including false for a
                    // path that has no parent.
                    if (DirectoryCreate(dest) != true) return ResultType.Error;

                    // Refreshes the cached state so it reflects the folder that was just created.
                    dest.Refresh();
                }

                // ディレクトリを通常属性に変更する
                dest.Attributes = FileAttributes.Normal;

                // コピー元のディレクトリにあるすべてのファイルを、コピー先ディレクトリにコピーする
                foreach (FileInfo file in source.GetFiles())
                {
                    // Each file is copied with overwrite. FileCopy clears the attributes of an
                    // existing target first and catches its own exceptions, so a single failed
                    // file does not end the loop.
                    FileCopy(file, Path.Combine(dest.FullName, file.Name));
                }

                // コピー元のディレクトリにあるすべてのサブ・ディレクトリに対して、再帰的な呼び出しを行う
                foreach (DirectoryInfo subDir in source.GetDirectories())
                {
                    // The same isReplace value is passed down, so each subfolder applies the same
                    // rule on its own. Only Error stops the walk; DestExist or SourceNotFound from
                    // a subfolder is ignored and copying goes on with the next one.
                    if(DirectoryCopy(subDir.FullName, Path.Combine(dest.FullName, subDir.Name), isReplace) == ResultType.Error)
                    {
                        return ResultType.Error;
                    }
                }

                return ResultType.Success;
            }
            catch (Exception)
            {
                // Exceptions such as access denied while listing or setting attributes become
                // Error. Files already copied before the exception stay in place.
                return ResultType.Error;
            }
        }

        /// <summary>
        /// ディレクトリの作成
        /// </summary>
        /// <param name="sourcePath">作成するディレクトリのパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? DirectoryCreate(string sourcePath)
        {
            // An invalid path makes the DirectoryInfo constructor throw, and that exception
            // becomes null.
            try
            {
                DirectoryInfo source = new DirectoryInfo(sourcePath);
                return DirectoryCreate(source);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ディレクトリを作成するについて、存在しない親ディレクトリも作成する
        /// </summary>
        /// <param name="sourceDirectory">作成するディレクトリ情報</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? DirectoryCreate(DirectoryInfo sourceDirectory)
        {
            try
            {
                // Returns true once the folder is created, false for a null argument or a root
                // with no parent, and null on an exception.
                if (sourceDirectory == null) return false;

                // Recursion climbs to the first existing ancestor and then creates each level on
                // the way back. For C:\a\b\c with only C:\ present, it creates a, then b, then c.
                if (sourceDirectory.Parent != null)
                {
                    // 親ディレクトリ作成
                    if (!sourceDirectory.Parent.Exists)
                    {
                        // Only null stops here. A false from the parent call means the climb
                        // reached a root, and the Create below still runs.
                        if (DirectoryCreate(sourceDirectory.Parent) == null) return null;
                    }

                    // ディレクトリを通常属性に変更する
                    sourceDirectory.Parent.Refresh();
                    // The parent is reset to Normal so a read-only parent does not block creating
                    // the child beneath it.
                    sourceDirectory.Parent.Attributes = FileAttributes.Normal;

                    sourceDirectory.Create();
                }
                else
                {
                    // ルートの場合それ以上親が無いので、処理終了
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // 例外発生しているのでエラーを返す
                return null;
            }
        }

        /// <summary>
        /// ファイルの削除
        /// </summary>
        /// <param name="sourcePath">削除するファイルのフルパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? FileDelete(string sourcePath)
        {
            try
            {
                FileInfo source = new FileInfo(sourcePath);
                return FileDelete(source);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ファイルの削除
        /// </summary>
        /// <param name="sourceFile">削除するファイル情報</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? FileDelete(FileInfo sourceFile)
        {
            try
            {
                // Returns false for null or a missing file, so false means nothing was deleted
                // rather than that an error occurred.
                if (sourceFile == null) return false;

                if (sourceFile.Exists)
                {
                    // 通常属性に変更する
                    sourceFile.Attributes = FileAttributes.Normal;

                    // Attributes were reset to Normal just before, because deleting a read-only
                    // file fails.
                    sourceFile.Delete();
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // 例外発生しているのでエラーを返す
                return null;
            }
        }

        /// <summary>
        /// ファイル削除(読み取り専用も対応)
        /// </summary>
        /// <param name="sourcePath">削除するファイルのフルパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? FileDeleteReadOnly(string sourcePath)
        {
            // The existence test sits outside the try, so a missing file returns false directly;
            // only the later steps can produce null.
            if (!File.Exists(sourcePath)) return false;
            try
            {

                FileAttributes attributes = File.GetAttributes(sourcePath);
                // Only the ReadOnly bit is cleared, so ReadOnly|Archive becomes Archive.
                // FileDelete then resets every attribute to Normal anyway before deleting.
                attributes = attributes & ~FileAttributes.ReadOnly; // 読み取り専用の属性を外す
                File.SetAttributes(sourcePath, attributes);

                return FileDelete(sourcePath);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ファイルのコピー
        /// </summary>
        /// <param name="sourcePath">コピーするファイルのフルパス</param>
        /// <param name="destPath">先のファイルパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? FileCopy(string sourcePath, string destPath)
        {
            try
            {
                FileInfo source = new FileInfo(sourcePath);
                return FileCopy(source, destPath);
            }
            catch (Exception)
            {
                // 例外発生しているのでエラーを返す
                return null;
            }
        }

        /// <summary>
        /// ファイルのコピー
        /// </summary>
        /// <param name="sourceFile">コピーするファイル情報</param>
        /// <param name="destPath">先のファイルパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? FileCopy(FileInfo sourceFile, string destPath)
        {
            try
            {
                // Needs a non-null source and a non-blank destination; if either is missing the
                // result is false and the disk is not touched.
                if (sourceFile == null || string.IsNullOrWhiteSpace(destPath)) return false;
                FileInfo destFile = new FileInfo(destPath);
                if (destFile == null) return false;

                // An existing target may be read-only. Clearing it lets CopyTo overwrite it.
                if (destFile.Exists) destFile.Attributes = FileAttributes.Normal;
                // The destination folder must already exist, and callers such as DirectoryCopy
                // create it beforehand. When it is absent, CopyTo is skipped and the method still
                // reaches the true result.
                if (destFile.Directory != null && destFile.Directory.Exists)
                {
                    destFile.Directory.Attributes = FileAttributes.Normal;

                    // Overwrite is true, so an existing target file is replaced instead of raising
                    // an error.
                    sourceFile.CopyTo(destPath, true);
                }

                if (destFile.Exists) destFile.Attributes = FileAttributes.Normal;

                return true;
            }
            catch (Exception)
            {
                // 例外発生しているのでエラーを返す
                return null;
            }
        }

        /// <summary>
        /// ディレクトリを全て削除する
        /// </summary>
        /// <param name="sourcePath">削除するディレクトリのパス</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? DirectoryDelete(string sourcePath)
        {
            try
            {
                DirectoryInfo source = new DirectoryInfo(sourcePath);
                return DirectoryDelete(source);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ディレクトリを全て削除する
        /// </summary>
        /// <param name="sourceDirectory">削除するディレクトリ情報</param>
        /// <returns>成功：true / 失敗：false</returns>
        public static bool? DirectoryDelete(DirectoryInfo sourceDirectory)
        {
            try
            {
                // Returns false when the argument is null or the folder is absent, true after
                // deletion, and null when any nested delete returns null or anything throws.
                if (sourceDirectory == null) return false;

                if (sourceDirectory.Exists)
                {
                    // ディレクトリ内のファイルを通常属性に変更する（読取専用だと削除できないため）
#pragma warning disable SA1116 // Split parameters should start on line after declaration
                    sourceDirectory.Attributes = FileAttributes.Normal;
#pragma warning restore SA1116 // Split parameters should start on line after declaration

                    // ディレクトリの削除
                    foreach (DirectoryInfo dir in sourceDirectory.GetDirectories())
                        if (DirectoryDelete(dir) == null) return null;

                    // Subfolders are emptied first by recursion. Each file is then deleted through
                    // FileDelete so that read-only files get their attributes reset. A null from
                    // either step stops the walk at once, leaving whatever was not yet deleted.
                    foreach (FileInfo file in sourceDirectory.GetFiles())
                        if (FileDelete(file) == null) return null;

                    // Removes the folder itself. The recursive flag keeps the call from failing if
                    // anything is still inside.
                    sourceDirectory.Delete(true);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ディレクトリの移動
        /// </summary>
        /// <param name="sourcePath">移動するディレクトリのパス</param>
        /// <param name="destPath">先のファイルパス</param>
        /// <param name="isReplace">同名のファイルを意思表示で置換するか/しないか、未指定であれば、コピーは実行されない</param>
        /// <returns>ResultType結果</returns>
        public static ResultType DirectoryMove(string sourcePath, string destPath, bool? isReplace)
        {
            // Unlike DirectoryCopy, the source check comes first, so a missing source returns
            // SourceNotFound before the destination is examined or deleted.
            try
            {
                DirectoryInfo source = new DirectoryInfo(sourcePath);
                DirectoryInfo dest = new DirectoryInfo(destPath);

                if (!source.Exists) return ResultType.SourceNotFound;
                // With isReplace false and the destination present, nothing is deleted here.
                // MoveTo below then throws because the target exists, and the result is Error.
                if (dest.Exists)
                {
                    // 置き換える場合、先を削除する
                    if (isReplace == true) DirectoryDelete(dest);

                    // 置き換えを決めていない場合、エラーとする
                    else if (isReplace == null) return ResultType.DestExist;
                }
                else {
                    // 上位ディレクトリが存在しなければ事前に作成する
                    var parentDir = Path.GetDirectoryName(destPath);
                    // Only the immediate parent is checked. DirectoryCreate then builds every
                    // missing ancestor above it.
                    var destParent = new DirectoryInfo(parentDir);
                    if(!destParent.Exists)
                    {
                        DirectoryCreate(destParent);
                    }
                }

                // Renames the source folder to destPath. DirectoryInfo.MoveTo cannot move across
                // volumes and throws in that case, which also yields Error.
                source.MoveTo(destPath);

                return ResultType.Success;
            }
            catch (Exception)
            {
                return ResultType.Error;
            }
        }

        /// <summary>
        /// ファイルのバージョン情報を取得して比較し、バージョンが違う場合のみ現行ファイルを上書きする
        /// </summary>
        /// <param name="sourceFilePath">コピー元のファイル</param>
        /// <param name="destFilePath">コピー先のファイル</param>
        /// <returns>試験データなし：true / 試験データあり：false</returns>
        public static bool CopyFileWithExistCheckAndVersionCheck(string sourceFilePath, string destFilePath)
        {
            // Returns true when the destination ends up current. For any failure it shows an error
            // dialog and returns false; this covers a missing or unversioned source, a failed
            // copy, and an XML parse error thrown by GetXMLFileVersion.
            try
            {
                // 元ファイル取得
                double sourceVer = 0.0;
                // The source must exist and carry a parseable fileversion. NoExist and NoVersion
                // for the source both lead to the same not-found message.
                GetXMLFileVersionReturnValue ret = GetXMLFileVersion(sourceFilePath, ref sourceVer);
                if (ret != GetXMLFileVersionReturnValue.Success)
                {
                    throw new Exception(string.Format("インストール環境にデータが見つかりません。\nErrorFile: {0}", sourceFilePath));
                }

                // コピー先親フォルダのアクセスチェック・作成
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));

                // ユーザファイル取得
                bool? ans = null;
                double distVer = 0.0;
                ret = GetXMLFileVersion(destFilePath, ref distVer);

                // ユーザファイルのバージョン取得結果に応じて処理する
                switch (ret)
                {
                    // Example: source 1.2 and destination 1.1 differ, so the file is copied. Equal
                    // values such as 1.2 and 1.2 leave ans true without copying. The test is only
                    // for inequality, so a destination with a higher number is also overwritten.
                    case GetXMLFileVersionReturnValue.Success:
                        ans = true;
                        if (sourceVer != distVer)
                        {
                            ans = GlobalMethod.FileCopy(sourceFilePath, destFilePath);
                        }
                        break;

                    // ユーザ環境にデータが無いか、ファイルバージョンが無いので、必ず入れ替える
                    case GetXMLFileVersionReturnValue.NoExist:
                    // A destination that is absent, lacks the attribute, or holds an unparseable
                    // value is always replaced.
                    case GetXMLFileVersionReturnValue.NoVersion:
                        ans = GlobalMethod.FileCopy(sourceFilePath, destFilePath);
                        break;
                    default:
                        break;
                }

                // 処理失敗
                if (ans != true)
                {
                    // Reached when FileCopy returned false or null. It sends that case down the
                    // same dialog path as the other failures.
                    throw new Exception("データの取得に失敗しました。");
                }

                return true;
            }
            catch (System.Exception exception)
            {
                MessageBoxEx.Show(exception.Message, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// XMLファイルのバージョン番号を取得
        /// </summary>
        /// <param name="filePath">バージョンを取得するファイルパス</param>
        /// <param name="version">バージョン番号</param>
        /// <returns>バージョン取得成功の情報</returns>
        public static GetXMLFileVersionReturnValue GetXMLFileVersion(string filePath, ref double version)
        {
            // version is reset first, so on every result other than Success the caller sees 0.0.
            version = 0.0;

            // ファイルが存在しない
            if (!System.IO.File.Exists(filePath))
                return GetXMLFileVersionReturnValue.NoExist;

            // XMLファイルを読み込む
            var xDocument = XDocument.Load(filePath);
            // XDocument.Load throws on malformed XML instead of returning null. That exception is
            // not caught here and passes to the caller.
            if (xDocument == null)
                return GetXMLFileVersionReturnValue.NoExist;

            // バージョン情報読み込み
            var xFileVersion = xDocument.Root.Attribute("fileversion");
            // A root with no fileversion attribute gives NoVersion.
            if (xFileVersion == null)
                return GetXMLFileVersionReturnValue.NoVersion;
            // Double.TryParse without a format provider uses the current culture's number format.
            // On failure, version is 0 and NoVersion is returned.
            if (System.Double.TryParse(xFileVersion.Value, out version))
                return GetXMLFileVersionReturnValue.Success;

            // バージョン取得失敗
            return GetXMLFileVersionReturnValue.NoVersion;
        }

        /// <summary>
        /// 教科の文字を取得する
        /// </summary>
        /// <param name="targetDirectory">検索対象のディレクトリ</param>
        /// <returns>教科文字</returns>
        public static string GetSubjectString(string targetDirectory)
        {
            // 値を取得
            var result = getSubjectStringBase(targetDirectory);

            // 取得した教科条件のデータがあるが、対象条件に含まれていない場合、教科は返さない
            if (!string.IsNullOrEmpty(result) && GlobalSearchInit.RelationFilterElement[result] == null)
            {
                // Example: math\g1 yields math from getSubjectStringBase. If the
                // RelationFilterElement indexer returns null for math, the caller gets an empty
                // string instead. A null or empty input passes through unchanged.
                return string.Empty;
            }

            return result;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// STDBインストールディレクトリのフルパスを取得する
        /// </summary>
        public static string CYTETECExePath
        {
            get
            {
                // Computed once from the entry assembly's location and then cached. The root,
                // data, help and WebView2 paths all derive from this value.
                if (GlobalMethod.cytetecExePath == null)
                {
                    GlobalMethod.cytetecExePath = Path.GetDirectoryName(Common.Reflection.Assembly.GetEntryAssemblyLocation());
                }

                return GlobalMethod.cytetecExePath;
            }
        }

        /// <summary>
        /// STDBヘルプファイルのフルパスを取得する
        /// </summary>
        public static string CYTETECHelpPath
        {
            get
            {
                if (GlobalMethod.cytetecHelpPath == null)
                {
                    GlobalMethod.cytetecHelpPath = Path.Combine(CYTETECExePath, "cytetec.chm");
                }

                return GlobalMethod.cytetecHelpPath;
            }
        }

        /// <summary>
        /// STDBのルートディレクトリを取得する
        /// </summary>
        public static string CYTETECRootPath
        {
            get
            {
                if (GlobalMethod.cytetecRootPath == null)
                {
                    // Goes two levels above the executable folder. For an executable folder
                    // C:\A\B\bin, the first call gives C:\A\B and the second gives C:\A.
                    GlobalMethod.cytetecRootPath = Path.GetDirectoryName(Path.GetDirectoryName(CYTETECExePath));
                }

                return GlobalMethod.cytetecRootPath;
            }
        }

        /// <summary>
        /// STDBのデータルートディレクトリを取得する
        /// </summary>
        public static string CYTETECDataPath
        {
            get
            {
                if (GlobalMethod.cytetecDataPath == null)
                {
                    // The data folder sits directly under the root, e.g. C:\A\Data. The converter,
                    // old, cache and install-package paths are built on it.
                    GlobalMethod.cytetecDataPath = Path.Combine(CYTETECRootPath, "Data");
                }

                return GlobalMethod.cytetecDataPath;
            }
        }

        /// <summary>
        /// CYTETEC UDBデータのルートディレクトリを取得する
        /// </summary>
        public static string STDBUDBDataPath
        {
            get
            {
                if (GlobalMethod.cytetecUDBDataPath == null)
                {
                    // Built on CYTETECAppPath, so the first read here also creates the
                    // application-data folder. The UDB folder itself is not created.
                    GlobalMethod.cytetecUDBDataPath = Path.Combine(CYTETECAppPath, "UDB");
                }

                return cytetecUDBDataPath;
            }
        }

        /// <summary>
        /// STDB履歴データのディレクトリPathを取得・設定する
        /// </summary>
        public static string CYTETECRirekiPath
        {
            // Plain auto-property with no default. It stays null until some caller assigns it.
            get;
            set;
        }

        /// <summary>
        /// STDBのApplicationDataディレクトリを取得する
        /// </summary>
        public static string CYTETECAppPath
        {
            get
            {
                if (cytetecAppPath == null)
                {
                    // Combines the roaming application-data folder, a fixed subfolder name and the
                    // encoded install location from getExeDirectoryName, so each install location
                    // gets its own folder.
                    cytetecAppPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DORLANIA", getExeDirectoryName());
                    // The folder is created only when the path is first computed. If it is removed
                    // later, later reads do not recreate it, unlike CYTETECTempPath.
                    if (!Directory.Exists(cytetecAppPath)) Directory.CreateDirectory(cytetecAppPath);
                }

                return cytetecAppPath;
            }
        }

        /// <summary>
        /// STDBのデータ変換実行ファイル格納ディレクトリを取得する
        /// </summary>
        public static string CYTETECConverterPath
        {
            get
            {
                if (GlobalMethod.cytetecConverterPath == null)
                {
                    // Neither this folder nor the Old folder below is created on read; callers
                    // must create them if needed.
                    GlobalMethod.cytetecConverterPath = Path.Combine(GlobalMethod.CYTETECDataPath, "Converter");
                }

                return GlobalMethod.cytetecConverterPath;
            }
        }

        /// <summary>
        /// STDBに存在しているデータの一部一時退避先パスを取得する
        /// </summary>
        public static string CYTETECOldPath
        {
            get
            {
                if (GlobalMethod.cytetecOldPath == null)
                {
                    GlobalMethod.cytetecOldPath = Path.Combine(GlobalMethod.CYTETECDataPath, "Old");
                }

                return GlobalMethod.cytetecOldPath;
            }
        }

        /// <summary>
        /// STDBの一時データディレクトリを取得する
        /// </summary>
        public static string CYTETECTempPath
        {
            get
            {
                if (GlobalMethod.cytetecTempPath == null)
                {
                    // Uses the same encoded install name as the application-data path, under the
                    // user temp folder.
                    GlobalMethod.cytetecTempPath = Path.Combine(Path.GetTempPath(), "DORLANIA", getExeDirectoryName());
                }

                // Existence is checked on every read, so the temp folder is recreated even if
                // something deleted it between calls.
                if (!Directory.Exists(cytetecTempPath)) Directory.CreateDirectory(cytetecTempPath);

                return GlobalMethod.cytetecTempPath;
            }
        }

        /// <summary>
        /// STDBのプレビュー画像格納ディレクトリを取得する
        /// </summary>
        public static string CYTETECPreviewImagePath
        {
            get
            {
                if (GlobalMethod.cytetecPreviewImagePath == null)
                {
                    // Reading CYTETECTempPath first ensures the parent exists before this preview
                    // folder is created; Preview2 and Preview3 below follow the same pattern.
                    GlobalMethod.cytetecPreviewImagePath = Path.Combine(CYTETECTempPath, "Preview");
                }

                if (!Directory.Exists(cytetecPreviewImagePath)) Directory.CreateDirectory(cytetecPreviewImagePath);

                return GlobalMethod.cytetecPreviewImagePath;
            }
        }

        /// <summary>
        /// STDBの相関配置から生成するプレビュー画像格納ディレクトリ
        /// </summary>
        public static string CYTETECPreviewImageForRelatedPath
        {
            get
            {
                if (GlobalMethod.cytetecPreviewImageForRelatedPath == null)
                {
                    GlobalMethod.cytetecPreviewImageForRelatedPath = Path.Combine(CYTETECTempPath, "Preview2");
                }

                if (!Directory.Exists(cytetecPreviewImageForRelatedPath)) Directory.CreateDirectory(cytetecPreviewImageForRelatedPath);

                return GlobalMethod.cytetecPreviewImageForRelatedPath;
            }
        }

        /// <summary>
        /// STDBの選択問題から生成するプレビュー画像格納ディレクトリ
        /// </summary>
        public static string CYTETECPreviewImageForSelectedProblemPath
        {
            get
            {
                if (GlobalMethod.cytetecPreviewImageForSelectedProblemPath == null)
                {
                    GlobalMethod.cytetecPreviewImageForSelectedProblemPath = Path.Combine(CYTETECTempPath, "Preview3");
                }

                if (!Directory.Exists(cytetecPreviewImageForSelectedProblemPath)) Directory.CreateDirectory(cytetecPreviewImageForSelectedProblemPath);

                return GlobalMethod.cytetecPreviewImageForSelectedProblemPath;
            }
        }

        /// <summary>
        /// STDBのキャッシュフォルダを取得する
        /// </summary>
        public static string CYTETECCacheDataPath
        {
            get
            {
                if (GlobalMethod.cytetecCacheDataPath == null)
                {
                    // The cache folder is not created here. SaveSearchCache and the cache checks
                    // below build file paths inside it.
                    GlobalMethod.cytetecCacheDataPath = Path.Combine(CYTETECDataPath, "Cache");
                }

                return GlobalMethod.cytetecCacheDataPath;
            }
        }

        /// <summary>
        /// Applicationフォルダに使用する実行Fileのディレクトリ名を取得する
        /// </summary>
        /// <returns>実行Fileのディレクトリ名</returns>
        private static string getExeDirectoryName()
        {
            // Example: root C:\A and executable folder C:\A\B\bin give C:\A\bin. After the
            // replacements this becomes C-A-BIN.
            string value = Path.Combine(CYTETECRootPath, Path.GetFileName(CYTETECExePath));
            value = value.Replace(":", "");
            // Order matters here. Underscores are doubled before hyphens become -_, so the
            // underscore added to a hyphen is not doubled again. Hyphens are rewritten before
            // backslashes become hyphens, so path separators are not rewritten a second time.
            value = value.Replace("_", "__");
            value = value.Replace("-", "-_");
            value = value.Replace("\\", "-");
            value = value.ToUpper();
            return value;
        }

        /// <summary>
        /// WebView2のルートディレクトリを取得する
        /// </summary>
        public static string WebView2Path
        {
            get
            {
                if (webView2Path == null)
                {
                    // Uses the parent of the executable folder, so an executable in C:\A\B\bin
                    // gives C:\A\B\WebView2.
                    webView2Path = Path.Combine(Path.GetDirectoryName(CYTETECExePath), "WebView2");
                }

                return GlobalMethod.webView2Path;
            }
        }

        /// <summary>
        /// 権限制限の表示をするか、しないかの判定をする
        /// </summary>
        public static bool IsDemo
        {
            // Not cached. Each read passes through to the common library's IsDemo value.
            get { return Dorlania.CYTETEC.Common.GlobalMethod.IsDemo; }
        }

        /// <summary>
        /// 挿絵イメージを見える状態にするか、見えない状態にするか設定する
        /// </summary>
        public static bool BookImageVisible
        {
            get
            {
                // Shared flag for the whole process, initialised to true.
                return GlobalMethod.bookImageVisible;
            }

            set
            {
                GlobalMethod.bookImageVisible = value;
            }
        }

        /// <summary>
        /// 収録データのないフォルダを示す文字列
        /// </summary>
        private static string subjectArea = null;

        #endregion

        /// <summary>リスト項目の初期選択インデックスを取得する
        /// </summary>
        /// <param name="elements">リスト項目コレクション</param>
        /// <param name="attributeName">対象属性</param>
        /// <param name="attributeValue">属性値</param>
        /// <returns>リスト項目の初期選択インデックス</returns>
        public static int GetSelectedIndex(IEnumerable<XElement> elements, string attributeName, string attributeValue)
        {
            // NodesBeforeSelf counts every preceding sibling node, not only the elements in this
            // sequence. With elements a, b, c where b matches, the index is 1 only if no comment
            // or text nodes sit before b.
            var indexes = (from el in elements
                           where (string)el.Attribute(attributeName) == attributeValue
                           select el.NodesBeforeSelf().Count());
            // When nothing matches, index stays 0, so the first item is the default selection.
            var index = 0;
            if (indexes != null && indexes.Count() > 0)
            {
                // The query is deferred and is evaluated again here. Only the first match is used.
                index = indexes.ElementAt(0);
            }

            return index;
        }

        /// <summary>
        /// リスト項目の初期選択インデックスを取得する
        /// </summary>
        /// <param name="types">ItemTypeの表示リスト項目エレメント</param>
        /// <returns>リスト項目の初期選択インデックス</returns>
        public static int GetSelectedIndex(IEnumerable<ItemType> types)
        {
            if (types != null)
            {
                // Returns the position of the first item whose IsSelected is exactly true; false
                // or null does not count. With no selected item or a null sequence, the result is
                // 0.
                for (int index = 0; index < types.Count(); index++)
                {
                    if (types.ElementAt(index).IsSelected == true)
                    {
                        return index;
                    }
                }
            }

            return 0;
        }

        /// <summary>描画されているビジュアルオブジェクトから指定時点のビジュアルオブジェクトを検索する
        /// </summary>
        /// <typeparam name="ChildControl">ビジュアルオブジェクト</typeparam>
        /// <param name="DependencyObj">ビジュアルのルート</param>
        /// <returns>取得したビジュアルオブジェクト(ビジュアルオブジェクトが無い場合は、NULLが返却)</returns>
        public static ChildControl FindVisualChild<ChildControl>(DependencyObject DependencyObj)
            where ChildControl : DependencyObject
        {
            // Depth-first search over the visual tree. The argument itself is never tested, only
            // its descendants.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(DependencyObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(DependencyObj, i);
                if (child != null && child is ChildControl)
                {
                    return (ChildControl)child;
                }
                else
                {
                    // A child that does not match is searched before its later siblings. The first
                    // match in depth-first order wins, which need not be the shallowest one.
                    var childOfNext = FindVisualChild<ChildControl>(child);
                    if (childOfNext != null)
                    {
                        return childOfNext;
                    }
                }
            }

            return null;
        }

        /// <summary>描画されているビジュアルオブジェクトから指定リスト上部にあるビジュアルオブジェクトを検索する
        /// </summary>
        /// <typeparam name="ParentControl">ビジュアルオブジェクト</typeparam>
        /// <param name="DependencyObj">ビジュアルのルート</param>
        /// <returns>取得したビジュアルオブジェクト(ビジュアルオブジェクトが無い場合は、NULLが返却)</returns>
        public static ParentControl FindVisualParent<ParentControl>(DependencyObject DependencyObj)
            where ParentControl : DependencyObject
        {
            if (DependencyObj == null)
            {
                return null;
            }

            // The starting object is never returned. The walk begins at its visual parent and ends
            // with null once the root's parent is null.
            var parent = VisualTreeHelper.GetParent(DependencyObj);
            if (parent != null && parent is ParentControl)
            {
                return (ParentControl)parent;
            }
            else
            {
                var childOfNext = FindVisualParent<ParentControl>(parent);
                if (childOfNext != null)
                {
                    return childOfNext;
                }
            }

            return null;
        }

        /// <summary>グリッド内の目盛線を初期化する
        /// </summary>
        /// <param name="gridView">グリッドリスト</param>
        public static void ResetColumnWidths(GridView gridView)
        {
            if (gridView != null)
            {
                foreach (var column in gridView.Columns)
                {
                    // An auto-sized column already has NaN, so setting NaN again would not change
                    // the value. Pinning it to ActualWidth first makes the following NaN a real
                    // change, and the column re-measures to fit its content.
                    if (double.IsNaN(column.Width))
                    {
                        column.Width = column.ActualWidth;
                    }

                    // Every column ends up auto-sized, including columns that had a fixed width
                    // before.
                    column.Width = double.NaN;
                }
            }
        }

        /// <summary>同じ物理的条件を持つ大問の取得
        /// </summary>
        /// <param name="searchProblem">探す大問の物理的条件</param>
        /// <param name="targetProblems">探される大問群</param>
        /// <returns>同じ物理的条件を持つ大問</returns>
        public static ProblemInfo GetMatchBigProblem(ProblemInfo searchProblem, ObservableCollection<ProblemInfo> targetProblems)
        {
            if (targetProblems == null)
            {
                return null;
            }

            // Returns the first target for which IsSameProblem is true, or null when none match.
            // searchProblem is passed to IsSameProblem as given.
            return (from problem in targetProblems
                    where problem.IsSameProblem(searchProblem)
                    select problem).FirstOrDefault();
        }

        /// <summary>既存の選択条件を無くせる状態にする
        /// </summary>
        /// <param name="conditions">収録・絞込条件リスト</param>
        public static void ClearSearchConditions(ObservableCollection<ItemType> conditions)
        {
            if (conditions != null)
            {
                // Selects items whose IsChecked is false or null. After the loop every condition
                // in the list is checked.
                var noCheckedConditions = from el in conditions
                                          where el.IsChecked != true
                                          select el;

                foreach (var item in noCheckedConditions)
                {
                    item.IsChecked = true;
                }
            }
        }

        /// <summary>選択された対象を取得する
        /// </summary>
        /// <param name="searchInit">検索設定情報</param>
        /// <returns>選択された対象</returns>
        public static Target GetLastTarget(SearchInit searchInit)
        {
            // Reading SearchTargetData can throw if the targets cannot be loaded, and that
            // exception is not caught here. searchInit must be non-null.
            if (SearchTargetData == null)
            {
                return null;
            }

            return GetTargetFromID(searchInit.LastSearchTarget);
        }

        /// <summary>選択された対象を取得する
        /// </summary>
        /// <param name="id">収録情報を取得する収録対象のID</param>
        /// <returns>選択された対象</returns>
        public static Target GetTargetFromID(string id)
        {
            try
            {
                // The whole lookup is inside try, so an exception from loading SearchTargetData
                // becomes null instead of propagating.
                if (SearchTargetData == null)
                {
                    return null;
                }

                if (string.IsNullOrWhiteSpace(id))
                {
                    return null;
                }

                // Categories are searched before books, so if an ID appeared in both, the category
                // would be returned. The match is an exact, case-sensitive string comparison.
                if (SearchTargetData.CategoryCollection != null)
                {
                    foreach (var target in SearchTargetData.CategoryCollection)
                    {
                        if (target.ID == id)
                        {
                            return target;
                        }
                    }
                }

                if (SearchTargetData.BookCollection != null)
                {
                    foreach (var target in SearchTargetData.BookCollection)
                    {
                        if (target.ID == id)
                        {
                            return target;
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// ファイルの存在を確認して、Documentを返す
        /// </summary>
        /// <param name="path">ファイルのPATH</param>
        /// <returns>ファイルパスが存在すると確認済みのDocument</returns>
        public static XDocument GetDocument(string path)
        {
            try
            {
                XDocument document = null;

                // Returns null for a blank path, a missing file, or any load failure such as
                // malformed XML. A non-null result is always a loaded document.
                if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    document = XDocument.Load(path);
                }

                return document;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 選択されている対象DBの情報から、教科、分野、学年のリスト情報を生成する
        /// </summary>
        /// <param name="selectedTargetPath">選択されている対象DB名の相対PATH</param>
        /// <returns>生成したリスト情報のXElement要素</returns>
        public static XElement CreateSearchDataXML(string selectedTargetPath)
        {
            // Every search entry is anchored to the data folder. A blank target path returns null
            // before any list is built.
            string basePath = CYTETECDataPath;

            if (string.IsNullOrWhiteSpace(basePath) || string.IsNullOrWhiteSpace(selectedTargetPath))
            {
                return null;
            }

            string databasePath = Path.Combine(basePath, selectedTargetPath);

            // The creator reads the problem list for the selected database folder. A null list
            // below means it could not be produced.
            ProblemListXmlCreator problemListCreator = new ProblemListXmlCreator(databasePath, true);

            // prohlem_list.xmlを取得
            var searchList = problemListCreator.ProblemListXml;
            if (searchList == null)
            {
                return null;
            }

            // Rewrites each child's relative directory into the full path of its problem_info.xml.
            // Example: math\g1 becomes <data>\math\g1\problem_info.xml. A missing attribute yields
            // <data>\problem_info.xml.
            foreach (var item in searchList.Elements())
            {
                var directoryAttribute = item.Attribute("directory");
                var directory = directoryAttribute == null ? string.Empty : directoryAttribute.Value;

                var problemInfoPath = Path.Combine(basePath, directory, "problem_info.xml");

                item.SetAttributeValue("directory", problemInfoPath);
            }

            // Only search elements get idxbasepath. The UDB entry is appended after both loops:
            // run through them, its already absolute directory would have problem_info.xml
            // appended a second time, and its UDB idxbasepath would be overwritten with the data
            // folder.
            foreach (var search in searchList.Elements("search"))
            {
                search.SetAttributeValue("idxbasepath", basePath);
            }

            // UDBに問題がある場合は、検索リストに入れる
            addUDBSearchData(selectedTargetPath, searchList);

            return searchList;
        }

        /// <summary>
        /// 選択されているproblem_infoのPATHから、教科、分野、学年のリスト情報を生成する
        /// </summary>
        /// <param name="problemInfoTargetPath">選択されているproblem_infoのPATH</param>
        /// <returns>生成したリスト情報のXElement要素</returns>
        public static XElement CreateSearchDataXMLFromProblemInfoPath(string problemInfoTargetPath)
        {
            string basePath = CYTETECDataPath;

            if (string.IsNullOrWhiteSpace(basePath))
            {
                return null;
            }

            // Builds a one-entry list from the caller's path, which is treated as relative to the
            // data folder just as in CreateSearchDataXML.
            var searchList = new XElement("searchlist", new XElement("search", new XAttribute("directory", problemInfoTargetPath)));

            foreach (var item in searchList.Elements())
            {
                var directoryAttribute = item.Attribute("directory");
                var directory = directoryAttribute == null ? string.Empty : directoryAttribute.Value;

                var problemInfoPath = Path.Combine(basePath, directory, "problem_info.xml");

                item.SetAttributeValue("directory", problemInfoPath);
            }

            foreach (var search in searchList.Elements("search"))
            {
                search.SetAttributeValue("idxbasepath", basePath);
            }

            return searchList;
        }

        /// <summary>選択されている対象DBの情報から、教科、分野、学年のリスト情報を生成する
        /// </summary>
        /// <param name="selectedTargetPath">選択されている対象DB名の相対PATH</param>
        /// <returns>生成したリスト情報のXElement要素</returns>
        public static XElement CreateUDBSearchDataXML(string selectedTargetPath)
        {
            // Returns an empty searchlist when the UDB has no problem_info.xml for this target,
            // never null.
            var searchList = new XElement("searchlist");

            // UDBに問題がある場合は、検索リストに入れる
            addUDBSearchData(selectedTargetPath, searchList);

            return searchList;
        }

        /// <summary>UDBのproblem_infoの情報から、教科、分野、学年のリスト情報を生成する
        /// </summary>
        /// <param name="selectedTargetPath">選択されている対象DB名の相対PATH</param>
        /// <param name="data">検索リスト</param>
        private static void addUDBSearchData(string selectedTargetPath, XElement data)
        {
            // UDB data lives under the application-data folder, not the install data folder, so
            // its entry carries its own idxbasepath.
            string basePath = STDBUDBDataPath;

            if (string.IsNullOrWhiteSpace(basePath) || string.IsNullOrWhiteSpace(selectedTargetPath) || data == null)
            {
                return;
            }

            var problemInfoPath = Path.Combine(basePath, selectedTargetPath, "problem_info.xml");

            // No entry is added unless the UDB problem file exists, so callers can append
            // unconditionally.
            if (!File.Exists(problemInfoPath))
            {
                return;
            }

            // The directory is already absolute here. udb="true" marks the entry as coming from
            // the user database.
            var search = new XElement("search",
                                           new XAttribute("directory", problemInfoPath),
                                           new XAttribute("idxbasepath", basePath),
                                           new XAttribute("udb", "true"));
            data.Add(search);
        }

        /// <summary>すべてのDBの検索用ターゲット情報を取得する
        /// </summary>
        public static SearchTarget SearchTargetData
        {
            get
            {
                // Loaded on first read and cached. If creation returns null, the field stays null
                // and the getter throws, so every later read retries the load and throws again
                // until it succeeds.
                if (searchTargetData == null)
                {
                    searchTargetData = SearchTarget.CreateSearchTarget(CYTETECDataPath);

                    if (searchTargetData == null)
                    {
                        throw new Exception("データベース情報が取得できません。\nインストールが正常に完了しているか確認してください。");
                    }
                }

                return searchTargetData;
            }
        }

        /// <summary>
        /// ルートから対象クラスのitemsノードを取得する
        /// </summary>
        /// <param name="root">のルートノード</param>
        /// <param name="className">対象クラス</param>
        /// <returns>対象クラスのitemsノード</returns>
        public static XElement GetItemsElement(XElement root, string className)
        {
            if (root != null)
            {
                // Only direct children named items are searched. Returns the first one whose class
                // attribute equals className, or null when none match or root is null.
                return (from el in root.Elements("items")
                        where (string)el.Attribute("class") == className
                            select el).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// データソース用XMLを初期化する
        /// </summary>
        /// <param name="dataSourceDocument">データソース用XML</param>
        /// <returns>初期化したデータソース用XML</returns>
        public static XDocument InitDataSourceDocument(XDocument dataSourceDocument)
        {
            // Modifies the given document in place and returns the same instance.
            if (dataSourceDocument == null || dataSourceDocument.Root == null)
            {
                return null;
            }

            // 対象タイプを選択できないように設定する。
            var elements = from el in dataSourceDocument.Root.Descendants()
                           where el.Attribute("select") == null &&
                                    (el.Name == "item" ||
                                    el.Name == "selectortype" ||
                                    el.Name == "selector" ||
                                    el.Name == "information" ||
                                    el.Name == "freeword")
                           select el;
            // Attributes are added only where absent, so an existing select value on any of these
            // elements is kept. selectortype appears in both queries and can receive both
            // attributes.
            foreach (var element in elements)
            {
                element.SetAttributeValue("select", "false");
            }

            // 対象タイプを選択できないように設定する。
            elements = from el in dataSourceDocument.Root.Descendants()
                       where el.Attribute("noselect") == null &&
                             (el.Name == "type" ||
                             el.Name == "selectortype")
                       select el;
            foreach (var element in elements)
            {
                // Marks type and selectortype elements as noselect unless they already carry that
                // attribute.
                element.SetAttributeValue("noselect", "true");
            }

            return dataSourceDocument;
        }

        /// <summary>複数項目による HashCode を取得する
        /// </summary>
        /// <param name="fields">複数項目フィールドリスト</param>
        /// <returns>複数項目による HashCode</returns>
        public static int GetHashCode(params string[] fields)
        {
            // XOR of the field hashes. Order does not matter, so (a, b) equals (b, a), and equal
            // pairs cancel: (x, x) gives 0. Null fields are skipped.
            if (fields == null)
            {
                return 0;
            }

            int value = 0;

            foreach (string field in fields)
            {
                if (field != null)
                {
                    value ^= field.GetHashCode();
                }
            }

            return value;
        }

        /// <summary>読み込んだ検索情報が利用している検索情報から、検索タイプと対象番号を生成する
        /// </summary>
        /// <param name="database">読み込んだ検索情報</param>
        /// <param name="selectedTargetPath">利用している検索情報のPATH</param>
        public static void SetSearchTypeAndID(XElement database, string selectedTargetPath)
        {
            // Copies the search type and ID from the database already registered for this path
            // onto the new element. It does nothing when the inputs, the search table or the
            // matching database are missing.
            if (database == null || string.IsNullOrEmpty(selectedTargetPath))
            {
                return;
            }

            if (GlobalSearchDataTables.SearchXml == null)
            {
                return;
            }

            var oldDatabase = GlobalSearchDataTables.SearchXml.GetCurrentDatabase(selectedTargetPath);
            if (oldDatabase == null)
            {
                return;
            }

            // The element name of the existing database becomes the searchtype value.
            database.SetAttributeValue("searchtype", oldDatabase.Name.ToString());

            string oldID = (string)oldDatabase.Attribute("id");

            if (string.IsNullOrEmpty(oldID))
            {
                return;
            }

            // The id is set only when the old one is non-empty, so an existing id on database is
            // otherwise left as it was.
            database.SetAttributeValue("id", oldID);
        }

        /// <summary>
        /// 問題ファイルPathから解説ファイルPathの取得
        /// </summary>
        /// <param name="problemFilePath">問題ファイルPath</param>
        /// <returns>解説ファイルPath</returns>
        public static string GetExplanationFilePathFromProblemFilePath(string problemFilePath)
        {
            if (string.IsNullOrWhiteSpace(problemFilePath))
            {
                return null;
            }

            // Replaces only the last character with k. Example: q01.p becomes q01.k, and a
            // one-character path a becomes k.
            var explFilePath = problemFilePath.Remove(problemFilePath.Length - 1);

            explFilePath += "k";

            return explFilePath;
        }

        /// <summary>
        /// 問題番号文字列に全角が入力された場合は、半角に変換する
        /// </summary>
        /// <param name="numberString">問題番号文字列</param>
        /// <returns>変換した全角問題番号文字列</returns>
        public static string ConvertProblemNumberStringToHankaku(string numberString)
        {
            // Null and empty input both return null, not an empty string.
            if (string.IsNullOrEmpty(numberString))
            {
                return null;
            }

            // The ideographic comma is turned into an ASCII comma first, so lists like 1、2 end up
            // comma-separated after narrowing.
            var temp = numberString.Replace('、', ',');

            // VbStrConv.Narrow converts full-width characters such as full-width digits and commas
            // to their half-width forms.
            return Strings.StrConv(temp, VbStrConv.Narrow, 0);
        }

        /// <summary>
        /// ディレクトリに存在する教科文字を取得する
        /// </summary>
        /// <param name="targetDirectory">対象ディレクトリ</param>
        /// <returns>ディレクトリの一階層内の文字列</returns>
        private static string getSubjectStringBase(string targetDirectory)
        {
            if (string.IsNullOrEmpty(targetDirectory))
            {
                return targetDirectory;
            }

            // Returns the text before the first backslash, e.g. math\g1\x gives math. A path with
            // no backslash is returned whole.
            var index = targetDirectory.IndexOf('\\');
            if (index < 0)
            {
                return targetDirectory;
            }

            return targetDirectory.Substring(0, index);
        }

        /// <summary>
        /// インストールパッケージ情報が利用できるか確認する
        /// </summary>
        /// <returns>利用できる:true 利用できない:false</returns>
        public static bool ExistsAvailablePackage()
        {
            // With no install-package table loaded, the answer is false instead of an error; the
            // network and math-mode helpers below use the same fallback.
            var instPackage = GlobalSearchDataTables.InstPackageXml;
            if (instPackage == null)
            {
                return false;
            }

            return instPackage.ExistsAvailablePackage();
        }

        /// <summary>
        /// インストールパッケージ情報に基づいて、実行ドライブがネットワークドライブの場合はそのPATHを返す
        /// </summary>
        /// <returns>実行ドライブがネットワークドライブの場合はそのPATH</returns>
        public static bool IsExecutingFromNetwork()
        {
            var instPackage = GlobalSearchDataTables.InstPackageXml;
            if (instPackage == null)
            {
                return false;
            }

            return instPackage.IsExecutingFromNetwork();
        }

        /// <summary>
        /// インストールパッケージ情報に基づいて、ネットワークで動作したとき、ローカルトレースファイルの有り・無しを返す
        /// </summary>
        /// <returns>実行ドライブがネットワークドライブの場合はそのPATH</returns>
        public static int GetExecutingModeFromNetwork()
        {
            var instPackage = GlobalSearchDataTables.InstPackageXml;
            if (instPackage == null)
            {
                // The fallback mode is 0 when no install-package table is loaded.
                return 0;
            }

            return instPackage.GetExecutingModeFromNetwork();
        }

        /// <summary>
        /// 対象情報の取得処理をする
        /// </summary>
        /// <returns>成功：true 失敗：false</returns>
        public static bool InitSearchTargetData()
        {
            try
            {
                // Reading the property forces the lazy load. Its exception when loading fails is
                // caught and reported as false.
                if (SearchTargetData == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>数学モードか? 判定
        /// </summary>
        /// <returns>利用できる:true 利用できない:false</returns>
        public static bool IsOnlyJMath()
        {
            var instPackage = GlobalSearchDataTables.InstPackageXml;
            if (instPackage == null)
            {
                return false;
            }

            return instPackage.IsOnlyJMath();
        }

        /// <summary>
        /// 整形
        /// </summary>
        /// <returns>利用できる:true 利用できない:false</returns>
        public static bool ResetSearchTargetData()
        {
            // Replaces the cache unconditionally. A null result leaves the cache empty, so the
            // next read of SearchTargetData retries the load and throws if it fails again.
            searchTargetData = SearchTarget.CreateSearchTarget(CYTETECDataPath);
            if (searchTargetData == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 検索情報の読み込み処理をする
        /// </summary>
        /// <returns>成功：true 失敗：false</returns>
        public static bool InitSearchXmlTable()
        {
            try
            {
                // Reading SearchXml from the shared tables triggers its load. Any exception is
                // reported as false.
                if (GlobalSearchDataTables.SearchXml == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 検索キャッシュ情報の書き込み処理をする
        /// </summary>
        public static void SaveSearchCache()
        {
            // 問題情報キャッシュデータの作成
            SearchXmlTable xmlData = new SearchXmlTable(System.IO.Path.Combine(CYTETECDataPath, "search.xml"), false);
            // Builds the problem cache from the data folder's search.xml and writes it to the
            // cache folder. Exceptions in any step are not caught here.
            ProblemTable problemCache = new ProblemTable(xmlData.SearchXmlElement, true);
            problemCache.Save(System.IO.Path.Combine(CYTETECCacheDataPath, "problem_cache.bin"));

            // 収録情報キャッシュデータの作成
            string relationListPath = System.IO.Path.Combine(CYTETECDataPath, "relation_list.xml");
            RelationTableList relationList = new RelationTableList(relationListPath);
            RelationTable relationCache = new RelationTable(relationList.RelationTableListElement);
            // The relation cache is built from relation_list.xml in the same way as the problem
            // cache above.
            relationCache.Save(System.IO.Path.Combine(CYTETECCacheDataPath, "relation_cache.bin"));

            // ライトタイムキャッシュファイル
            UpdateFileChecker ucheckCache = new UpdateFileChecker(System.IO.Path.Combine(CYTETECCacheDataPath, "lastwritetime.xml"));
            ucheckCache.AddFile("inst_package.xml", false);
            // Records the install-package timestamp so IsInstPackageUpdated can compare against
            // it. The create-cache flag file is deleted only after every cache write, so if any
            // write throws, the flag remains and ExistsNeedCreateCacheFile still reports true.
            ucheckCache.Save();

            // 作成フラグを削除する
            FileDeleteReadOnly(System.IO.Path.Combine(CYTETECCacheDataPath, "needcreatecache.txt"));
        }

        /// <summary>
        /// すでにキャッシュフォルダにあるインストールパッケージ情報とのファイル更新状態の比較する
        /// </summary>
        public static bool IsInstPackageUpdated
        {
            get
            {
                UpdateFileChecker ucheckCache = new UpdateFileChecker(System.IO.Path.Combine(CYTETECCacheDataPath, "lastwritetime.xml"));
                ucheckCache.AddFile("inst_package.xml", false);
                // Only a definite false counts as not updated, so any other result triggers the
                // updated path.
                return ucheckCache.IsUpdated != false;
            }
        }

        /// <summary>
        /// インストールパッケージへのPath情報を取得する
        /// </summary>
        public static string InstPackagePath
        {
            // Recomputed on each read instead of cached, but it always resolves to
            // inst_package.xml in the data folder.
            get { return System.IO.Path.Combine(CYTETECDataPath, "inst_package.xml"); }
        }

        /// <summary>
        /// キャッシュフォルダに作成フラグ情報が存在しているか確認する
        /// </summary>
        public static bool ExistsNeedCreateCacheFile
        {
            get
            {
                // True while the flag file exists, which lasts until SaveSearchCache finishes and
                // deletes it.
                return System.IO.File.Exists(System.IO.Path.Combine(CYTETECCacheDataPath, "needcreatecache.txt"));
            }
        }

        /// <summary>
        /// XMLファイルからコピーファイルチェック情報を取得する
        /// </summary>
        /// <param name="filePath">XMLファイルのPATH情報</param>
        /// <returns>コピーファイルチェック情報</returns>
        public static string GetXmlCopyFileCheckVer(string filePath)
        {
            String value = null;
            try
            {
                // Reads only up to the first element, the document root. Returns its
                // CopyFileCheckVer attribute, or null when the attribute is missing.
                using (XmlReader reader = XmlReader.Create(filePath))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Stops at the first element even when the attribute is absent, so
                            // deeper elements are never inspected.
                            if (!reader.MoveToAttribute("CopyFileCheckVer"))
                            {
                                break;
                            }
                            value = reader.Value;
                            break;
                        }
                    }
                }
            }
            catch
            { }
            // Any exception, such as a missing file or bad XML, is swallowed, so the result is
            // null.
            return value;
        }

        /// <summary>
        /// 収録データのないフォルダを示す文字を取得する
        /// </summary>
        /// <returns>収録データのないフォルダを示す文字</returns>
        public static string GetSubjectArea()
        {
            // Read from the INI file in the data folder once, then cached for the whole process,
            // including an empty result.
            if (subjectArea == null)
            {
                var path = Path.Combine(CYTETECDataPath, "CytetecData.ini");
                var lpReturn = new System.Text.StringBuilder(260);
                var nSize = (uint)lpReturn.Capacity;
                var ret = GetPrivateProfileString("COMMON", "SUBJECT", string.Empty, lpReturn, nSize, path);
                // GetPrivateProfileString returns the number of characters copied, so 0 means the
                // key is missing or empty under the empty default, and the cached value becomes an
                // empty string.
                subjectArea = (ret == 0) ? string.Empty : lpReturn.ToString();
            }

            return subjectArea;
        }

        /// <summary>
        /// FLASHを読み込まない設定にする
        /// </summary>
        public static bool WithoutFlashPlayer
        {
            // Passes reads and writes straight through to the common library's flag, so both
            // classes see the same value.
            get { return Dorlania.CYTETEC.Common.GlobalMethod.WithoutFlashPlayer; }
            set { Dorlania.CYTETEC.Common.GlobalMethod.WithoutFlashPlayer = value; }
        }

        /// <summary>UnicodeをUTF-8文字列に変換して返す
        /// </summary>
        /// <param name="str">変換対象となるUnicode文字列</param>
        /// <returns>UTF-8に変換された文字列</returns>
        public static string DecodeUnicodeString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            var result = new System.Text.StringBuilder();
            // Each group of four hex digits becomes one UTF-16 character. Example: 00410042 gives
            // AB. Characters past the last full group of four are ignored.
            for (int i = 0; i < str.Length / 4; i++)
            {
                if ((i * 4) + 4 > str.Length)
                {
                    break;
                }

                var temp = str.Substring(i * 4, 4);
                ushort code;
                // A group that is not valid hex is skipped silently rather than ending the
                // conversion.
                if (ushort.TryParse(temp, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out code))
                {
                    result.Append((char)code);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// コアとのチェック判断
        /// </summary>
        public static bool CheckRireki { get; set; }

        /// <summary>
        /// DebugのFlash初期化完了Flag
        /// </summary>
        public static bool IsFlashReady { get; set; }
    }
}
