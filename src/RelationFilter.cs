/*
 * Holds the relation pane's filter elements keyed by subject. The first constructor builds them
 * from a relation list XML, reading a filter with RelationFilterXmlCreator for each referenced
 * directory. The second builds them from a saved "filters" element or from a single filter
 * element. Save writes each entry as a copy carrying its key in a subject attribute, and Load
 * reads that file back through the XElement constructor. MergeSelection copies the select
 * attribute of series elements from a saved file into this instance, matching by subject and
 * series id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;


namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 関連ペイン用フィルター情報を取り扱うクラスです。
    /// </summary>
    class RelationFilter
    {
        private Dictionary<string, XElement> relationFilterDictionary;


        /// <summary>
        /// RelationFilter クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="relationListXmlPath">関連情報リストを記述したXMLファイルパス</param>
        public RelationFilter(string relationListXmlPath)
        {
            // The dictionary is created before reading, so the instance remains usable, though
            // empty, when the list file cannot be loaded.
            this.relationFilterDictionary = new Dictionary<string, XElement>();

            XDocument document = GlobalMethod.GetDocument(relationListXmlPath);

            if (document == null || document.Root == null)
                return;

            // 関連情報リストに記述されたディレクトリ情報から、関連フィルター情報を読み込む
            IEnumerable<XElement> relationElements = document.Root.Elements();

            foreach (XElement relationElement in relationElements)
            {
                // 問題リストファイル定義が存在しない場合には、なにもしない（空タグの場合あり）。
                string filePath = (string)relationElement.Attribute("filepath");

                if (string.IsNullOrEmpty(filePath))
                    continue;

                // フォルダまでのパスを取得します。
                string directoryPath = Path.GetDirectoryName(filePath);

                if (string.IsNullOrEmpty(directoryPath))
                    continue;

                // The key comes from the parent of the list file's directory: filepath
                // "a/b/list.xml" gives directoryPath "a/b" and a key built from "a". A null parent
                // becomes an empty string before keying.
                string dictionaryKey = DictionaryTool.GetDictionaryKey(Path.GetDirectoryName(directoryPath) ?? string.Empty);

                // The first entry per key wins. Later entries with the same key are skipped
                // without building their filter.
                if (this.relationFilterDictionary.ContainsKey(dictionaryKey))
                    continue;

                // 関連科目に対応するExtraフォルダから関連フィルターファイルのパスを取得し、
                // フィルター情報を得る
                RelationFilterXmlCreator creator = new RelationFilterXmlCreator(
                    Path.Combine(GlobalMethod.CYTETECDataPath, directoryPath));

                XElement filterElement = creator.RelationFilterXml;

                // A null filter is not stored, so a later entry with the same key can still supply
                // one.
                if (filterElement != null)
                {
                    this.relationFilterDictionary.Add(dictionaryKey, filterElement);
                }
            }

        } // End RelationFilter()


        /// <summary>
        /// RelationFilter クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="filtersElement">元になるフィルター情報</param>
        public RelationFilter(XElement filtersElement)
        {
            if (filtersElement == null)
            {
                this.relationFilterDictionary = new Dictionary<string, XElement>();
                return;
            }

            // filtersElementに関連フィルター情報が含まれる場合
            if (string.Equals(filtersElement.Name.ToString(), "filters"))
            {
                try
                {
                    // Keys here are the raw subject values and are not passed through
                    // GetDictionaryKey. A missing subject becomes the empty key. Duplicate
                    // subjects make ToDictionary throw, and the catch then leaves the whole filter
                    // empty.
                    this.relationFilterDictionary = filtersElement.Elements().ToDictionary((filter) =>
                    {
                        return (string)filter.Attribute("subject") ?? string.Empty;
                    });
                }
                catch
                {
                    this.relationFilterDictionary = new Dictionary<string, XElement>();
                }
            }

            // filtersElementが、関連フィルター情報を含まない
            // （関連フィルターに対しフィルターが未設定などの場合）
            else
            {
                this.relationFilterDictionary = new Dictionary<string, XElement>();

                // 関連フィルター診断時に関連フィルターを「全科目」で再利用するときに使用
                this.relationFilterDictionary.Add(string.Empty, filtersElement);
            }

        } // End RelationFilter()



        /// <summary>
        /// 科目から対応する関連フィルターの要素情報を取得します。
        /// </summary>
        /// <param name="subject">科目</param>
        /// <returns>科目に対応する関連フィルター情報</returns>
        public XElement this[string subject]
        {
            get
            {
                // Both the getter and the setter map the subject through GetDictionaryKey. A null
                // key makes the getter return null and the setter do nothing.
                string dictionaryKey = DictionaryTool.GetDictionaryKey(subject);

                if (dictionaryKey == null)
                    return null;

                XElement filterElement = null;
                relationFilterDictionary.TryGetValue(dictionaryKey, out filterElement);

                return filterElement;
            }

            set
            {
                string dictionaryKey = DictionaryTool.GetDictionaryKey(subject);

                if (dictionaryKey == null)
                    return;

                this.relationFilterDictionary[dictionaryKey] = value;
            }
        }


        /// <summary>
        /// 関連フィルター情報をファイルに保存します。
        /// </summary>
        /// <param name="fileName">保存ファイル名</param>
        public void Save(string fileName)
        {
            List<XElement> filterList = new List<XElement>();

            foreach (KeyValuePair<string, XElement> filterPair in relationFilterDictionary)
            {
                // Copying the stored element means adding the subject attribute leaves the
                // dictionary's element unchanged.
                XElement element = new XElement(filterPair.Value);
                element.SetAttributeValue("subject", filterPair.Key);

                filterList.Add(element);
            }

            XDocument document = new XDocument(new XElement("filters", filterList));

            try
            {
                // Save errors are swallowed, so a failed write is not reported to the caller.
                GlobalMethod.SaveXDocument(document, fileName);
            }
            catch
            {
            }
        }


        /// <summary>
        /// 関連フィルター情報のファイルを読み込みます。
        /// </summary>
        /// <param name="filePath">ファイル名</param>
        public static RelationFilter Load(string filePath)
        {
            XDocument document = GlobalMethod.GetDocument(filePath);

            if (document == null || document.Root == null)
                return null;

            // A file written by Save has the root "filters", so it goes through the subject-keyed
            // branch of the constructor.
            return new RelationFilter(document.Root);
        }


        /// <summary>
        /// このフィルターに含まれる科目について filePathに含まれる科目の選択情報をマージします。
        /// </summary>
        /// <param name="filePath">大単元フィルターファイルのパス</param>
        public void MergeSelection(string filePath)
        {
            RelationFilter filter = RelationFilter.Load(filePath);

            if (filter == null)
                return;

            foreach (var item in relationFilterDictionary)
            {
                // The selection map is rebuilt for each subject, so series ids from one subject
                // never affect another.
                Dictionary<string, string> selectValues = new Dictionary<string, string>();

                XElement thisElement = item.Value;

                if (thisElement == null)
                    continue;

                // The other filter's indexer passes item.Key through GetDictionaryKey before
                // looking it up.
                XElement filterElement = filter[item.Key];

                if (filterElement == null)
                    continue;

                foreach (XElement filterSeriesElement in filterElement.Descendants("series"))
                {
                    // The first series per id wins. A missing id becomes the empty key, and a
                    // missing select defaults to "true".
                    string id = (string)filterSeriesElement.Attribute("id") ?? string.Empty;

                    if (selectValues.ContainsKey(id))
                        continue;

                    selectValues.Add(id, (string)filterSeriesElement.Attribute("select") ?? "true");
                }

                // Every series in this subject is overwritten: with the saved value when its id
                // matches, otherwise with "true". For example, saved {s1: false} applied to series
                // s1 and s2 gives s1 false and s2 true.
                foreach (XElement thisSeriesElement in thisElement.Descendants("series"))
                {
                    string selected;

                    if (selectValues.TryGetValue((string)thisSeriesElement.Attribute("id") ?? string.Empty, out selected))
                    {
                        thisSeriesElement.SetAttributeValue("select", selected);
                    }
                    else
                    {
                        thisSeriesElement.SetAttributeValue("select", "true");
                    }
                }
            }
        }


    } // End Class

} // End Namespace
