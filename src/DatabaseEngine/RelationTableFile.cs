/*
 * Reads a tab-separated relation table file in Shift_JIS and adds its relations to a shared
 * RelationDictionary. The first non-comment line gives the column names and the second gives the
 * column IDs, which together become a template RelationInfo per column. Data rows count only after
 * a line equal to the start marker. RelationTableLine splits each data row into cells of
 * semicolon-separated file names, and a subclass chosen by the relation mode writes the resulting
 * records to the dictionary.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class RelationTableFile
    {
        private string relatedType; //今回の関連テーブルに記入ある関連対象データの種類
        /// <summary>
        /// Only the exact value "oneway" selects one-way lines; any other value, including a
        /// missing one, gives two-way.
        /// </summary>
        private string relatedMode;
        private string filePath;
        private RelationInfo[] header;
        private const string startTableDataString = "[StartTableData]";
        System.Text.Encoding shift_jisEncoding = System.Text.Encoding.GetEncoding("shift_jis");

        /// <summary>
        /// A null element leaves every setting null, so AddToRelationDictionary returns at once.
        /// </summary>
        public RelationTableFile(XElement relationTableElement)
        {
            if (relationTableElement == null)
            {
                return;
            }
            relatedType = (string)relationTableElement.Attribute("relatedtype");
            relatedMode = (string)relationTableElement.Attribute("relatedmode");
            filePath = (string)relationTableElement.Attribute("filepath");
        }
        public RelationDictionary RelationDic { get; set; }
        /// <summary>
        /// 連想配列の作成のための情報ファイルの追加
        /// </summary>
        public void AddToRelationDictionary()
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // filePath is resolved relative to the data path.
            string rulePath = Path.Combine(GlobalMethod.CYTETECDataPath, filePath);
            if (!File.Exists(rulePath))//ファイルが見つからない
            {
                return;
            }
            using (StreamReader sr = new StreamReader(rulePath, shift_jisEncoding))
            {
                int lineCount = 0;
                bool tableData = false;
                string line;
                while ((line = sr.ReadLine()) != null)//シフトJISコード
                {
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }
                    //コメントを無視
                    const string comment = "//";
                    // Only lines starting with // are comments. Blank and comment lines do not
                    // advance lineCount, so the header is made of the first two remaining lines.
                    if (line.Length >= comment.Length && string.Equals(line.Substring(0, comment.Length), comment))
                    {
                        continue;
                    }
                    if (lineCount == 0)
                    {
                        addName(line);
                        lineCount++;
                        continue;
                    }
                    if (lineCount == 1)
                    {
                        addID(line);
                        lineCount++;
                        continue;
                    }
                    if (tableData)
                    {
                        addFileName(line);
                    }
                    else
                    {
                        // Lines between the ID line and the marker are ignored; without the
                        // marker, no row is added.
                        if (string.Equals(line, startTableDataString))
                        {
                            tableData = true;
                        }
                    }
                    lineCount++;
                }
            }
        }
        /// <summary>
        /// Builds one template per tab-separated column, so the name line fixes how many columns of
        /// each data row are read.
        /// </summary>
        private void addName(string line)
        {
            RelationTableHeader header = new RelationTableHeader(line);
            this.header = new RelationInfo[header.Count];
            for (int i = 0; i < header.Count; i++)
            {
                RelationInfo info = new RelationInfo();
                info.Name = header[i];
                info.RelatedType = relatedType;
                this.header[i] = info;
            }
        }
        private void addID(string line)
        {
            if (header == null || string.IsNullOrEmpty(line))
            {
                return;
            }
            RelationTableHeader id = new RelationTableHeader(line);
            // IDs are matched by position; a shorter ID line leaves the extra columns with a null
            // ID.
            for (int i = 0; i < header.Length; i++)
            {
                header[i].ID = id[i];
            }
        }
        private void addFileName(string line)
        {
            if (header == null || string.IsNullOrEmpty(line))
            {
                return;
            }
            // Each row gets the shared header templates, the file's related type and the target
            // dictionary before it writes.
            RelationTableLine tableLine = createRelationTableLine(line);
            tableLine.Header = header;
            tableLine.RelatedType = relatedType;
            tableLine.RelationDic = RelationDic;
            tableLine.AddToRelationDictionary();
        }
        private RelationTableLine createRelationTableLine(string line)
        {
            if (string.Equals(relatedMode, "oneway"))
            {
                return new RelationTableLineOneWay(line);
            }
            return new RelationTableLineTwoWay(line);
        }
    }

    internal class RelationTableHeader
    {
        /// <summary>
        /// Null when the line was empty, so Count is 0 and every index gives null.
        /// </summary>
        private string[] column;
        public RelationTableHeader(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return;
            }
            const string splitter = "\t";
            column = line.Split(splitter.ToCharArray());
        }
        public string this[int index]
        {
            get
            {
                if (column == null)
                {
                    return null;
                }
                if (index < 0 || index >= column.Length)
                {
                    return null;
                }
                return column[index];
            }
        }
        public int Count
        {
            get
            {
                if (column == null)
                {
                    return 0;
                }
                return column.Length;
            }
        }
    }

    internal abstract class RelationTableLine
    {
        private string[][] column;
        public RelationTableLine(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return;
            }
            const string splitter = "\t";
            // Cells are split on tabs and then each cell on semicolons, so "a;b\tc" gives [[a, b],
            // [c]]; an empty cell gives one empty string.
            column = line.Split(splitter.ToCharArray()).Select(column => column.Split(';')).ToArray();


        }
        /// <summary>
        /// One template per column; header entry i supplies the name, ID and type for files found
        /// in column i.
        /// </summary>
        public RelationInfo[] Header { get; set; }
        public string RelatedType { get; set; }
        public RelationDictionary RelationDic { get; set; }
        public string[] this[int index]
        {
            get
            {
                if (column == null)
                {
                    return null;
                }
                if (index < 0 || index >= column.Length)
                {
                    return null;
                }
                return column[index];
            }
        }
        /// <summary>
        /// 連想配列に書込みを行う
        /// </summary>
        public abstract void AddToRelationDictionary();
    }
    /// <summary>
    /// 双方向
    /// </summary>
    internal class RelationTableLineTwoWay : RelationTableLine
    {
        public RelationTableLineTwoWay(string line)
            :base(line)
        {
        }
        /// <summary>
        /// 連想配列に書込みを行う
        /// </summary>
        public override void AddToRelationDictionary()
        {
            if (RelationDic == null || Header == null)
            {
                return;
            }
            // Columns past the header length are ignored, and a missing column gives null and is
            // skipped.
            for (int i = 0; i < Header.Length; i++)
            {
                string[] keyList = this[i];
                if (keyList != null)
                {
                    foreach (string fileName in keyList)
                    {
                        addOneKeyToRelationDictionary(fileName);
                    }
                }
            }
        }
        /// <summary>
        /// 連想配列に書込みを行う。列ごとに「;」で区切られたファイル名があれば複数のキーが存在する
        /// </summary>
        /// <param name="key">ファイル名</param>
        private void addOneKeyToRelationDictionary(string key)
        {
            if (RelationDic == null || Header == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            // Each file in the row gets a record for every other file in the row, in any column,
            // built from the header of the column where the other file sits. Row "a;b\tc" with
            // columns N0 and N1 gives: a gets b (N0) and c (N1), b gets a (N0) and c (N1), and c
            // gets a (N0) and b (N0).
            for (int i = 0; i < Header.Length; i++)
            {
                string[] keyList = this[i];
                if (keyList != null)
                {
                    foreach (string fileName in keyList)
                    {
                        //同じファイル名は見つけない
                        if (!string.IsNullOrEmpty(fileName) && !string.Equals(key, fileName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Copying the template leaves the shared header unchanged, so each
                            // record carries its own file name.
                            RelationInfo info = new RelationInfo(Header[i]);
                            info.FileName = fileName;
                            info.RelatedType = RelatedType;
                            RelationDic.Add(key, info);
                        }
                    }
                }
            }
        }
    }
}
