/*
 * Maps an upper-cased file name key to stored problem entries and turns them into ProblemInfo
 * objects on demand. Entries come either from an in-memory dictionary filled by Add and written
 * out by Save, or from a cache file read through XmlDictionaryFileReader when the second
 * constructor is used. Each lookup rebuilds ProblemInfo objects from the stored XML. For this,
 * createProblemInfo checks the entry's searchinfo directory, its search_info.xml, search_list.xml
 * and package availability, then finds the matching source element. The indexer merges all results
 * for a key into the first one, with a title header and original source chosen by search type in
 * the order book, database, category.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// key=ファイル名のアルファベットを大文字にした文字列
    /// value=問題情報（複数）
    /// </summary>
    internal class ProblemDictionary
    {
        /// <summary>
        /// key=ファイル名のアルファベットを大文字にした文字列
        /// value=問題情報（複数）
        /// </summary>
        private Dictionary<string, List<XElement>> dictionary;//共存するため<search_databaseのサブエレメント>（<record><file>など）を追加するときは、保存時に処理が必要

        /// <summary>
        /// Set only by the cache constructor; when non-null, lookups read from the cache and the
        /// in-memory dictionary is not used.
        /// </summary>
        private XmlDictionaryFileReader reader;
        /// <summary>
        /// Upper-cased directory names allowed as searchinfo values; null when built by the
        /// parameterless constructor, which turns that filter off.
        /// </summary>
        private HashSet<string> searchInfoDirectories;
    
        /// <summary>
        /// 問題無しの場合
        /// </summary>
        public ProblemDictionary()
        {
            // Leaves reader and the directory filter null, so lookups use this dictionary and
            // accept any searchinfo directory.
            dictionary = new Dictionary<string, List<XElement>>();//共存するため<search_databaseのサブエレメント>（<record><file>など）を追加するときは、保存時に処理が必要
        }
        /// <summary>
        /// キャッシュを利用する場合
        /// </summary>
        /// <param name="searchXmlElement">searchInfosのxml要素</param>
        /// <param name="path">キャッシュファイルのパス</param>
        public ProblemDictionary(XElement searchXmlElement, string path)
        {
            // dictionary stays null on this path, so Save returns without writing anything.
            reader = new XmlDictionaryFileReader(path);

            // Must be filled here, since createProblemInfo rejects any entry whose searchinfo
            // directory was not collected.
            createSearchInfoDirectories(searchXmlElement);
        }
        #region public
        /// <summary>
        /// ファイルパスに対応するProblemInfoの参照を取得する
        /// </summary>
        /// <param name="key">ファイル名（大文字小文字問わず）</param>
        /// <returns>問題情報</returns>
        public ProblemInfo this[string key]
        {
            get
            {
                // The list is rebuilt from XML on each call, so the merging below changes only
                // objects made for this call.
                List<ProblemInfo> problemInfoList = getProblemInfoList(key);
                if (problemInfoList == null || !problemInfoList.Any())
                {
                    return null;
                }

                // Header and source are computed over every entry before the others are folded in,
                // so they reflect all search types found for the key.
                problemInfoList[0].TitleHeader = createTitleHeader(problemInfoList);
                problemInfoList[0].OriginalSource = createOriginalSource(problemInfoList);
                // Starts at 1 because the first entry is the one receiving the rest; a single
                // entry is returned as is, with its header and source set.
                for (int i = 1; i < problemInfoList.Count; i++)
                {
                    problemInfoList[0].AddProblemInformation(problemInfoList[i]);
                }
                return problemInfoList[0];
            }
        }
        /// <summary>
        /// ProblemInfoを追加する
        /// </summary>
        /// <param name="key">同一キーの問題が追加されても良い</param>
        /// <param name="problemElement"></param>
        public void Add(string key, XElement problemElement)//共存するため<search_databaseのサブエレメント>（<record><file>など）を追加するときは、保存時に処理が必要
        {
            // Keys are normalized the same way as in lookups, so different casings of one file
            // name share one list.
            string dicKey = DictionaryTool.GetDictionaryKey(key);
            List<XElement> valueList;
            if (dictionary.TryGetValue(dicKey, out valueList) && valueList != null)
            {
                // An entry with the same searchinfo and probleminfo pair, ignoring case, counts as
                // already present.
                if (containsProblemElementInList(valueList, problemElement))
                {
                    return;//問題情報が重複しているので追加しない
                }
                valueList.Add(problemElement);
            }
            else
            {
                valueList = new List<XElement>();
                valueList.Add(problemElement);
                dictionary[dicKey] = valueList;
            }
        }
        /// <summary>
        /// Returns the same header the indexer assigns, without merging the entries.
        /// </summary>
        public string GetTitleHeader(string key)
        {
            List<ProblemInfo> problemInfoList = getProblemInfoList(key);
            if (problemInfoList == null || !problemInfoList.Any())
            {
                return null;
            }
            return createTitleHeader(problemInfoList);
        }
        public string GetOriginalSource(string key)
        {
            List<ProblemInfo> problemInfoList = getProblemInfoList(key);
            if (problemInfoList == null || !problemInfoList.Any())
            {
                return null;
            }
            return createOriginalSource(problemInfoList);
        }
        /// <summary>
        /// キャッシュファイルに書換えを行う
        /// </summary>
        /// <param name="problemCachePath">キャッシュファイルのパス</param>
        public void Save(string problemCachePath)//共存するため<search_databaseのサブエレメント>（<record><file>など）を追加するときは、保存時に処理が必要
        {
            // True only for an instance built from a cache file, which has nothing in memory to
            // write.
            if (dictionary == null)
            {
                return;
            }
            XmlDictionaryFileWriter writer = new XmlDictionaryFileWriter();

            foreach (KeyValuePair<string, List<XElement>> pair in dictionary)
            {
                // Each key becomes one problems element wrapping its stored entries in the order
                // they were added.
                XElement element = new XElement("problems", pair.Value);

                writer.Add(pair.Key, element);
            }
            writer.Save(problemCachePath);
        }
        #endregion

        #region private
        private List<ProblemInfo> getProblemInfoList(string key)
        {
            string dictionaryKey = DictionaryTool.GetDictionaryKey(key);
            // A key that normalizes to null gives null rather than an empty list.
            if (dictionaryKey == null)
            {
                return null;
            }

            List<ProblemInfo> problemInfoList;
            if (reader == null)
            {
                if (dictionary == null)
                {
                    return null;
                }
                List<XElement> valueList;
                if (!dictionary.TryGetValue(dictionaryKey, out valueList))
                {
                    return null;//問題情報が無い
                }
                // Entries that fail any check in createProblemInfo are dropped, so the list can be
                // empty even though the key exists; callers treat empty like missing.
                problemInfoList = valueList.
                                  Select(problemElement => new { problemElement, problemInfo = createProblemInfo(dictionaryKey, problemElement) }). //辞書のキーを問い合わせキーに保管
                                  Where(c => c.problemInfo != null).
                                  Select(c=>c.problemInfo).
                                  ToList();
            }
            else
            {
                XElement recordElement = reader[dictionaryKey];
                if (recordElement == null)
                {
                    return null;//キーに対応する問題情報が無い
                }
                // Applies the same filtering as the in-memory branch to the children of the cached
                // record.
                problemInfoList = recordElement.Elements(). //<file>要素の配列（複数整備の場合は配列要素が複数存在するので2つ以上の問題情報が存在する）
                                  Select(problemElement => new { problemElement, problemInfo = createProblemInfo(dictionaryKey, problemElement)}). //辞書のキーを問い合わせキーに保管
                                  Where(c => c.problemInfo != null).
                                  Select(c=>c.problemInfo).
                                  ToList();
            }

            return problemInfoList;
        }
        private ProblemInfo createProblemInfo(string fileName, XElement problemElement)
        {
            if (problemElement == null)
            {
                return null;
            }
            // fileName is already a dictionary key; normalizing it again puts it in the same form
            // as the source file paths compared below.
            string problemFileName = DictionaryTool.GetDictionaryKey(fileName);
            if (string.IsNullOrEmpty(problemFileName))
            {
                return null;
            }

            //共存するので、目次が共存していない問題の種類には記入されていない可能性が高くなっている
            string searchInfoFile = (string)problemElement.Attribute("searchinfo");
            if (string.IsNullOrEmpty(searchInfoFile))
            {
                return null;
            }

            // Upper-casing matches how createSearchInfoDirectoriesSub stores directory names, so
            // the filter ignores case.
            string searchDirectoryName = searchInfoFile.ToUpper();
            if (searchInfoDirectories != null && !searchInfoDirectories.Contains(searchDirectoryName))
            {
                return null;
            }
            // Both search_info.xml and search_list.xml are looked up in the searchinfo directory
            // under the data path; without search_info.xml the entry yields nothing.
            string searchInfoFilePath = System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, searchInfoFile, "search_info.xml");
            if (string.IsNullOrEmpty(searchInfoFilePath) || !File.Exists(searchInfoFilePath))
            {
                return null;
            }

            string problemInfoTargetPath = (string)problemElement.Attribute("probleminfo");
            if (string.IsNullOrEmpty(problemInfoTargetPath))
            {
                return null;
            }

            string searchListFile = System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, searchInfoFile, "search_list.xml");
            // Checked before the search info document is loaded, so an unavailable entry costs
            // only a read of search_list.xml.
            if (!isAvailableProblem(searchListFile, problemInfoTargetPath))
            {
                return null;
            }

            XDocument searchInfoDoc = GlobalMethod.GetDocument(searchInfoFilePath);
            if (searchInfoDoc == null || searchInfoDoc.Root == null)
            {
                return null;
            }
            // Runs before the root is handed to the factory as its condition data.
            GlobalMethod.SetSearchTypeAndID(searchInfoDoc.Root, searchInfoFile);

            XElement searchDataXml = GlobalMethod.CreateSearchDataXMLFromProblemInfoPath(problemInfoTargetPath);
            ProblemInfoDelayedFactory factory = new ProblemInfoDelayedFactory();
            factory.ConditionXmlData = searchInfoDoc.Root;
            factory.MultiProblemInfoMode = false;

            ISearchData searchData = new SearchDataSource(searchDataXml, null);
            // Only the first source element whose filepath attribute normalizes to the same key,
            // ignoring case, is used; if none matches, the entry yields null.
            foreach (XElement sourceProblemElement in searchData)
            {
                string sourceProblemFileName = DictionaryTool.GetDictionaryKey((string)sourceProblemElement.Attribute("filepath"));
                if (string.Equals(sourceProblemFileName, problemFileName, StringComparison.CurrentCultureIgnoreCase))
                {
                    factory.SourceElement = sourceProblemElement;
                    return factory.CreateProblemInfo();
                }
            }
            return null;
        }
        private string createTitleHeader(IEnumerable<ProblemInfo> problemInfoList)
        {
            if (problemInfoList == null)
            {
                return null;
            }
            //（例）「臨床症状・診断」（この場合は一つしかないかも知れない）
            string str = createTitleHeaderBase(problemInfoList, "book");
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            //「すくすく腹痛」
            str = createTitleHeaderBase(problemInfoList, "database");
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            //「病名・症候名エクスプローラ」「ぱっと！画像おさらい」
            str =createTitleHeaderBase(problemInfoList, "category");
            return str;
        }
        private string createTitleHeaderBase(IEnumerable<ProblemInfo> problemInfoList, string searchType)
        {
            if (problemInfoList == null)
            {
                return null;
            }

            // searchtype is compared exactly, including case, against the given type.
            IEnumerable<string> titleList =
                problemInfoList.
                Where(problemInfo => problemInfo.ConditionXmlData != null && string.Equals((string)problemInfo.ConditionXmlData.Attribute("searchtype"), searchType)).
                Select(problemInfo => createTitleHeraderForProblem(problemInfo));//タイトルヘッダ生成

            if (!titleList.Any())
            {
                return null;
            }

            //問題でタイトルヘッダが異なる場合はカンマ連結 (鰓 (5),顔の徴候(11)) ただし２つ以上の同一派生元（<derivative_info>）があるとき
            IEnumerable<string> nonNullnoDuplicateTitleList =
                titleList.Where(str => !string.IsNullOrEmpty(str));

            // Empty titles are dropped and repeats are kept once, so titles "A 5", "", "A 5" and
            // "B 11" give "A 5, B 11". If every title is empty the result is an empty string,
            // which the caller treats as no match.
            return string.Join(", ", nonNullnoDuplicateTitleList.Distinct()).Trim();
        }
        private string createTitleHeraderForProblem(ProblemInfo problemInfo)
        {
            if (problemInfo == null)
            {
                return null;
            }
            // A non-empty ResultPInfo replaces the whole generated title.
            if (!string.IsNullOrEmpty(problemInfo.ResultPInfo))
            {
                return problemInfo.ResultPInfo.Trim(); //（例）前提所見：大腿、派生：大腿
            }

            if (problemInfo.ConditionXmlData == null)
            {
                return null;
            }

            string str = null;
            //hidenameは主に「臨床症状・診断」に相当する目次に整備されている
            bool usesTargetName = string.Equals((string)problemInfo.ConditionXmlData.Attribute("hidename"), "true");
            if (usesTargetName)
            {
                str = problemInfo.TargetName;
            }
            else
            {
                str = problemInfo.DatabaseName;
            }

            // The space separates name from number only when a name exists, so a nameless title
            // starts directly with the problem type. For example, database name "DB", problem type
            // "T" and numbers "1" and "-2" give "DB T1-2".
            if (!string.IsNullOrEmpty(str))
            {
                //半角スペース
                str += " ";
            }
            //例：テキスト入力欄(37.1.2-T1)1.19
            //（そもそもデータベースの書式が非統一）a-1(T1)、a-1-T1、（補）vcre-2 (8-8)、画像数が３つの場合があり（補）vcre-1(8-38) (8-8),(8-39)、他にgr-5e (3.11.4), (3.12), (3.13.1)
            return str + problemInfo.ProblemType + problemInfo.OriginalNumber + problemInfo.SubNumber;
        }
        private string createOriginalSource(IEnumerable<ProblemInfo> problemInfoList)
        {
            if (problemInfoList == null)
            {
                return null;
            }
            // Uses the same search type order as createTitleHeader.
            string str = createOriginalSourceBase(problemInfoList, "book");
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            str = createOriginalSourceBase(problemInfoList, "database");
            if (!string.IsNullOrEmpty(str))
            {
                return str;
            }
            str = createOriginalSourceBase(problemInfoList, "category");
            return str;
        }
        private string createOriginalSourceBase(IEnumerable<ProblemInfo> problemInfoList, string searchType)
        {
            if (problemInfoList == null)
            {
                return null;
            }
            
            // Entries without a SourceName are skipped, and only the first remaining one is used.
            IEnumerable<string> originalSourceList = 
                problemInfoList.
                Where(problemInfo => problemInfo.ConditionXmlData != null && string.Equals((string)problemInfo.ConditionXmlData.Attribute("searchtype"), searchType) && !string.IsNullOrEmpty(problemInfo.SourceName)).
                Select(problemInfo => problemInfo.TargetName + " " + problemInfo.SourceName);

            if (!originalSourceList.Any())
            {
                return null;
            }

            // Trim also covers a missing target name: a null target with source "S" builds " S"
            // and returns "S".
            return originalSourceList.FirstOrDefault().Trim();
        }

        private bool containsProblemElementInList(IEnumerable<XElement> problemElementList, XElement problemElement)
        {
            if (problemElementList == null || problemElement == null)
            {
                return false;
            }

            // A missing attribute reads as null and matches only other entries that lack the same
            // attribute.
            string searchInfoFile = (string)problemElement.Attribute("searchinfo");
            string problemInfoFile = (string)problemElement.Attribute("probleminfo");
            IEnumerable<XElement> problemList =
                problemElementList.
                Where(problem => string.Equals((string)problem.Attribute("searchinfo"), searchInfoFile, StringComparison.CurrentCultureIgnoreCase) && string.Equals((string)problem.Attribute("probleminfo"), problemInfoFile, StringComparison.CurrentCultureIgnoreCase));
            return problemList.Any();
        }
        //search_list.xmlを調べてライセンス時間超えていないか調べる
        private bool isAvailableProblem(string searchListFile, string problemInfoTargetPath)
        {
            if (string.IsNullOrEmpty(searchListFile))
            {
                return false;
            }
            XDocument doc = GlobalMethod.GetDocument(searchListFile);
            if (doc == null || doc.Root == null)
            {
                return false;
            }
            // Root children are matched on their directory attribute against the probleminfo path,
            // ignoring case, and only the first match is checked.
            IEnumerable<XElement> subFiles = doc.Root.Elements().
                                             Where(element => string.Equals((string)element.Attribute("directory"), problemInfoTargetPath, StringComparison.CurrentCultureIgnoreCase));
            var firstFile = subFiles.FirstOrDefault();
            if (firstFile == null)
            {
                return false;
            }
            // The entry is available if at least one child package ID passes the installed package
            // check; a match with no children counts as unavailable.
            IEnumerable<XElement> availablePackageFiles = firstFile.Elements().Where(package => GlobalSearchDataTables.InstPackageXml.IsAvailable((string)package.Attribute("id")));
            return availablePackageFiles.Any();
        }
        private void createSearchInfoDirectories(XElement searchXmlElement)
        {
            // The set is created before the null check, so with a null element it stays empty and
            // createProblemInfo rejects every entry.
            searchInfoDirectories = new HashSet<string>();
            if (searchXmlElement == null)
            {
                return;
            }

            //summary_search_search.xml
            createSearchInfoDirectoriesSub(searchXmlElement.Element("categories"));
            createSearchInfoDirectoriesSub(searchXmlElement.Element("databases"));
            createSearchInfoDirectoriesSub(searchXmlElement.Element("books"));

        }
        /// <summary>
        /// Collects the upper-cased directory attribute of each child of one section; children
        /// without it are skipped.
        /// </summary>
        private void createSearchInfoDirectoriesSub(XElement searchTypeElement)
        {
            if (searchTypeElement == null)
            {
                return;
            }
            foreach (XElement sourceElement in searchTypeElement.Elements())
            {
                if (sourceElement == null)
                {
                    continue;
                }
                string directory = (string)sourceElement.Attribute("directory");
                if (string.IsNullOrEmpty(directory))
                {
                    continue;
                }
                string directoryUpper = directory.ToUpper();
                if (!searchInfoDirectories.Contains(directoryUpper))
                {
                    searchInfoDirectories.Add(directoryUpper);
                }
            }
        }
        #endregion
    }
}
