using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;
using Xunit;

namespace Dorlania.CYTETEC.PrintCreator.Search.Tests
{
    /// <summary>
    /// The search engine (A3–A5, A9, A11) on the sample target MATH\DB1, driven as MainWindow drives it.
    /// </summary>
    public class SearchEngineTests
    {
        /// <summary>Checks the items of a class on the check tree.</summary>
        private static void select(XDocument doc, string className, params string[] ids)
        {
            foreach (XElement item in GlobalMethod.GetItemsElement(doc.Root, className).Descendants("item").Where(item => ids.Contains((string)item.Attribute("id"))))
            {
                item.SetAttributeValue("select", "true");
            }
        }

        /// <summary>The conditions as UCSearchFromFreewordComboBox.SaveFreeword writes them.</summary>
        private static void setFreeword(XElement root, string box, string word, params object[] flags)
        {
            root.SetElementValue("freewords", null);
            root.Add(new XElement("freewords", new XElement(box, flags, new XElement("freeword", word))));
        }

        private static string names(XElement result)
        {
            return string.Join(",", result.Elements("problem").Select(problem => Path.GetFileNameWithoutExtension((string)problem.Attribute("filepath"))));
        }

        /// <summary>
        /// Detailed search: classes are ANDed, nothing checked finds all. Q0101 (DB2, package P002 not granted) has content
        /// 11 and component 2 too, but is never searched.
        /// </summary>
        [Theory]
        [InlineData(null, null, "Q0001,Q0002,Q0003")]
        [InlineData("11", null, "Q0001,Q0003")]
        [InlineData(null, "2", "Q0002,Q0003")]
        [InlineData("11", "2", "Q0003")]
        public void SearchByConditions(string content, string component, string expected)
        {
            XDocument doc = SampleTarget.LoadConditions();
            select(doc, "content", content);
            select(doc, "component", component);

            Assert.Equal(expected, names(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result));
        }

        /// <summary>
        /// AND/OR: items in a type are ORed unless the type says "and"; the content class ORs its types unless the items
        /// say "and" (a second type, 難易度, is checked that no problem has; without an id it matches no item).
        /// </summary>
        [Theory]
        [InlineData(null, null, "2", "Q0001,Q0003")]
        [InlineData(null, "and", "2", "Q0003")]
        [InlineData("and", null, "2", "")]
        [InlineData(null, null, null, "Q0001,Q0003")]
        public void AndOrOfConditions(string itemsSearchType, string typeSearchType, string secondTypeID, string expected)
        {
            XDocument doc = SampleTarget.LoadConditions();
            XElement content = GlobalMethod.GetItemsElement(doc.Root, "content");
            content.SetAttributeValue("searchtype", itemsSearchType);
            content.Element("type").SetAttributeValue("searchtype", typeSearchType);
            content.Add(new XElement("type", secondTypeID == null ? null : new XAttribute("id", secondTypeID), new XAttribute("name", "難易度"),
                new XElement("item", new XAttribute("id", "1"), new XAttribute("name", "易"), new XAttribute("select", "true"))));
            select(doc, "content", "11", "21");

            Assert.Equal(expected, names(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result));
        }

        /// <summary>
        /// The checked items of every group in a type count, whatever searchtype other than and/or each group carries
        /// (here 関数 has an empty one): 連立方程式 and 一次関数 are both needed under "and", either under "or".
        /// </summary>
        [Theory]
        [InlineData("and", "")]
        [InlineData("or", "Q0002,Q0003")]
        public void ItemsOfEveryGroupCount(string typeSearchType, string expected)
        {
            XDocument doc = SampleTarget.LoadConditions();
            XElement type = GlobalMethod.GetItemsElement(doc.Root, "content").Element("type");
            type.SetAttributeValue("searchtype", typeSearchType);
            type.Elements("item").Single(item => (string)item.Attribute("id") == "20").SetAttributeValue("searchtype", "");
            select(doc, "content", "12", "21");

            Assert.Equal(expected, names(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result));
        }

        /// <summary>
        /// Free words: information matches item names (二次 → 二次方程式) and remarks, title matches the problem's and its
        /// small problems' titles; OR joins words.
        /// </summary>
        [Theory]
        [InlineData("information", "二次", "Q0001,Q0003")]
        [InlineData("information", "公式", "Q0001")]
        [InlineData("title", "方程式", "Q0001,Q0002")]
        [InlineData("title", "(1)", "Q0003")]
        [InlineData("title", "解の公式 OR グラフ", "Q0001,Q0003")]
        public void SearchByFreeWord(string box, string word, string expected)
        {
            XDocument doc = SampleTarget.LoadConditions();
            setFreeword(doc.Root, box, word);

            Assert.Equal(expected, names(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result));
        }

        /// <summary>
        /// Small problems: each is searched with its own items plus the problem's, and the result marks the ones that
        /// matched every condition (matched="true"). Here (1) has no items and (2) has 一次関数, which the problem lacks.
        /// </summary>
        [Theory]
        [InlineData("21", null, null, "(2) グラフ")]
        [InlineData("11", "title", "グラフ", "(2) グラフ")]
        [InlineData(null, "information", "一次関数", "(2) グラフ")]
        public void SearchBySmallProblems(string content, string box, string word, string expected)
        {
            XDocument doc = SampleTarget.LoadConditions();
            select(doc, "content", content);
            if (box != null)
            {
                setFreeword(doc.Root, box, word);
            }
            XElement problems = XElement.Parse("<problems><problem filepath=\"Q0004.SDW\"><title>方程式とグラフ</title>"
                + "<items><item class=\"content\" type=\"1\" id=\"11\"/></items><smallproblems>"
                + "<smallproblem><title>(1) 解</title></smallproblem>"
                + "<smallproblem><title>(2) グラフ</title><items><item class=\"content\" type=\"1\" id=\"21\"/></items></smallproblem>"
                + "</smallproblems></problem></problems>");

            XElement result = SampleTarget.Search(SampleTarget.NormalCondition(doc.Root), new SearchDataXMLFactory(problems)).Result;
            Assert.Equal("Q0004", names(result));
            Assert.Equal(expected, string.Join(",", result.Descendants("smallproblem")
                .Where(smallProblem => (string)smallProblem.Attribute("matched") == "true").Select(smallProblem => (string)smallProblem.Element("title"))));
        }

        /// <summary>A problem-text word is looked for in the text the host makes of each extracted problem file.</summary>
        [Fact]
        public void SearchByProblemText()
        {
            XDocument doc = SampleTarget.LoadConditions();
            setFreeword(doc.Root, "problem", "x^2", new XAttribute("isquestion", "true"), new XAttribute("isexplanation", "false"));
            EventHandler<CreateTextEventArgs> host = (sender, e) => e.QuestionText = File.ReadAllText(e.QuestionDataPath, Encoding.GetEncoding("shift_jis"));

            using (var reader = new ProblemReader())
            {
                Assert.Equal("Q0001,Q0003", names(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root, host, reader)).Result));
            }
        }

        /// <summary>
        /// Number search within the selected unit (方程式 10 or 関数 20): a full-width digit and letter, a range, and an
        /// empty box, which finds nothing.
        /// </summary>
        [Theory]
        [InlineData("２Ａ", "10", "Q0002")]
        [InlineData("1-3", "20", "Q0003")]
        [InlineData("", "10", "")]
        public void SearchByNumber(string number, string selector, string expected)
        {
            XDocument doc = SampleTarget.LoadConditions();
            XElement numberInformation = doc.Root.Element("numberinformation");
            foreach (XElement element in numberInformation.Descendants("selector"))
            {
                element.SetAttributeValue("select", (string)element.Element("id") == selector ? "true" : "false");
            }
            numberInformation.Descendants("inputbox").Single().SetElementValue("numbervalue", number);

            Assert.Equal(expected, names(SampleTarget.Search(new ProblemNumberCondition(doc.Root, SampleTarget.Changer(doc.Root))).Result));
        }

        /// <summary>A selected unit that the target's content tree lacks (一次関数 21 here) is searched by its own id.</summary>
        [Fact]
        public void SearchByNumberInUnitMissingFromTree()
        {
            XDocument doc = SampleTarget.LoadConditions();
            GlobalMethod.GetItemsElement(doc.Root, "content").Descendants("item").Single(item => (string)item.Attribute("id") == "21").Remove();
            XElement numberInformation = doc.Root.Element("numberinformation");
            foreach (XElement element in numberInformation.Descendants("selector"))
            {
                element.SetAttributeValue("select", "false");
            }
            numberInformation.Descendants("selectortype").Single().Add(
                new XElement("selector", new XAttribute("name", "一次関数"), new XAttribute("select", "true"), new XElement("id", "21")));
            numberInformation.Descendants("inputbox").Single().SetElementValue("numbervalue", "1-3");

            Assert.Equal("Q0003", names(SampleTarget.Search(new ProblemNumberCondition(doc.Root, SampleTarget.Changer(doc.Root))).Result));
        }

        /// <summary>Every problem of a problem_info.xml is read, also when no whitespace separates them.</summary>
        [Fact]
        public void AdjacentProblemsAreAllRead()
        {
            string directory = Path.Combine(GlobalMethod.CYTETECDataPath, "Adjacent");
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, "problem_info.xml"),
                "<problems><problem filepath=\"A1.SDW\"/><problem filepath=\"A2.SDW\"/><problem filepath=\"A3.SDW\"/></problems>");
            try
            {
                Assert.Equal("A1,A2,A3", names(SampleTarget.Search(null, new SearchDataSourceFactory(GlobalMethod.CreateSearchDataXMLFromProblemInfoPath("Adjacent"))).Result));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>MainWindow.startFilterSearch: the filter's free words search the last result only, without its checks.</summary>
        [Fact]
        public void NarrowResultByFreeWord()
        {
            XDocument doc = SampleTarget.LoadConditions();
            select(doc, "content", "11");
            XElement result = SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result;

            var filterDoc = new XDocument(doc);
            foreach (XElement element in filterDoc.Root.Descendants())
            {
                element.SetAttributeValue("select", null);
            }
            setFreeword(filterDoc.Root, "title", "方程式");

            Assert.Equal("Q0001", names(SampleTarget.Search(SampleTarget.NormalCondition(filterDoc.Root), new SearchDataXMLFactory(result)).Result));
        }

        /// <summary>
        /// Related problems from relation_list.xml: Q0001 ↔ Q0003 (series S2); Q0002's relative Q0101 is not granted;
        /// unchecking series S2 in the filter hides Q0003.
        /// </summary>
        [Fact]
        public void RelatedProblems()
        {
            File.Delete(Path.Combine(GlobalMethod.CYTETECAppPath, "filter.xml"));
            GlobalSearchInit.RelationFilterElement = null;
            XDocument doc = SampleTarget.LoadConditions();
            select(doc, "content", "11");
            Assert.True(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).ExistsRelatedProblem);

            var engine = new RelationSearchEngine { Filter = GlobalSearchInit.RelationFilterElement[GlobalMethod.GetSubjectString(SampleTarget.DB1)] };
            Assert.Equal(new[] { "Q0003.SDW 類題" }, engine.Search("Q0001.SDW").Select(problem => problem.FileName + " " + problem.RelatedType));
            Assert.Empty(engine.Search("Q0002.SDW"));

            var filter = new XElement(engine.Filter);
            filter.Descendants("series").Single(series => (string)series.Attribute("id") == "S2").SetAttributeValue("select", "false");
            engine.Filter = filter;
            Assert.Empty(engine.Search("Q0001.SDW"));
        }

        /// <summary>The target's itemid_change.xml replaces content 12 by 11, so a search for 11 also finds Q0002.</summary>
        [Fact]
        public void ChangedItemIDIsSearchedAsItsReplacement()
        {
            string path = Path.Combine(GlobalMethod.CYTETECDataPath, SampleTarget.DB1, "itemid_change.xml");
            File.WriteAllText(path, "<changes><item class=\"content\" type=\"1\" id=\"12\"><id>11</id></item></changes>");
            try
            {
                XDocument doc = SampleTarget.LoadConditions();
                select(doc, "content", "11");
                ItemIDChanger changer = new ItemIDChangerDictionary()[(string)doc.Root.Attribute("id")];
                Assert.False(new ItemIDCircularChecker(changer).CheckIsCircular());

                Assert.Equal("Q0001,Q0002,Q0003", names(SampleTarget.Search(new NormalCondition(doc.Root, changer, null, null)).Result));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>A changer whose replacements lead back to an id is circular (the checker then refuses the search).</summary>
        [Fact]
        public void CircularChangerIsFound()
        {
            var changer = new ItemIDChanger(XElement.Parse("<changes><item class=\"content\" type=\"1\" id=\"11\"><id>12</id></item>"
                + "<item class=\"content\" type=\"1\" id=\"12\"><id>11</id></item><item class=\"content\" type=\"1\" id=\"21\"><id>20</id></item></changes>"));
            var table = changer.Tables.Single();
            var helper = new ItemIDChangerCircularCheckHelper(table);

            Assert.Equal(new[] { "11", "12" }, table.Keys.Where(id => helper.ReturnsItemID(id, null)));
        }
    }
}
