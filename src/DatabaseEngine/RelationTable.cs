/*
 * Wraps a RelationDictionary. The element constructor fills it by reading each listed relation
 * table file, the path constructor reads it from a cache file, and the indexer, Save and
 * ContainsKey pass straight through.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class RelationTable
    {
        private RelationDictionary relationDic;
        /// <summary>
        /// キャッシュを利用しない場合
        /// </summary>
        /// <param name="relationTableList"></param>
        public RelationTable(XElement relationTableList)
        {
            relationDic = new RelationDictionary();
            // A null list still leaves an empty in-memory dictionary, so lookups return null
            // instead of failing.
            if (relationTableList == null)
            {
                return;
            }
            //パスに記載されたファイルを開いてRelationInfoの連想配列を設定する
            foreach (XElement tableElement in relationTableList.Elements())
            {
                addToRelationDictionary(tableElement);
            }
        }
        /// <summary>
        /// キャッシュを利用する場合
        /// </summary>
        /// <param name="path">キャッシュファイルのパス</param>
        public RelationTable(string path)
        {
            relationDic = new RelationDictionary(path);
        }
        public IEnumerable<RelationInfo> this[string key]
        {
            get
            {
                return relationDic[key];
            }
        }
        public void Save(string relationCachePath)
        {
            relationDic.Save(relationCachePath);
        }
        public bool ContainsKey(string key)
        {
            return relationDic.ContainsKey(key);
        }
        #region private
        /// <summary>
        /// 連想配列の作成のための情報ファイルの追加
        /// </summary>
        /// <param name="tableElement">データフォルダにあるファイルの参照先を記載したXElement</param>
        private void addToRelationDictionary(XElement tableElement)
        {
            // Every file writes into the same shared dictionary, so relations from several files
            // collect under one key.
            RelationTableFile tableFile = new RelationTableFile(tableElement);
            tableFile.RelationDic = relationDic;
            tableFile.AddToRelationDictionary();
        }
        #endregion
    }
}
