/*
 * Detects whether any file in a set has changed since a record was saved. AddFile snapshots each
 * file's last write time, taken under CYTETECDataPath, and optionally a copy-check version. Save
 * writes the snapshots as a "files" XML at the record path. IsUpdated compares the current
 * snapshots with the record already at that path. Because Save overwrites the path IsUpdated
 * reads, reading IsUpdated after Save compares the snapshots with themselves.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// ファイルの更新時刻を確認するク
    /// </summary>
    class UpdateFileChecker
    {
        private string lastWriteTimeXmlPath;
        /// <summary>
        /// Tolerance for write-time differences: three minutes, inclusive.
        /// </summary>
        private static readonly TimeSpan lastWriteTimeInterval = new TimeSpan(0, 3, 0);
        /// <summary>
        /// Second precision, so sub-second differences are dropped from the snapshot.
        /// </summary>
        private const string timeFormat = "yyyyMMddHHmmss";
        private List<XElement> fileElements;


        /// <summary>
        /// コンストラクタです。
        /// コンボボックスの情報を格納するファイルのパスを指定してコンストラクタを行います。
        /// </summary>
        /// <param name="lastWriteTimeXmlPath">コンボボックスの情報を格納するファイルのパス</param>
        public UpdateFileChecker(string lastWriteTimeXmlPath)
        {
            this.lastWriteTimeXmlPath = lastWriteTimeXmlPath;
            this.fileElements = new List<XElement>();
        }


        /// <summary>
        /// コンボボックスの情報を格納したファイルそ更新したかどうか確認して結果を返します。
        /// 項目 Isupdated
        /// </summary>
        public bool? IsUpdated
        {
            get
            {
                // Null means there is no usable record (missing, unreadable or without a root).
                // False means nothing changed.
                if (!File.Exists(this.lastWriteTimeXmlPath))
                    return null;

                XDocument doc;

                try
                {
                    doc = XDocument.Load(this.lastWriteTimeXmlPath);
                }
                catch
                {
                    return null;
                }

                if (doc == null || doc.Root == null)
                    return null;

                // With no files added, the result is false.
                IEnumerable<XElement> newerFileElements = this.fileElements.Where((fileElement) => 
                    isUpdatedFile(fileElement, doc.Root));

                return newerFileElements.Any();
            }
        }


        /// <summary>
        /// ファイルの更新時刻を記録するファイルが更新されてるかどうかを確認するため、
        /// 更新時刻を確認するファイルを追加します。
        /// </summary>
        /// <param name="filePath">ファイルのパス</param>
        /// <param name="compareVersion">指定ファイルがバージョン比較用更新情報リストの対象であればtrue</param>
        public void AddFile(string filePath, bool compareVersion = false)
        {
            string lastWriteTime;

            try
            {
                // The filename is stored as given, relative, while the time is read from the path
                // combined with CYTETECDataPath.
                DateTime time = File.GetLastWriteTime(Path.Combine(GlobalMethod.CYTETECDataPath, filePath));
                lastWriteTime = time.ToString(UpdateFileChecker.timeFormat);
            }
            catch
            {
                // An empty time never parses in isSameLastWriteTime, so this file always counts as
                // changed.
                lastWriteTime = string.Empty;
            }

            XElement fileElement = new XElement("file",
                new XAttribute("filename", filePath),
                new XAttribute("lastwritetime", lastWriteTime));

            if (compareVersion)
            {
                // The version attribute is added only when non-empty. A file without it matches
                // only a record entry that also lacks it, since two nulls compare equal.
                string fileVersion = GlobalMethod.GetXmlCopyFileCheckVer(Path.Combine(GlobalMethod.CYTETECDataPath, filePath));

                if (!string.IsNullOrEmpty(fileVersion))
                    fileElement.Add(new XAttribute("CopyFileCheckVer", fileVersion));
            }

            this.fileElements.Add(fileElement);
        }


        /// <summary>
        /// ファイルの更新時刻を記入したファイルを作成します。
        /// </summary>
        public void Save()
        {
            XDocument document = new XDocument(new XElement("files", this.fileElements));
            try
            {
                document.Save(this.lastWriteTimeXmlPath);
            }
            catch (Exception)
            {
                // The record is deleted before rethrowing, so a later IsUpdated returns null
                // instead of reading a partial file.
                File.Delete(this.lastWriteTimeXmlPath);
                throw;
            }
        }


        /// <summary>
        /// 基準となるファイルの情報とXClassをルート要素として、ファイル更新時刻記録ファイル
        /// がターゲットであったとき、更新されてるかどうかを確認するメソッドです。
        /// ファイル更新時刻記録ファイルが更新されてる際は変数 IsUpdated がtrue になります。
        /// </summary>
        /// <param name="fileElement">更新時刻記録ファイル</param>
        /// <param name="rootElement">XClass.classのルート要素</param>
        /// <returns></returns>
        private bool isUpdatedFile(XElement fileElement, XElement rootElement)
        {
            if (fileElement == null || rootElement == null)
                return false;

            // Filenames match case-insensitively under the current culture.
            IEnumerable<XElement> rootElements = rootElement.Elements().Where(element =>
                string.Equals((string)fileElement.Attribute("filename"), (string)element.Attribute("filename"),
                StringComparison.CurrentCultureIgnoreCase));

            // A file missing from the record counts as updated.
            if (!rootElements.Any())
                return true;

            // バージョン情報のチェックを追加
            IEnumerable<XElement> changedElements =
                rootElements.Where(element =>
                    !string.Equals((string)fileElement.Attribute("CopyFileCheckVer"), (string)element.Attribute("CopyFileCheckVer")) ||
                    !isSameLastWriteTime((string)fileElement.Attribute("lastwritetime"), (string)element.Attribute("lastwritetime")));

            if (changedElements.Any())
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// ファイルの更新時刻の差が書き込み時刻の差が3分以上あるとき、
        /// ファイルの記録時刻が違うということで、falseを返します。
        /// </summary>
        /// <param name="lastWriteTime1">ファイルの書き込み時刻</param>
        /// <param name="lastWriteTime2">ファイルの書き込み時刻</param>
        /// <returns></returns>
        private bool isSameLastWriteTime(string lastWriteTime1, string lastWriteTime2)
        {
            DateTime t1;
            if (!DateTime.TryParseExact(lastWriteTime1, timeFormat, null, DateTimeStyles.None, out t1))
                return false;

            DateTime t2;
            if (!DateTime.TryParseExact(lastWriteTime2, timeFormat, null, DateTimeStyles.None, out t2))
                return false;

            // Duration ignores which time is later. For example, 12:00:00 and 12:03:00 count as
            // the same, while 12:03:01 does not.
            return (t2 - t1).Duration() <= lastWriteTimeInterval;
        }


    } // End Class

} // End Namespace
