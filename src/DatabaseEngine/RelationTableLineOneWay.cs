/*
 * Handles one row of a relation table in one direction. Only the file names in the first column
 * become keys. Each key is linked to every file name in the remaining columns, through a
 * RelationInfo carrying that column's header and the row's RelatedType.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 片方向
    /// </summary>
    internal class RelationTableLineOneWay : RelationTableLine
    {
        public RelationTableLineOneWay(string line)
            :base(line)
        {
        }
        /// <summary>
        /// 連想配列に書込みを行う。先頭列のファイル名だけをキーとし、他の列のファイルを関連付ける
        /// </summary>
        public override void AddToRelationDictionary()
        {
            // Without the dictionary, the header or a first-column value there is nothing to link,
            // so the row is skipped silently.
            if (RelationDic == null || Header == null || this[0] == null)
            {
                return;
            }
            foreach (string key in this[0])
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }
                // Column 0 holds the keys, so linking starts at column 1 and runs up to the
                // header's length.
                for (int i = 1; i < Header.Length; i++)
                {
                    string[] keyList = this[i];
                    if (keyList == null)
                    {
                        continue;
                    }
                    foreach (string fileName in keyList)
                    {
                        //同じファイル名は見つけない
                        if (!string.IsNullOrEmpty(fileName) && !string.Equals(key, fileName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            RelationInfo info = new RelationInfo(Header[i]);
                            info.FileName = fileName;
                            info.RelatedType = RelatedType;
                            // A key with several related files calls Add once for each file.
                            RelationDic.Add(key, info);
                        }
                    }
                }
            }
        }
    }
}
