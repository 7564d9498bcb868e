/*
 * Builds, for one problem, an XML tree of candidate conditions for finding related problems, and
 * turns the selected condition into a search condition factory. The constructor runs init, which
 * narrows the global database list to entries matching the problem's registration details. It then
 * builds a "conditions" root with four kinds, samecondition, samethemenormal, samethemeall and
 * relationsearch, each carrying a select attribute. GetSearchType and GetID read the selected kind
 * and database back from that tree, and CreateSimilarSearchConditionFactory uses them to pick and
 * fill a factory. SearchCondition returns the live tree, so select values a caller changes there
 * are what these later calls see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// あの教科書と同じ問題を探す際の依存関係を取り扱うクラス
    /// </summary>
    public class SimilarProblemSearchManager
    {
        /// <summary>
        /// 条件
        /// </summary>
        private XElement searchCondition;

        /// <summary>
        /// 問題有効
        /// </summary>
        private bool isAvailable;

        /// <summary>
        /// 類似検索の準備
        /// </summary>
        /// <param name="problem"></param>
        public SimilarProblemSearchManager(ProblemInfo problem)
        {
            Problem = problem;
            isAvailable = false;
            // Problem must be set before init, because every step of init reads it; isAvailable
            // stays false if init returns early.
            init();
        }

        /// <summary>
        /// 問題
        /// </summary>
        public ProblemInfo Problem { get; private set; }

        /// <summary>
        /// 検索条件
        /// </summary>
        public XElement SearchCondition
        {
            get { return searchCondition; }
        }

        /// <summary>
        /// 類似検索のステータスが修正される際に、実際に検索結果を反映させるかどうか
        /// </summary>
        public ProblemInfo.SimilarProblemSearchStatus SimilarSearchStatus
        {
            get
            {
                // With no problem the getter reports AddTarget and the setter drops the value, so
                // a manager built from null does not throw here.
                if (Problem == null) return ProblemInfo.SimilarProblemSearchStatus.AddTarget;
                return Problem.SimilarSearchStatus;
            }
            set
            {
                if (Problem == null) return;
                Problem.SimilarSearchStatus = value;
            }
        }

        /// <summary>
        /// 問題が有効がどうか
        /// </summary>
        public bool IsAvailable
        {
            get { return isAvailable; }
        }

        /// <summary>
        /// 選択された検索条件に応じるSimilarConditionFactoryを生成します。
        /// </summary>
        /// <returns></returns>
        public SimilarSearchConditionFactory CreateSimilarSearchConditionFactory()
        {
            if (Problem == null) return null;

            SimilarSearchConditionFactory factory = null;

            // The kind is the first condition element whose select is "true". Only samethemeall
            // also receives a filter element, taken from its selected database. No selection
            // (null) or an unknown name gives no factory.
            switch (GetSearchType())
            {
                case "samecondition":
                    factory = new SameConditionSearchConditionFactory();
                    break;
                case "samethemenormal":
                    factory = new SameThemeSearchConditionFactory();
                    break;
                case "samethemeall":
                    factory = new SameThemeSearchConditionFactory(getDatabaseFilterXml());
                    break;
                case "relationsearch":
                    factory = new SameFileNameSearchConditionFactory();
                    break;
                default:
                    return null;
            }

            // Each factory gets the same problem plus the ID that GetID resolves for the selected
            // kind; for samecondition, for example, that is the id attribute of
            // OriginalConditionXmlData.
            factory.Problem = Problem;
            factory.ID = GetID();

            return factory;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void init() {
            // Returning here leaves searchCondition null, so GetSearchType and GetID then return
            // null and no factory can be created.
            if (Problem == null) return;
            if (Problem.Informations == null) return;

            //ProbleminfoからIDの一番上を抽出(類似問題を探す際に使用)
            string informationDetailID =
                Problem.Informations
                    .Select(detail => detail.ID)
                    .FirstOrDefault();

            // This is a deferred query, so each builder below evaluates containsIdInProblem over
            // the global list again. It is null when the global list is null.
            IEnumerable<XElement> availableDatabaseElements = getAvailableDatabaseElements();

            // Only samecondition uses this id; it is matched against the id attribute of the
            // database entries.
            string id = Problem.OriginalConditionXmlData == null ? null : (string)Problem.OriginalConditionXmlData.Attribute("id");

            // Only samethemenormal starts selected. A builder that returns null adds no child, so
            // a kind whose builder found nothing has HasElements false.
            searchCondition = new XElement("conditions",
                new XElement("samecondition",
                    new XAttribute("select", "false"),
                    createDatabaseElementForSameCondition(availableDatabaseElements, id)
                ),
                new XElement("samethemenormal",
                    new XAttribute("select", "true"),
                    createDatabaseElementsForSameTheme(availableDatabaseElements, informationDetailID, false)
                ),
                new XElement("samethemeall",
                    new XAttribute("select", "false"),
                    createDatabaseElementsForSameTheme(availableDatabaseElements, informationDetailID, true)
                ),
                new XElement ("relationsearch",
                    new XAttribute ("select", "false"), 
                    createDatabaseElementForRelationSearch(availableDatabaseElements, informationDetailID)
                )
            );

            IEnumerable<XElement> validConditionElements =
                searchCondition.Elements()
                .Where(condition =>
                    condition.HasElements &&
                    string.Equals((string)condition.Attribute("select"), "true")
                );


            /* 有効な検索条件がない場合は、どれか１つの検索条件を有効とする */
            if (!validConditionElements.Any()) {
                // Example: if samethemenormal has no children but relationsearch has one and
                // samecondition has none, all selects are cleared and relationsearch becomes the
                // one selected, being the first kind with children in document order. If no kind
                // has children, every select stays false.
                foreach (XElement condition in searchCondition.Elements()) {
                    condition.SetAttributeValue("select", "false");
                }
                var validCondition = searchCondition.Elements()
                        .Where(condition => condition.HasElements)
                        .FirstOrDefault();
                if (validCondition != null) {
                    validCondition.SetAttributeValue("select", "true");
                }
            }

            validConditionElements = searchCondition.Elements()
                .Where(condition =>
                    condition.HasElements
                );

            //１つでも検索条件(データベース)を保持してたらtrue
            isAvailable = validConditionElements.Any();
        }

        /// <summary>
        /// 選択可能なdatabase要素
        /// </summary>
        /// <returns></returns>
        private IEnumerable<XElement> getAvailableDatabaseElements()
        {
            IEnumerable<XElement> allDatabaseElements = getAllDatabaseElements();
            if (allDatabaseElements == null) return null;

            //database.xmlとproblemの情報を突合し、存在すればAvailableとして、
            //存在しない場合は表示しない
            IEnumerable<XElement> availableDatabaseElements =
                allDatabaseElements
                    .Where(element => containsIdInProblem(element));

            return availableDatabaseElements;
        }

        /// <summary>
        /// 類似検索条件の元となるdatabase.xml要素
        /// </summary>
        /// <returns></returns>
        private IEnumerable<XElement> getAllDatabaseElements()
        {
            if (Problem == null) return null;

            return GlobalSearchDataTables.SearchXml.DatabaseXmlElements;
        }

        /// <summary>
        /// element要素が対象問題に含まれているかどうかを検証します。
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private bool containsIdInProblem(XElement element)
        {
            if (Problem == null) return false;
            if (element == null) return false;

            string id = (string)element.Attribute("id");
            string databaseName = (string)element.Attribute("name");

            ProblemInfo nowProblem = null;
            // The problem checked against the entry depends on the file type. A database problem
            // is looked up in the global problem table by file name, falling back to this problem
            // when the lookup gives null. A user database problem is used as is. A user problem
            // leaves nowProblem null, so no entry is available for it.
            switch (Problem.ProblemFileType)
            {
                case ProblemInfo.FileType.DatabaseProblem:
                    nowProblem = GlobalSearchDataTables.Problem[Problem.FileName];
                    if (nowProblem == null) nowProblem = Problem;
                    break;
                case ProblemInfo.FileType.UserDatabaseProblem:
                    nowProblem = Problem;
                    break;
                case ProblemInfo.FileType.UserProblem:
                    break;

            }

            if (nowProblem == null) return false;
            if (!nowProblem.IsAvailable) return false;

            //同じ問題登録情報がひとつでも見つかるとtrue
            IEnumerable<ProblemInfoDetail> availableDetails =
                nowProblem.Informations
                    .Where(detail => equalsInformationDetail(detail, id, nowProblem.SubjectArea, databaseName));

            return availableDetails.Any();
        }

        /// <summary>
        /// 問題登録情報要素とidとsubjectareaとdatabasenameが同じかどうか
        /// </summary>
        /// <param name="detail"></param>
        /// <param name="id"></param>
        /// <param name="databaseName"></param>
        /// <returns></returns>
        private bool equalsInformationDetail(ProblemInfoDetail detail, string id, string subjectArea, string databaseName)
        {
            if (detail == null) return false;
            // The detail must carry the entry's id; the subject area then decides the rest.
            if (!string.Equals(detail.ID, id)) return false;

            // With no subject area, a "category" detail must also name the same database through
            // its element's name attribute, and other search types match on id alone. For example,
            // with detail ID "A", SearchType "category" and element name "X", entry id "A" with
            // name "X" matches but name "Y" does not. With a subject area, it must equal
            // GlobalMethod.GetSubjectArea().
            if (string.IsNullOrEmpty(subjectArea))
            {
                if (string.Equals(detail.SearchType, "category"))
                {
                    if (detail.Element == null) return false;
                    return string.Equals((string)detail.Element.Attribute("name"), databaseName);
                }
                return true;
            }

            return string.Equals(subjectArea, GlobalMethod.GetSubjectArea());
        }

        /// <summary>
        /// 同じ問題で検索する際の条件要素を生成します。
        /// </summary>
        /// <param name="databaseElements">検索条件の基となるdatabaseタグ要素列</param>
        /// <param name="databaseID"></param>
        /// <returns></returns>
        private XElement createDatabaseElementForSameCondition(IEnumerable<XElement> databaseElements, string databaseID)
        {
            if (Problem == null) return null;

            XElement element = null;
            string searchMethod = Problem.SearchMethod;
      
            // Only SearchMethod "normal" or "number" gives samecondition a child; any other value,
            // null included, leaves that kind empty.
            switch (searchMethod) {
              case "normal":
              case "number":
                element = createDatabaseElement(databaseElements, databaseID);
                break;

              default:
                break;
            }

            return element;
        }

        /// <summary>
        /// 同じ出題範囲で検索する際の条件要素を生成します。
        /// </summary>
        /// <param name="databaseElements">検索条件の基となるdatabaseタグ要素列</param>
        /// <param name="informationDetailID"></param>
        /// <returns></returns>
        private IEnumerable<XElement> createDatabaseElementsForSameTheme(
            IEnumerable<XElement> databaseElements,
            string informationDetailID,
            bool isEnableSelectDatabase
            )
        {
            if (databaseElements == null) return null;

            // Entries with duplicate ids are dropped first. Entries are then split by whether
            // their directory offers a databaseselect filter: samethemenormal (false) keeps those
            // without one and samethemeall (true) keeps those with one, so each entry lands in
            // exactly one of the two kinds. Each output copies the entry's attributes and adds
            // select "true" only where the id equals the problem's first detail ID, followed by
            // the filter element if there is one. The search_info.xml files are read again in each
            // of the two calls.
            IEnumerable<XElement> themeElements =
                databaseElements
                    .Distinct(new DatabaseElementComparer())
                    .Select(database => new
                    {
                        database = database,
                        selectDatabaseElement = getEnableSelectDatabaseElement(database)
                    })
                    .Where(c => (c.selectDatabaseElement != null) == isEnableSelectDatabase)
                    .Select(c =>
                        new XElement(c.database.Name,
                            c.database.Attributes(),
                            new XAttribute("select",
                                String.Equals((string)c.database.Attribute("id"), informationDetailID) ? "true" : "false"
                            ),
                            c.selectDatabaseElement
                        )
                    );

            return themeElements;
        }

        /// <summary>
        /// リレーション検索する際の条件要素を生成します。
        /// </summary>
        /// <param name="databaseElements">検索条件の基となるdatabaseタグ要素列</param>
        /// <param name="databaseID"></param>
        /// <returns></returns>
        private XElement createDatabaseElementForRelationSearch(IEnumerable<XElement> databaseElements, string databaseID) {
            if (Problem == null) return null;
            // Relation search is offered only if the relation table holds at least one entry for
            // the problem's file name. The database chosen is then the one whose id equals the
            // first detail ID.
            IEnumerable<RelationInfo> relation = GlobalSearchDataTables.Relation[Problem.FileName];
            if (relation == null) return null;
            if (!relation.Any()) return null;

            return createDatabaseElement(databaseElements, databaseID);
        }

        /// <summary>
        /// id要素列から対象idのdatabaseタグ検索条件を生成します。
        /// </summary>
        /// <param name="databaseElements"></param>
        /// <param name="databaseID"></param>
        /// <returns></returns>
        private XElement createDatabaseElement(IEnumerable<XElement> databaseElements, string databaseID)
        {
            if (databaseElements == null) return null;

            // Returns a deep copy of the first entry with a matching id, so edits to the condition
            // tree leave the global database elements unchanged. A null id matches only an entry
            // that has no id attribute.
            return databaseElements
                .Where(database => string.Equals((string)database.Attribute("id"), databaseID))
                .Select(database => new XElement(database))
                .FirstOrDefault();
        }

        /// <summary>
        /// 該当DBの絞込み条件が利用可能な場合は、絞込み条件要素を返却します。
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        private XElement getEnableSelectDatabaseElement(XElement database)
        {
            if (database == null) return null;

            string directory = (string)database.Attribute("directory");

            if (string.IsNullOrEmpty(directory)) return null;

            string searchInfoPath = 
                System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, directory, "search_info.xml");

            if (string.IsNullOrEmpty(searchInfoPath)) return null;
            // A missing file, or one that fails to load for any reason, means the entry has no
            // filter and goes to samethemenormal.
            if (!System.IO.File.Exists(searchInfoPath)) return null;

            XDocument document = null;

            try
            {
                document = XDocument.Load(System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, directory, "search_info.xml"));
            }
            catch
            {
                return null;
            }

            //search_info.xml自体が存在しない場合はnull
            if (document == null) return null;
            if (document.Root == null) return null;


            // Each child of each items element under the root is a candidate. Only children with
            // databaseselect="true" are kept, each wrapped in a new element with its items
            // parent's name and attributes and holding just that child. For example, items with
            // children typeA (unflagged) and typeB (flagged) gives one items element that holds
            // only typeB.
            IEnumerable<XElement> descendantElements =
                document.Root.Elements("items")
                    .SelectMany(
                        itemsElement => itemsElement.Elements(),
                        (itemsElement, typeElement) => new { itemsElement, typeElement }
                    )
                    //@databaseselect="true"が付いている要素のみに絞る。
                    .Where(c => string.Equals((string)c.typeElement.Attribute("databaseselect"), "true"))
                    .Select(c => new XElement(c.itemsElement.Name,
                        c.itemsElement.Attributes(),
                        c.typeElement
                    ));
            // Only the first flagged candidate is used; later ones are ignored.
            XElement searchElement = descendantElements.FirstOrDefault();

            if (searchElement == null) return null;

            foreach (XElement item in searchElement.Descendants("item"))
            {
                // Every item under the filter starts selected, so by default the filter enables
                // all of its choices.
                item.SetAttributeValue("select", "true");
            }

            return searchElement;
        }

        public string GetSearchType()
        {
            if (SearchCondition == null) return null;

            // Reads the live tree in document order; if more than one kind has select "true", the
            // first one wins.
            IEnumerable<string> searchTypes =
                SearchCondition
                    .Elements()
                    .Where(element => string.Equals((string)element.Attribute("select"), "true"))
                    .Select(element => element.Name.ToString());

            return searchTypes.FirstOrDefault();
        }

        public string GetID()
        {
            string returnValue = null;

            // samecondition reads the original condition's id again. The two theme kinds take the
            // id of the selected database under the selected kind. relationsearch takes the
            // problem's first detail ID, as init did. With nothing selected the result is null.
            switch (GetSearchType())
            {
                case "samecondition":
                    if (Problem != null && Problem.OriginalConditionXmlData != null) {
                        returnValue = (string)Problem.OriginalConditionXmlData.Attribute ("id");
                    }
                    break;
                case "samethemenormal":
                case "samethemeall":
                    returnValue =
                        SearchCondition
                            .Element(GetSearchType())
                            .Elements()
                            .Where(database => string.Equals((string)database.Attribute("select"), "true"))
                            .Select(database => (string)database.Attribute("id"))
                            .FirstOrDefault();
                    break;
                case "relationsearch":
                    if (Problem != null) {
                        returnValue =
                            Problem.Informations
                                .Select(detail => detail.ID)
                                .FirstOrDefault();
                    }
                    break;
            }

            return returnValue;
        }

        private XElement getDatabaseFilterXml()
        {
            if (SearchCondition == null) return null;

            XElement databasesElement = SearchCondition.Element("samethemeall");
            if (databasesElement == null) return null;

            // Gives the first child of the selected database under samethemeall, which is the
            // filter element attached by createDatabaseElementsForSameTheme. It is null if no
            // database there is selected.
            XElement descendantElement = 
                databasesElement.Elements()
                    .Where(database => string.Equals((string)database.Attribute("select"), "true"))
                    .Select(database => database.Elements().FirstOrDefault())
                    .FirstOrDefault();

            return descendantElement;
        }

        /// <summary>
        /// Two entries are equal when their id attributes are equal, both missing included. A
        /// missing id hashes like an empty string, so equal entries always get equal hashes.
        /// </summary>
        private class DatabaseElementComparer : EqualityComparer<XElement>
        {
            /// <summary>コンストラクタ</summary>
            public DatabaseElementComparer()
            {
            }
            /// <summary>等値比較の判定処理の実装</summary>
            public override bool Equals(XElement x, XElement y)
            {
                if (x == null || y == null) return x == y;

                return String.Equals((string)x.Attribute("id"), (string)y.Attribute("id"));
            }
            /// <summary>ハッシュ取得の処理の実装</summary>
            public override int GetHashCode(XElement obj)
            {
                if (obj == null) return base.GetHashCode();

                return ((string)obj.Attribute("id") ?? string.Empty).GetHashCode();
            }
        }

    }
}
