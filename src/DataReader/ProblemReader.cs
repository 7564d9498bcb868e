/*
 * Locates a problem file under IdxBasePath combined with PathName, which is either a folder or a
 * zip archive, and copies it and its explanation file into ExtractDataDirectory. Extract records
 * each copied path so that DeleteExtractedFiles, which Dispose also runs, can remove them.
 * ExistsFile runs the same search without writing anything. Backslashes in the stored paths become
 * the platform separator for disk access, while zip entry names use forward slashes.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search.DataReader
{
    /// <summary>
    /// 問題ファイルを圧縮ファイル (zip) またはフォルダ (ユーザーデータベース) から探し、
    /// 解説ファイルとともに展開ディレクトリへ取り出す
    /// </summary>
    public class ProblemReader : IDisposable
    {
        /// <summary>
        /// Filled by extractFile and cleared after deletion, so calling Dispose a second time
        /// deletes nothing.
        /// </summary>
        private readonly List<string> extractedFiles = new List<string>();

        /// <summary>
        /// 基準フォルダのパス (idxbasepath)
        /// </summary>
        public string IdxBasePath { get; set; }

        /// <summary>
        /// 基準フォルダからの圧縮ファイルまたはフォルダの相対パス (idxpath)
        /// </summary>
        public string PathName { get; set; }

        /// <summary>
        /// 問題ファイル名 (filepath)
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 展開先のディレクトリ
        /// </summary>
        public string ExtractDataDirectory { get; set; }

        /// <summary>
        /// 取り出した問題ファイルのパス (取り出せなかったときは null)
        /// </summary>
        public string QuestionFilePath { get; private set; }

        /// <summary>
        /// 問題ファイルが存在するか
        /// </summary>
        public bool ExistsFile
        {
            // With no destination copyFile only searches; for a zip source this opens the archive
            // on every read of the property.
            get { return this.copyFile(this.FileName, null); }
        }

        /// <summary>
        /// 問題ファイルと解説ファイルを展開ディレクトリに取り出す
        /// </summary>
        public void Extract()
        {
            // Reset first, so a failed extract leaves null rather than the path from an earlier
            // call.
            this.QuestionFilePath = null;
            Directory.CreateDirectory(this.ExtractDataDirectory);
            string questionFilePath = this.extractFile(this.FileName);
            if (questionFilePath == null)
            {
                return;
            }

            // The explanation is tried only after the question file was found, and a missing
            // explanation does not stop QuestionFilePath being set.
            this.extractFile(GlobalMethod.GetExplanationFilePathFromProblemFilePath(this.FileName));
            this.QuestionFilePath = questionFilePath;
        }

        /// <summary>
        /// 取り出したファイルを削除する
        /// </summary>
        public void DeleteExtractedFiles()
        {
            foreach (string path in this.extractedFiles)
            {
                GlobalMethod.FileDelete(path);
            }
            this.extractedFiles.Clear();
        }

        public void Dispose()
        {
            this.DeleteExtractedFiles();
        }

        /// <summary>
        /// ファイルを展開ディレクトリに取り出し、そのパスを返す (見つからないときは null)
        /// </summary>
        private string extractFile(string name)
        {
            // Only the file-name part is kept, so "SUB\Q0001.SDW" is written as Q0001.SDW directly
            // in the extract directory; two names with the same file name write to the same place.
            string path = Path.Combine(this.ExtractDataDirectory, Path.GetFileName(toLocalPath(name)));
            if (!this.copyFile(name, path))
            {
                return null;
            }

            this.extractedFiles.Add(path);
            return path;
        }

        /// <summary>
        /// ファイルを探し、destPath が null でなければそこへ書き出す
        /// </summary>
        /// <returns>見つかった:true 見つからない:false</returns>
        private bool copyFile(string name, string destPath)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // A directory here is read as a folder database; any other existing file is opened as
            // a zip archive.
            string sourcePath = Path.Combine(toLocalPath(this.IdxBasePath), toLocalPath(this.PathName));
            if (Directory.Exists(sourcePath))
            {
                string filePath = Path.Combine(sourcePath, toLocalPath(name));
                if (!File.Exists(filePath))
                {
                    return false;
                }
                if (destPath != null)
                {
                    // Overwrite is on, so extracting again replaces the earlier copy.
                    File.Copy(filePath, destPath, true);
                }
                return true;
            }

            if (!File.Exists(sourcePath))
            {
                return false;
            }

            try
            {
                using (var zipFile = new ZipFile(sourcePath))
                {
                    // The second argument ignores case; "SUB\Q0001.SDW" is looked up as
                    // "SUB/Q0001.SDW" in any letter case.
                    int index = zipFile.FindEntry(name.Replace('\\', '/'), true);
                    if (index < 0)
                    {
                        return false;
                    }
                    if (destPath != null)
                    {
                        using (Stream input = zipFile.GetInputStream(index))
                        using (Stream output = File.Create(destPath))
                        {
                            input.CopyTo(output);
                        }
                    }
                    return true;
                }
            }
            catch (ZipException)
            {
                // zip 以外の圧縮ファイルは読めないため、見つからないものとする
                return false;
            }
        }

        /// <summary>
        /// データ内の区切り文字 (\) を実行環境の区切り文字にする
        /// </summary>
        private static string toLocalPath(string path)
        {
            // Null becomes "", so an empty PathName makes the source path IdxBasePath itself.
            return (path ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
