/*
 * Holds the inputs for one problem (condition XML, source element, original condition, siblings
 * list, search method) and turns them into a ProblemInfo. CreateProblemInfo builds a complete
 * instance at once. Init copies attributes and settings from the source, initDatabaseName takes
 * the name and problem type from the first information, and then one detail is added per child of
 * informations. Derived factories reuse Init for their own instance types.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// ProblemInfo作成クラス
    /// </summary>
    internal class ProblemInfoFactory
    {
        public ProblemInfoFactory()
        {
        }

        /// <summary>
        /// SearchCondition.xml
        /// </summary>
        public XElement ConditionXmlData { get; set; }

        /// <summary>
        /// 問題データ内の情報が記述された部分
        /// SearchProblem.xml
        /// </summary>
        public XElement SourceElement { get; set; }

        /// <summary>
        /// 起動時に条件選択で選択した条件を含んだ、SearchCondition.xmlがきてほしいが、
        /// 「解答解説取得」検索からは検索条件を表すブランクのSearchCondition.xmlが来る。
        /// </summary>
        public XElement OriginalConditionXmlData { get; set; }

        public ObservableCollection<ProblemInfo> SiblingsProblems { get; set; }

        public string SearchMethod { get; set; }

        /// <summary>
        /// ProblemInfo作成メソッド
        /// </summary>
        /// <returns></returns>
        public virtual ProblemInfo CreateProblemInfo()
        {
            // Init reads SourceElement without a null check, so this check must come before it.
            if (SourceElement == null)
            {
                return null;
            }

            ProblemInfo problemInfo = new ProblemInfo();

            Init(problemInfo);
            initDatabaseName(problemInfo);

            // Set before the informations check, so even a source without informations gives an
            // empty, non-null collection.
            problemInfo.Informations = new ObservableCollection<ProblemInfoDetail>();
            
            XElement informationsElement = SourceElement.Element("informations");
            if (informationsElement == null)
            {
                return problemInfo;
            }

            foreach (XElement sourceElem in informationsElement.Elements())
            {
                ProblemInfoDetail informationDetail = new ProblemInfoDetail();
                informationDetail.SearchType = (string)sourceElem.Attribute("searchtype");
                informationDetail.ID = (string)sourceElem.Attribute("id");
                informationDetail.Element = sourceElem;
                problemInfo.Informations.Add(informationDetail);
            }

            // Called whenever informations exists, with no mode setting to turn it off.
            problemInfo.AddOtherProblemInformation();
            return problemInfo;
        }

        /// <summary>
        /// 作成済のproblemInfoの設定を行う
        /// </summary>
        /// <param name="problemInfo"></param>
        protected void Init(ProblemInfo problemInfo)
        {
            // Callers must set SourceElement first, because it is read here without a check.
            problemInfo.Siblings = SiblingsProblems;

            problemInfo.ResultPInfo = (string)SourceElement.Element("resultpinfo");
            problemInfo.Title = (string)SourceElement.Element("title");
            problemInfo.RelatedType = (string)SourceElement.Attribute("relatedtype");
            problemInfo.RelatedFile = (string)SourceElement.Attribute("related");
            problemInfo.IdxBasePath = (string)SourceElement.Attribute("idxbasepath");
            problemInfo.FileName = (string)SourceElement.Attribute("filepath");       //ファイル名
            problemInfo.PathName = (string)SourceElement.Attribute("idxpath");        //ファイルパス

            problemInfo.OriginalNumber = (string)SourceElement.Attribute("originalnumber");
            string author = (string)SourceElement.Attribute("author");
            // Only a non-empty value replaces the instance's existing Author; the same applies to
            // OriginalAuthor below.
            if (!string.IsNullOrEmpty(author))
            {
                problemInfo.Author = author;
            }

            string originalAuthor = (string)SourceElement.Attribute("originalauthor");
            if (!string.IsNullOrEmpty(originalAuthor))
            {
                problemInfo.OriginalAuthor = originalAuthor;
            }

            problemInfo.ProblemFileType =
                string.Equals((string)SourceElement.Attribute("udb"), "true") ? ProblemInfo.FileType.UserDatabaseProblem : ProblemInfo.FileType.DatabaseProblem;

            problemInfo.ForSortConditions = new ObservableCollection<int>();

            problemInfo.History = new PrintUseHistory();
            // A select value of "true" or "false" maps to a checked state, any other value gives
            // null (indeterminate), and a missing attribute gives false.
            if ((string)SourceElement.Attribute("select") != null)
            {
                switch ((string)SourceElement.Attribute("select"))
                {
                    case "true":
                        problemInfo.IsChecked = true;
                        break;
                    case "false":
                        problemInfo.IsChecked = false;
                        break;

                    default:
                        problemInfo.IsChecked = null;
                        break;
                }
            }
            else
            {
                problemInfo.IsChecked = false;
            }

            if (problemInfo.Siblings != null)
            {
                // Each call adds the instance to the shared list, so Init should run once per
                // instance.
                problemInfo.Siblings.Add(problemInfo);
            }

            problemInfo.OldIndex = ProblemInfo.NotLayouted;
            problemInfo.ConditionXmlData = ConditionXmlData;
            problemInfo.OriginalConditionXmlData = OriginalConditionXmlData;
            problemInfo.SearchMethod = SearchMethod;

            problemInfo.IsAvailable = DatabaseEngine.SearchEngineTool.IsAvailableProblem(SourceElement);

            problemInfo.SubjectArea = GlobalMethod.GetSubjectArea();
        }

        private void initDatabaseName(ProblemInfo problemInfo)
        {
            if (problemInfo == null)
            {
                return;
            }

            // Without an informations element, DatabaseName and ProblemType are left unset.
            XElement informationsElement = SourceElement.Element("informations");
            if (informationsElement == null)
            {
                return;
            }

            XElement informationElement = informationsElement.Elements().FirstOrDefault();
            if (informationElement != null)
            {
                // Taken from the first information only. ProblemType comes from the first item of
                // the first component type marked problemtype="true".
                problemInfo.DatabaseName = (string)informationElement.Attribute("name");
                IEnumerable<XElement> items = informationElement.Elements("items").Where(c => (string)c.Attribute("class") == "component");
                if (items != null)
                {
                    XElement problemtype = items.Elements("type").Where(c => (string)c.Attribute("problemtype") == "true").FirstOrDefault();
                    if (problemtype != null)
                    {
                        problemInfo.ProblemType = (string)problemtype.Element("item").Attribute("name");
                    }
                }
            }
            else
            {
                // キーワード検索時に必ず該当するように""にする。
                problemInfo.DatabaseName = string.Empty;
            }
        }
    }
}
