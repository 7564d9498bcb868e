/*
 * Brings user database problems into installed databases, either from a .sudb zip or from an
 * old-format folder. Both paths stage data in the UDB subfolder of the temp path and end in
 * importProblemInfoFile. That method checks the target database and its version, then either
 * merges each problem element into the existing problem_info.xml through importProblemFile or
 * moves the whole staged folder into place. Old folders are first turned into problem_info.xml
 * from their mz text file, with the CdRomId mapped through a converter XML. LastMessage and
 * LastImportData are instance state that each call resets and later steps fill in.
 * DeleteUDBTempDirectory clears the staging folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    class ImportUDB
    {
        /// <summary>
        /// インポートの処理結果（結果、内容）のリストです。
        /// </summary>
        public enum ImportResult
        {
            /// <summary>
            /// 成功
            /// </summary>
            Success = 0,

            /// <summary>
            /// エラー
            /// </summary>
            Error = 1,

            /// <summary>
            /// インポートするデータがない
            /// </summary>
            NoData = 2,

            /// <summary>
            /// 警告
            /// </summary>
            Worning = 3,

            /// <summary>
            /// データベース未導入
            /// </summary>
            NotInstall = 4,

            /// <summary>
            /// 一部のデータがインポートできなかった(生徒機の場合)
            /// </summary>
            ContainError = 5
        }

        /// <summary>
        /// Used to read the old mz text files, and handed to ProblemInfoConverter together with the
        /// file path.
        /// </summary>
        private Encoding shift_jisEncoding = Encoding.GetEncoding("shift_jis");

        /// <summary>
        /// 最後に取得したメッセージを取得します。
        /// </summary>
        public string LastMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// 最後にインポート処理を行った際のインポート元のユーザデータベース名を取得します。
        /// </summary>
        public string LastImportData
        {
            get;
            private set;
        }

        /// <summary>
        /// 旧UDBのデータをインポートします。
        /// </summary>
        /// <returns></returns>
        public ImportResult ImportOldUDB(string importDirectory)
        {
            // Both outputs are cleared first, so a NoData return carries no text left from an
            // earlier call.
            this.LastMessage = string.Empty;
            this.LastImportData = string.Empty;

            try
            {
                // 一時解凍パス
                string tempPath = Path.Combine(GlobalMethod.CYTETECTempPath, "UDB");

                // m_mz01.txt is tried first, and _mzikkatu.txt only when it is absent. A folder
                // with neither is reported as NoData before anything is copied.
                string mzName = "m_mz01.txt";
                string mzPath = Path.Combine(importDirectory, mzName);
                if (!File.Exists(mzPath))
                {
                    mzName = "_mzikkatu.txt";
                    mzPath = Path.Combine(importDirectory, mzName);
                    if (!File.Exists(mzPath))
                    {
                        return ImportResult.NoData;
                    }
                }
                
                // 一時フォルダ内コピー
                if (GlobalMethod.DirectoryCopy(importDirectory, tempPath, true) == GlobalMethod.ResultType.Success)
                {
                    // _mzikkatu.txtをproblem_info.xmlに変換
                    ImportResult convertMzResult = this.convertMZToProblemInfo(Path.Combine(tempPath, mzName));
                    // 変換失敗
                    if (convertMzResult != ImportResult.Success)
                    {
                        // A Worning or Error from the conversion is returned unchanged;
                        // convertMZToProblemInfo has already set LastMessage.
                        return convertMzResult;
                    }

                    // Reads problem_info.xml from the root of the temp copy, the folder that holds
                    // the mz file. It then imports that file exactly as ImportNowUDB imports each
                    // extracted file.
                    FileInfo problemInfoFileInfo = new FileInfo(Path.Combine(tempPath, "problem_info.xml"));
                    return importProblemInfoFile(problemInfoFileInfo);
                }
                else
                {
                    // A failed folder copy is reported as NoData rather than Error.
                    return ImportResult.NoData;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the helpers surface here as LastMessage, for example the
                // messages thrown by convertCdRomIdToTargetID.
                this.LastMessage = ex.Message;
                return ImportResult.Error;
            }
        }

        /// <summary>
        /// _mzikkatu.txtをproblem_info.xmlに変換します。
        /// </summary>
        /// <param name="mzPath"></param>        
        private ImportResult convertMZToProblemInfo(string mzPath)
        {
            // 文字コードの指定
            string[] mzAllLines = File.ReadAllLines(mzPath, shift_jisEncoding);

            // ElementAtOrDefault gives null for an empty file. checkMzFile rejects null, so the
            // Replace below never sees it.
            string mzFirstLine = mzAllLines.ElementAtOrDefault(0);
            if (!this.checkMzFile(mzFirstLine))
            {
                this.LastMessage = "指定のフォルダーにあるユーザーデータベース情報は不正です。";
                return ImportResult.Worning;
            }

            // CdRomIdを取得
            string cdRomId = mzFirstLine.Replace("//CdRomId=", string.Empty);

            // CdRomIdの変換
            string targetID = this.convertCdRomIdToTargetID(cdRomId);

            // 対象のDB
            Target target = GlobalMethod.GetTargetFromID(targetID);
            // GetTargetFromID found no database for the mapped id. This is reported as a warning,
            // not an error.
            if (target == null)
            {
                this.LastMessage = "インポート対象のデータベースが存在しません。";
                return ImportResult.Worning;
            }

            // The converter receives the raw CdRomId as well as the resolved target.
            ProblemInfoConverter converter = new ProblemInfoConverter(
                cdRomId, target, mzPath, this.shift_jisEncoding);

            if (converter.Convert())
            {
                return ImportResult.Success;
            }
            else
            {
                this.LastMessage = "ユーザーデータベース情報の変換に失敗しました。";
                return ImportResult.Error;
            }
        }

        /// <summary>
        /// _mzikkatu.txtの1行目を確認します。
        /// </summary>
        /// <param name="firstLine"></param>
        /// <returns></returns>
        private bool checkMzFile(string firstLine)
        {
            if (string.IsNullOrWhiteSpace(firstLine))
            {
                return false;
            }

            // 1行目の一致を確認
            if (!firstLine.StartsWith("//CdRomId="))
            {
                return false;
            }

            // Example: "//CdRomId=ABC" passes and, once the prefix is removed, yields the id
            // "ABC". "CdRomId=ABC" without the slashes fails, and the prefix check is
            // case-sensitive.
            return true;
        }

        /// <summary>
        /// CdRomIdをTargetIDに変換します。
        /// </summary>
        /// <param name="cdRomId"></param>
        /// <returns></returns>
        private string convertCdRomIdToTargetID(string cdRomId)
        {
            // Reached when the first line is the prefix followed by nothing or only whitespace.
            // The exception ends ImportOldUDB with Error and this text.
            if (string.IsNullOrWhiteSpace(cdRomId))
            {
                throw new Exception("指定したフォルダーにあるユーザーデータベース情報には不正な値が入力されています。");
            }

            // CdRomIdをTargetIDに変える定義XMLファイルを取得
            string convertPath = Path.Combine(
                GlobalMethod.CYTETECConverterPath,
                "CdRomIdToTargetID.xml");

            // A missing mapping file, or XML with no root, is a fatal import error rather than a
            // warning.
            XDocument convGetDocument = GlobalMethod.GetDocument(convertPath);
            if (convGetDocument == null || convGetDocument.Root == null)
            {
                throw new Exception("ユーザーデータベース情報のインポートに必要なファイルが見つかりませんでした。");
            }

            // TargetIDを取得するXElement
            XElement convTargetIDElement = convGetDocument.Root.Elements(
                        "subject").
                        SelectMany(subject => subject.Elements("data"), (subject, data) =>
                            new
                            {
                                subject = subject,
                                data = data
                            }
                        ).Where(cgData =>
                        {
                            // All data elements under every subject are scanned in document order,
                            // and the first whose old attribute equals the id exactly (ordinal,
                            // case-sensitive) wins. For example, <data old="X" new="Y"/> turns X
                            // into Y.
                            return (string)cgData.data.Attribute("old") == cdRomId;
                        }).Select(cgData =>
                        {
                            return cgData.data;
                        }).FirstOrDefault();

            if (convTargetIDElement != null)
            {
                return (string)convTargetIDElement.Attribute("new");
            }

            // No matching data element gives null, and the caller passes that null on to
            // GetTargetFromID.
            return null;
        }

        /// <summary>
        /// 現行UDBのデータをインポートします。
        /// </summary>
        /// <param name="importFile"></param>
        /// <returns></returns>
        public ImportResult ImportNowUDB(string importFile)
        {
            this.LastMessage = string.Empty;
            this.LastImportData = string.Empty;

            int totalCount = 0;
            int successCount = 0;

            try
            {
                // 一時解凍パス
                string tempPath = Path.Combine(GlobalMethod.CYTETECTempPath, "UDB");

                DirectoryInfo tempDirectoryInfo = new DirectoryInfo(tempPath);
                // Wipes and refills the temp folder. An unreadable zip throws here, and the outer
                // catch returns Error with the extractor's generic message.
                this.extractUDBFile(tempDirectoryInfo, importFile);

                // Each database folder inside the archive has its own problem_info.xml, and every
                // file found is imported in turn.
                FileInfo[] fileInfos = tempDirectoryInfo.GetFiles(
                    "problem_info.xml",
                    SearchOption.AllDirectories);

                if (fileInfos == null || fileInfos.Count() < 1)
                {
                    return ImportResult.NoData;
                }

                foreach (FileInfo fileInfo in fileInfos)
                {
                    totalCount++;

                    // インポートプロジェクトファイルの確認
                    ImportResult result;
                    // Exceptions from one file, such as a bad problem path or a failed copy in
                    // importProblemFile, are caught per file so the remaining files are still
                    // imported.
                    try
                    {
                        result = this.importProblemInfoFile(fileInfo);
                    }
                    catch (Exception ex)
                    {
                        this.LastMessage = ex.Message;
                        result = ImportResult.Error;
                    }

                    // LastImportData names the database whose import just ran, as set by
                    // importProblemInfoFile. The text is built for every file but only shown for
                    // Error and Worning.
                    string logMessage = string.Empty;
                    if (!string.IsNullOrEmpty(this.LastImportData))
                    {
                        logMessage = string.Format("「{0}」のユーザーデータベース問題のインポートについて---\n\n",
                            this.LastImportData);
                    }

                    logMessage += "インポートされませんでした。";
                    if (!string.IsNullOrEmpty(this.LastMessage))
                    {
                        logMessage += "\n\n  理由：" + this.LastMessage;
                    }

                    switch (result)
                    {
                        case ImportResult.Error:
                            MessageBoxEx.Show(logMessage, MessageBoxImage.Error);
                            break;

                        case ImportResult.Worning:
                            MessageBoxEx.Show(logMessage, MessageBoxImage.Warning);
                            break;

                        // Success, NoData and NotInstall all count as success, so a file for a
                        // database that is not installed is skipped without a message.
                        default:
                            successCount++;
                            break;
                    }
                }

                // すべて成功した場合
                if (successCount == totalCount)
                {
                    return ImportResult.Success;
                }
                // すべて失敗
                else if (successCount == 0)
                {
                    return ImportResult.Error;
                }
                // 一部失敗
                else if (successCount < totalCount)
                {
                    // Example: three files with one Worning give successCount 2 of 3, so
                    // ContainError is returned. Zero of three gives Error.
                    return ImportResult.ContainError;
                }
                else
                {
                    return ImportResult.Error;
                }
            }
            catch (Exception ex)
            {
                // Reached when the failure happened outside the per-file loop, for example during
                // extraction. The database name is cleared because no single file is involved.
                this.LastImportData = string.Empty;
                this.LastMessage = ex.Message;
                return ImportResult.Error;
            }
        }

        #region privateメソッド群
        /// <summary>
        /// インポートファイルの解凍を行います。
        /// </summary>
        /// <param name="extractDirectoryInfo"></param>
        /// <param name="openPath"></param>
        private void extractUDBFile(DirectoryInfo extractDirectoryInfo, string openPath)
        {
            try
            {
                // 解凍先のフォルダが存在したら削除する。
                if (extractDirectoryInfo.Exists)
                {
                    // The folder is emptied first so that files left by an earlier import, or by
                    // ImportOldUDB, which uses the same folder, are not picked up by the
                    // problem_info.xml search.
                    GlobalMethod.DirectoryDelete(extractDirectoryInfo);
                }
                GlobalMethod.DirectoryCreate(extractDirectoryInfo);

                // Shift_JIS matches the code page the exporter sets when writing, so entry names
                // decode the same way they were encoded.
                ZipStrings.CodePage = Encoding.GetEncoding("shift_jis").CodePage;
                ICSharpCode.SharpZipLib.Zip.FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
                fastZip.ExtractZip(openPath, extractDirectoryInfo.FullName, null);
            }
            catch (Exception)
            {
                // The caught exception is replaced, so only this generic text reaches LastMessage.
                throw new Exception("インポートファイルの読み込みに失敗しました。");
            }
        }

        /// <summary>
        /// 指定したproblem_info.xmlファイルをユーザデータベースにインポートします。
        /// 既に問題が登録されていた場合、上書きされます。
        /// </summary>
        /// <param name="sourceFileInfo">解凍したインポートファイル内にある、インポートするファイルの情報。</param>
        private ImportResult importProblemInfoFile(FileInfo sourceFileInfo)
        {
            // Cleared up front so that a NoData return for unreadable XML carries no name from the
            // previous file.
            this.LastImportData = string.Empty;

            XDocument sourceDocument = GlobalMethod.GetDocument(sourceFileInfo.FullName);
            if (sourceDocument == null || sourceDocument.Root == null)
            {
                return ImportResult.NoData;
            }

            // 現在登録しようとしているデータベースの名称
            this.LastImportData = (string)sourceDocument.Root.Attribute("name") ?? "不明なデータベース";

            // The id attribute selects the installed database. An unknown id returns NotInstall,
            // which ImportNowUDB counts as a success.
            string targetId = (string)sourceDocument.Root.Attribute("id");
            Target target = GlobalMethod.GetTargetFromID(targetId);
            if (target == null)
            {
                return ImportResult.NotInstall;
            }

            // データベースのsearch_inf.xmlを取得する
            string path = Path.Combine(GlobalMethod.CYTETECDataPath, target.Directory, "search_info.xml");
            // The installed version comes from search_info.xml under the data path. The user
            // problems, by contrast, go under the user database path returned by
            // GetTargetProblemInfoPath.
            XDocument searchInfoDocument = GlobalMethod.GetDocument(path);
            if (searchInfoDocument == null || searchInfoDocument.Root == null)
            {
                LastMessage = "インポート対象のデータベース情報が正しく取得できませんでした。";
                return ImportResult.Error;
            }

            // インポートファイルの更新情報
            string importFileVersioin = (string)sourceDocument.Root.Attribute("fileversion");
            // Both versions are parsed with the current culture's number format. Text that does
            // not parse ends the import with Error.
            double importVersion = 0;
            if (!double.TryParse(importFileVersioin, out importVersion))
            {
                LastMessage = "インポートファイルのバージョン情報が正しく取得できませんでした。";
                return ImportResult.Error;
            }

            // 現在インストールしているデータベースの更新情報
            string dbFileVersioin = (string)searchInfoDocument.Root.Attribute("fileversion");
            double dbVersion = 0;
            if (!double.TryParse(dbFileVersioin, out dbVersion))
            {
                LastMessage = "インポート対象のデータベースからバージョン情報が正しく取得できませんでした。";
                return ImportResult.Error;
            }

            // インストールしているデータベースよりインポートしようとしたファイルが新しい
            if ((int)dbVersion < (int)importVersion)
            {
                // Only the integer parts are compared. Import 2.9 against installed 2.1 passes (2
                // vs 2), while import 3.0 against installed 2.5 gives this warning (2 < 3).
                LastMessage = "インストールされているデータベースよりも新しいバージョンで作成されています。";
                return ImportResult.Worning;
            }

            // 現在インポートしようとしている問題情報のパス
            string dbProblemInfoPath = RegisterToUserDatabase.GetTargetProblemInfoPath(target);


            // ユーザデータベース
            FileInfo destProblemInfoFileInfo = new FileInfo(dbProblemInfoPath);
            // DBのproblem_info.xmlが存在するか
            if (destProblemInfoFileInfo.Exists)
            {
                XDocument destProblemInfoDocument = GlobalMethod.GetDocument(destProblemInfoFileInfo.FullName);

                if (destProblemInfoDocument == null || destProblemInfoDocument.Root == null)
                {
                    // An unreadable existing file is replaced by an empty problems root. The save
                    // below then writes only the problems imported now.
                    destProblemInfoDocument = new XDocument(new XElement("problems"));
                }

                // 問題情報のインポート
                foreach (XElement sourceProblem in sourceDocument.Root.Elements("problem"))
                {
                    // Each problem is copied and appended in memory, and nothing is written to
                    // problem_info.xml until the save below. An exception from importProblemFile
                    // propagates to the caller.
                    this.importProblemFile(destProblemInfoFileInfo, destProblemInfoDocument,
                        sourceProblem, sourceFileInfo.DirectoryName);
                }

                // GetValueOrDefault treats a null result from SaveXDocument as a failure.
                if (!GlobalMethod.SaveXDocument(destProblemInfoDocument, destProblemInfoFileInfo.FullName).GetValueOrDefault())
                {
                    this.LastMessage = "ユーザーデータベースファイルの更新に失敗しました。";
                    return ImportResult.Error;
                }
            }
            else
            {
                // 問題情報ファイルがない場合はフォルダーごと移動する
                if (destProblemInfoFileInfo.Directory.Exists)
                {
                    // With no existing problem_info.xml, the destination folder is deleted and the
                    // staged folder is moved in whole. Files already there are discarded, and no
                    // renaming or 1000-file limit applies.
                    GlobalMethod.DirectoryDelete(destProblemInfoFileInfo.Directory);
                }
                if (GlobalMethod.DirectoryMove(sourceFileInfo.DirectoryName,
                    destProblemInfoFileInfo.DirectoryName, true) == GlobalMethod.ResultType.Error)
                {
                    this.LastMessage = "インポート元のユーザーデータベースファイルをインポート対象のデータベースに取り込めませんでした。";
                    return ImportResult.Error;
                }
            }

            return ImportResult.Success;
        }

        /// <summary>
        /// インポートするファイルの問題情報を置き換えます。
        /// </summary>
        /// <param name="destFileInfo">インポート先のファイルのファイル情報。</param>
        /// <param name="destDocument">現在のユーザデータベースのXML情報。</param>
        /// <param name="sourceProblem">インポートファイルの.problemファイルのXElement。</param>
        /// <param name="sourceDirectoryPath">インポート対象ファイル群が置いてあるファルダーのパス。</param>
        private void importProblemFile(FileInfo destFileInfo, XDocument destDocument, XElement sourceProblem,
            string sourceDirectoryPath)
        {
            // 問題ファイルの移すフォルダーのパスを作る
            string idxPath = (string)sourceProblem.Attribute("idxpath");
            // filepath is relative to the folder that holds the source problem_info.xml. idxpath
            // places the copy under the user database root.
            string filePath = (string)sourceProblem.Attribute("filepath");
            // copy Sorce
            string problemFileOldPath = Path.Combine(sourceDirectoryPath, filePath);
            string copyDestinationProblemPath = Path.Combine(GlobalMethod.STDBUDBDataPath, idxPath, filePath);

            // 問題ファイルのパスがインポート元・ユーザデータベースのフォルダー内にあるか
            if (!isPathInDirectory(sourceDirectoryPath, problemFileOldPath) ||
                !isPathInDirectory(GlobalMethod.STDBUDBDataPath, copyDestinationProblemPath))
            {
                // Both paths are resolved and checked before any copy. A filepath or idxpath
                // containing .. that leads outside either folder stops the import of this whole
                // problem_info.xml.
                throw new Exception("ユーザーデータベースファイルのパスが不正です。");
            }

            // xmlファイルに問題情報が存在しようとしているかどうか。
            var sameNameProblems = destDocument.Root.Elements("problem").
                Where(p =>
                {
                    return Path.GetFileName((string)p.Attribute("filepath")).
                    Equals(Path.GetFileName(filePath), StringComparison.CurrentCultureIgnoreCase);
                });

            // 問題が存在しない場合
            if (sameNameProblems == null || sameNameProblems.Count() < 1)
            {
                // 問題ファイルをインポートしようとしているフォルダを作る
                FileInfo destinationFileInfo = new FileInfo(copyDestinationProblemPath);
                // フォルダ内に1000以上のファイルが入ってないか
                if (destinationFileInfo.Directory.Exists && destinationFileInfo.Directory.GetFiles().Count() >= 1000)
                {
                    // When the idxpath folder already holds 1000 or more files, the problem is
                    // renamed and placed in a numbered subfolder of the database folder, the same
                    // as for a name clash below.
                    string fileName = RegisterToUserDatabase.GetRandomFileNameForUDB(destFileInfo.Directory);
                    // データベースのファイル数が1000以上にならないようにするために，新しいフォルダを作る
                    string directoryName = RegisterToUserDatabase.GetDirectoryHasUnder1000Files(destFileInfo.Directory);
                    copyDestinationProblemPath = Path.Combine(destFileInfo.Directory.FullName, directoryName, fileName);
                    // The previous filepath is kept in a buckup child element before filepath is
                    // rewritten to the new folder and name.
                    sourceProblem.Add(new XElement("buckup",
                        new XAttribute("filepath", filePath)));
                    sourceProblem.SetAttributeValue("filepath",
                        Path.Combine(directoryName, fileName));
                }
            }
            else
            {
                // 上記フォルダーにすでに同名のファイルが存在するとき
                string fileName = RegisterToUserDatabase.GetRandomFileNameForUDB(destFileInfo.Directory);
                // データベースのファイル数が1000以上にならないようにするために，新しいフォルダを作る
                string directoryName = RegisterToUserDatabase.GetDirectoryHasUnder1000Files(destFileInfo.Directory);
                // A name clash always leads to a fresh name. For example, filepath becomes
                // "2\U0345678.SDW" when subfolder 2 is the first with room.
                copyDestinationProblemPath = Path.Combine(destFileInfo.Directory.FullName, directoryName, fileName);
                sourceProblem.Add(new XElement("buckup",
                    new XAttribute("filepath", filePath)));
                sourceProblem.SetAttributeValue("filepath",
                    Path.Combine(directoryName, fileName));
            }

            // ファイルをコピーする
            if (!copyExtractFile(problemFileOldPath, copyDestinationProblemPath))
            {
                // Throws before the element is added, so the document never lists a file that was
                // not copied.
                throw new Exception("ユーザーデータベースファイルのコピーに失敗しました。");
            }

            // 問題情報をXMLに入れる
            destDocument.Root.Add(new XElement(sourceProblem));
        }

        /// <summary>
        /// 指定したパスが指定したフォルダーの中にあるかどうかを取得します。
        /// </summary>
        /// <param name="basePath">フォルダーのパス。</param>
        /// <param name="path">確認するパス。</param>
        /// <returns>フォルダーの中にあるかどうか。</returns>
        private static bool isPathInDirectory(string basePath, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 元となる問題ファイルとその解説ファイルを別の場所にコピーします。
        /// </summary>
        /// <param name="sourceProblemPath">元となる問題ファイルのフルパス。</param>
        /// <param name="destProblemPath">作成先の問題ファイルのフルパス。</param>
        /// <returns>処理が成功したかどうか。</returns>
        private bool copyExtractFile(string sourceProblemPath, string destProblemPath)
        {
            try
            {
                FileInfo sourceInfo = new FileInfo(sourceProblemPath);
                FileInfo destInfo = new FileInfo(destProblemPath);

                // A missing problem file gives false. The explanation file is copied only if one
                // exists beside the source, and its absence still counts as success.
                if (sourceInfo.Exists)
                {
                    // コピー先のフォルダが存在しない場合、作成する。
                    if (!destInfo.Directory.Exists)
                    {
                        GlobalMethod.DirectoryCreate(destInfo.Directory);
                    }

                    // ファイルをコピーする。
                    GlobalMethod.FileCopy(sourceInfo, destProblemPath);

                    // 解説ファイルのパスを元に同じ場所に解説ファイルがあるかどうか
                    // 元の解説ファイルのフルパスを特定
                    string sourceDescriptionPath = GlobalMethod.GetExplanationFilePathFromProblemFilePath(
                        sourceProblemPath);

                    if (string.IsNullOrWhiteSpace(sourceDescriptionPath))
                    {
                        // No explanation path can be derived, so the result is false even though
                        // the problem file is already copied.
                        return false;
                    }

                    FileInfo sourceDescriptionInfo = new FileInfo(sourceDescriptionPath);
                    if (sourceDescriptionInfo.Exists)
                    {
                        string destDescriptionPath = GlobalMethod.GetExplanationFilePathFromProblemFilePath(
                            destProblemPath);

                        // 作成先の解説ファイルのフルパスを特定
                        if (string.IsNullOrWhiteSpace(destDescriptionPath))
                        {
                            return false;
                        }
                        GlobalMethod.FileCopy(sourceDescriptionInfo, destDescriptionPath);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any copy error becomes false, which importProblemFile turns into an exception.
                return false;
            }
        }

        #endregion

        /// <summary>
        /// ユーザDBインポート処理で作成したユーザDBを一時的に解凍する一時フォルダを削除します。
        /// </summary>
        /// <returns>削除を行った\処理が成功したかどうか。</returns>
        public bool DeleteUDBTempDirectory()
        {
            this.LastMessage = string.Empty;

            // 一時フォルダのパスを取得
            try
            {
                // The same temp UDB folder that both import paths fill. An already absent folder
                // still returns true.
                DirectoryInfo tempDirectoryInfo = new DirectoryInfo(Path.Combine(GlobalMethod.CYTETECTempPath, "UDB"));
                if (tempDirectoryInfo.Exists)
                {
                    GlobalMethod.DirectoryDelete(tempDirectoryInfo);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.LastMessage = ex.Message;
                return false;
            }
        }
    }
}
