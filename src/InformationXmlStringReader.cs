/*
 * Parses an XML string describing a search into its search method, the first child of its
 * searchcondition element, its subject area and one ProblemInfoDetail per child of its
 * probleminformations element. All parsing happens in the constructor, and the results are exposed
 * through read-only properties. Each detail keeps its source element and, when a problem info is
 * passed, copies that object's Author and OriginalAuthor. The element and attribute names match
 * those produced by InformationXmlStringWriter, so its output can be read back here.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{

    /// <summary>
    /// 検索情報を表す XML 文字列を読み込みます。
    /// </summary>
    internal class InformationXmlStringReader
    {
        /// <summary>
        /// 検索方法を取得します。
        /// </summary>
        private string searchMethod;

        /// <summary>
        /// 元の検索条件を表す XML 要素を取得します。
        /// </summary>
        private XElement originalConditionXmlData;

        /// <summary>
        /// 問題情報の XML 要素の一覧を取得します。
        /// </summary>
        private ObservableCollection<ProblemInfoDetail> informations;

        /// <summary>
        /// 科目区分を取得します。
        /// </summary>
        private string subjectArea;

        /// <summary>
        /// InformationXmlStringReader クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="problemInfo">問題情報。</param>
        /// <param name="informationXmlString">検索情報を表す XML 文字列。</param>
        public InformationXmlStringReader(ProblemInfo problemInfo, string informationXmlString)
        {
            XElement xml;
            // Any parse exception, such as from a null or malformed string, makes the constructor
            // return with every field still null, so Informations is null rather than empty in
            // that case.
            try
            {
                xml = XElement.Parse(informationXmlString);
            }
            catch
            {
                return;
            }

            // Casting a missing attribute to string yields null, so SearchMethod and SubjectArea
            // are null when their attributes are absent.
            this.searchMethod = (string)xml.Attribute("searchmethod");
            // Only the first child element is kept; the result is null when searchcondition is
            // missing or has no child elements.
            this.originalConditionXmlData =
                xml.Element("searchcondition") == null ?
                null : xml.Element("searchcondition").Elements().FirstOrDefault();

            this.subjectArea = (string)xml.Attribute("subject");
            // The list is created before the probleminformations check, so a parsed string without
            // that element gives an empty list, not null.
            this.informations = new ObservableCollection<ProblemInfoDetail>();

            var informationsElement = xml.Element("probleminformations");
            if (informationsElement == null)
            {
                return;
            }

            // Every direct child becomes a detail whatever its element name, and a missing
            // searchtype or id attribute becomes null.
            foreach (var information in informationsElement.Elements())
            {
                var info = new ProblemInfoDetail();
                info.SearchType = (string)information.Attribute("searchtype");
                info.ID = (string)information.Attribute("id");
                info.Element = information;

                if (problemInfo != null)
                {
                    info.Author = problemInfo.Author;
                    info.OriginalAuthor = problemInfo.OriginalAuthor;
                }

                this.Informations.Add(info);
            }
        }

        /// <summary>
        /// 検索方法を取得します。
        /// </summary>
        public string SearchMethod
        {
            get { return this.searchMethod; }
        }

        /// <summary>
        /// 元の検索条件を表す XML 要素を取得します。
        /// </summary>
        public XElement OriginalConditionXmlData
        {
            get { return this.originalConditionXmlData; }
        }

        /// <summary>
        /// 問題情報の XML 要素の一覧を取得します。
        /// </summary>
        public ObservableCollection<ProblemInfoDetail> Informations
        {
            get { return this.informations; }
        }

        /// <summary>
        /// 科目区分を取得します。
        /// </summary>
        public string SubjectArea
        {
            get { return this.subjectArea; }
        }

    }
}
