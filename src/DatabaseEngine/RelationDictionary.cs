/*
 * Maps an upper-cased file name key to a list of RelationInfo records for related files. Without a
 * cache path it keeps the lists in memory, filled by Add and written by Save. With a path, it
 * answers the indexer and ContainsKey from the cache file through XmlDictionaryFileReader,
 * rebuilding RelationInfo objects from each relation element's attributes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// key=ファイル名のアルファベットを大文字にした文字列
    /// value=関連情報（複数）
    /// </summary>
    internal class RelationDictionary
    {
        /// <summary>
        /// key=ファイル名のアルファベットを大文字にした文字列
        /// value=関連情報（複数）
        /// </summary>
        private Dictionary<string, List<RelationInfo>> dictionary;
        /// <summary>
        /// Non-null only for the cache constructor; whether it is set decides which source every
        /// lookup uses.
        /// </summary>
        private XmlDictionaryFileReader reader;

        /// <summary>
        /// キャッシュを利用しない場合
        /// </summary>
        public RelationDictionary()
        {
            dictionary = new Dictionary<string, List<RelationInfo>>();
        }
        /// <summary>
        /// キャッシュを利用する場合
        /// </summary>
        /// <param name="path">キャッシュファイルのパス</param>
        public RelationDictionary(string path)
        {
            // dictionary stays null, so Add returns without storing anything.
            reader = new XmlDictionaryFileReader(path);
        }
        #region public
        /// <summary>
        /// ファイルパスに対応するRelationInfoの参照を取得する
        /// </summary>
        /// <param name="key">ファイル名</param>
        /// <returns>関連情報</returns>
        public List<RelationInfo> this[string key]
        {
            get
            {
                // An empty or null key gives null before it is normalized.
                if (string.IsNullOrEmpty(key))
                {
                    return null;
                }

                string dicKey = DictionaryTool.GetDictionaryKey(key);

                if (reader == null)
                {
                    List<RelationInfo> value;
                    if (dictionary.TryGetValue(dicKey, out value))
                    {
                        // Returns the stored list itself, so Add can append to it in place.
                        return value;
                    }
                }
                else
                {
                    XElement element = reader[dicKey];
                    if (element != null)
                    {
                        // Each call builds a new list from the cache, so changes to the returned
                        // list are not kept.
                        List<RelationInfo> infoList = new List<RelationInfo>();
                        foreach (XElement info in element.Elements())
                        {
                            RelationInfo relationInfo = new RelationInfo();
                            relationInfo.FileName = (string)info.Attribute("filename");
                            relationInfo.Name = (string)info.Attribute("name");
                            relationInfo.RelatedType = (string)info.Attribute("relatedtype");
                            relationInfo.ID = (string)info.Attribute("id");
                            infoList.Add(relationInfo);
                        }
                        return infoList;
                    }
                }
                // Reached when the key is absent from whichever source is in use.
                return null;
            }
        }
        /// <summary>
        /// RelationInfoを追加する
        /// </summary>
        /// <param name="key">すでに追加されていても同じキーを足していってよい</param>
        /// <param name="relationInfo"></param>
        public void Add(string key, RelationInfo relationInfo)
        {
            if (dictionary == null)
            {
                return;
            }

            string dicKey = DictionaryTool.GetDictionaryKey(key);

            // Goes through the indexer, which uses the in-memory dictionary here because
            // dictionary is non-null only when reader is null.
            List<RelationInfo> relationInfoList = this[dicKey];
            if (relationInfoList == null)
            {
                relationInfoList = new List<RelationInfo>();
                relationInfoList.Add(relationInfo);
                dictionary.Add(dicKey, relationInfoList);
                return;
            }

            // Duplicates are judged by RelationInfo.Equals, so a record with the same file, name,
            // type and ID is stored once per key.
            IEnumerable<RelationInfo> duplicatedInfoList = relationInfoList.Where(info => info.Equals(relationInfo));
            if (!duplicatedInfoList.Any())
            {
                relationInfoList.Add(relationInfo);
            }
        }
        /// <summary>
        /// キャッシュファイルに書込みを行う
        /// </summary>
        /// <param name="relationCachePath"></param>
        public void Save(string relationCachePath)
        {
            XmlDictionaryFileWriter writer = new XmlDictionaryFileWriter();
            // Uses the dictionary directly, so this is meant for the instance built without a
            // cache. A null field is left out and reads back as null.
            foreach (KeyValuePair<string, List<RelationInfo>> pair in dictionary)
            {
                // Each key becomes a problem element with one relation child per record.
                XElement element = new XElement("problem",
                                                pair.Value.
                                                Select(info => {return new XElement("relation", 
                                                                                     info.FileName == null ? null : new XAttribute("filename", info.FileName), 
                                                                                     info.Name == null ? null : new XAttribute("name", info.Name),
                                                                                     info.RelatedType == null ? null : new XAttribute("relatedtype", info.RelatedType),
                                                                                     info.ID == null ? null : new XAttribute("id", info.ID)); }));
                writer.Add(pair.Key, element);
            }
            writer.Save(relationCachePath);
        }
        /// <summary>
        /// 関連情報が保管されているかどうか調べる
        /// </summary>
        /// <param name="key">ファイル名</param>
        /// <returns>True：情報が保存されている</returns>
        public bool ContainsKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            string dicKey = DictionaryTool.GetDictionaryKey(key);

            if (reader == null)
            {
                return dictionary.ContainsKey(dicKey);
            }
            else
            {
                return reader.ContainsKey(dicKey);
            }
        }
        #endregion
    }
}
