/*
 * Tests that turn search results on the sample target MATH\DB1 into the result list, and that run
 * the similar-problem searches. getProblems builds the list as the main window does, pairing
 * CreateProblems with a delayed factory whose original and current conditions are the same root.
 * prepareSimilarSearch sets up a SimilarProblemSearchManager and selects exactly one search type,
 * then returns freshly loaded conditions. Each similar search copies a selection onto those
 * conditions with Copier.CopySelection and searches again, comparing file names in search order.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using Xunit;

namespace Dorlania.CYTETEC.PrintCreator.Search.Tests
{
    /// <summary>
    /// The result list (A3 step 5, A10) and the similar-problem search (B) on the sample target MATH\DB1.
    /// </summary>
    public class ResultListTests
    {
        /// <summary>MainWindow.StartSearch's factory and searchCompleted's GetProblems.</summary>
        private static ObservableCollection<ProblemInfo> getProblems(XDocument doc, out CreateProblems createProblems)
        {
            // No text handler or reader is passed, so only the checks and free words in doc take
            // part.
            ISearchConditionEx condition = SampleTarget.NormalCondition(doc.Root);
            createProblems = new CreateProblems
            {
                ProblemInfoCreator = new ProblemInfoDelayedFactory { OriginalConditionXmlData = doc.Root, ConditionXmlData = doc.Root, SearchMethod = condition.SearchType }
            };
            // The engine's result element and the same conditions root go to GetProblems, which
            // returns the list the window binds to.
            return createProblems.GetProblems(SampleTarget.Search(condition).Result, doc.Root);
        }

        /// <summary>
        /// Two overloads give the same comma-joined file names: this one reads
        /// ProblemInfo.FileName, and the next one reads each filepath attribute of a raw result
        /// element.
        /// </summary>
        private static string fileNames(IEnumerable problems)
        {
            return string.Join(",", problems.Cast<ProblemInfo>().Select(problem => problem.FileName));
        }

        private static string fileNames(XElement result)
        {
            return string.Join(",", result.Elements("problem").Select(problem => (string)problem.Attribute("filepath")));
        }

        /// <summary>
        /// The similar search window's choice of search type (radio buttons on the manager's conditions) and the target
        /// it opens (SimilarProblemSelectWindow.startSimilarProblemSearch). The factories can't load under Mono (their
        /// CreateSearchCondition names MainWindow, a Window), so each test hands the select info that the factory's
        /// InitDataSourceDocument builds to Copier.CopySelection itself.
        /// </summary>
        private static XDocument prepareSimilarSearch(ProblemInfo problem, string searchType)
        {
            // The status is set before the manager is built, and IsAvailable must then be true.
            problem.SimilarSearchStatus = ProblemInfo.SimilarProblemSearchStatus.AddTarget;
            var manager = new SimilarProblemSearchManager(problem);
            Assert.True(manager.IsAvailable);
            foreach (XElement type in manager.SearchCondition.Elements())
            {
                // Radio-button behaviour: every search-type element gets select="false" except the
                // one whose element name equals searchType, so GetSearchType can return only that
                // one.
                type.SetAttributeValue("select", type.Name == searchType ? "true" : "false");
            }
            Assert.Equal(searchType, manager.GetSearchType());
            // The window opens GetTargetFromID(GetID()); SearchTargetData can't load under Mono (TargetGroup holds an image)
            XDocument doc = SampleTarget.LoadConditions();
            // The manager's ID has to equal the id that LoadConditions set, which is what lets the
            // freshly loaded document stand in for the window's target.
            Assert.Equal((string)doc.Root.Attribute("id"), manager.GetID());
            return doc;
        }

        [Fact]
        public void SearchResultBecomesListRankedByComponent()
        {
            XDocument doc = SampleTarget.LoadConditions();
            ObservableCollection<ProblemInfo> problems = getProblems(doc, out CreateProblems createProblems);

            // The list keeps the engine's order, and the next assertion shows SearchIndex is each
            // problem's position in it.
            Assert.Equal("Q0001.SDW,Q0002.SDW,Q0003.SDW", fileNames(problems));
            Assert.Equal(new[] { "二次方程式の解の公式", "連立方程式の文章題", "判別式と一次関数のグラフ" }, problems.Select(problem => problem.Title));
            Assert.Equal(new[] { 0, 1, 2 }, problems.Select(problem => problem.SearchIndex));
            // Assert.Same checks that every problem refers to this very collection as its
            // Siblings, not to a copy.
            Assert.All(problems, problem => Assert.Same(problems, problem.Siblings));
            Assert.Equal(new[] { "問題種別" }, createProblems.ConditionCollection.Select(type => type.Name));
            // Each problem holds one sort rank, because there is one component type: Q0001's 基本問題
            // ranks 1, and the 応用問題 of Q0002 and Q0003 rank 2.
            Assert.Equal(new[] { 1, 2, 2 }, problems.Select(problem => problem.ForSortConditions.Single()));
            Assert.Equal(new[] { "基本問題", "応用問題", "応用問題" }, problems.Select(problem => problem.ProblemType));

            // A clone of a problem without details ranks 0 on each condition.
            ProblemInfo clone = new ProblemInfo().Clone(null, new ObservableCollection<ProblemInfo>());
            // The clone has no details, so the ranking gives 0 for the one component type.
            clone.SetConditionRanking(ItemTypeCollection.CreateItemTypeCollection(doc.Root, ItemTypeCollection.ItemsClassName.component).Types,
                ItemTypeCollection.CreateItemTypeCollection(doc.Root, ItemTypeCollection.ItemsClassName.target).Types);
            Assert.Equal(new[] { 0 }, clone.ForSortConditions);
        }

        [Fact]
        public void DelayedProblemBuildsItsDetailsOnceItHasConditionAndSource()
        {
            XDocument doc = SampleTarget.LoadConditions();
            // The factory-built first problem provides a SourceElement and the details to compare
            // against.
            ProblemInfo listed = getProblems(doc, out _)[0];

            // Read before ProblemInfoDelayedFactory.CreateProblemInfo sets the condition and the source (Init adds it to the list first).
            var problem = new ProblemInfoDelayed();
            // Informations stays null while the condition and the source are unset.
            Assert.Null(problem.Informations);
            problem.ConditionXmlData = doc.Root;
            problem.SourceElement = ((ProblemInfoDelayed)listed).SourceElement;
            // Once both are set the details are built, and they must match the factory's, compared
            // as element XML strings.
            Assert.Equal(listed.Informations.Select(detail => detail.Element.ToString()), problem.Informations.Select(detail => detail.Element.ToString()));

            problem.SourceElement = null;
            // Clearing the source gives null back rather than the earlier element.
            Assert.Null(problem.SourceElement);
        }

        [Theory]
        [InlineData(0, 1, 0, "Q0001.SDW,Q0003.SDW,Q0002.SDW")]  // title, ascending (ordinal)
        [InlineData(1, -1, 0, "Q0002.SDW,Q0003.SDW,Q0001.SDW")] // component 0, descending; ties keep the search order
        public void SorterOrdersTheListAsTheViewWould(int type, int direction, int index, string expected)
        {
            // The list is copied into an ArrayList, as a collection view holds it, and sorted with
            // the comparer.
            var view = new ArrayList(getProblems(SampleTarget.LoadConditions(), out _));

            // The ints become the enums: type 0 is the title and type 1 a component, direction 1
            // ascending and -1 descending, and index picks the component. Traced for the second
            // row: ranks 1, 2, 2 descending put Q0002 and Q0003 ahead of Q0001.
            view.Sort(new ProblemInfoSorter((ProblemInfoSorter.SortType)type, (ProblemInfoSorter.SortDirection)direction, index));

            Assert.Equal(expected, fileNames(view));
        }

        [Fact]
        public void SameThemeFindsProblemsOfTheSameContent()
        {
            ProblemInfo problem = getProblems(SampleTarget.LoadConditions(), out _)[0];

            // The theme is taken from Q0001's first information element and copied onto the
            // prepared conditions with samethemenormal selected.
            XDocument doc = Copier.CopySelection(prepareSimilarSearch(problem, "samethemenormal"), new SameThemeSelectInfo(problem.Informations[0].Element, null));

            // Q0001 and Q0003 share that content, while Q0002 does not.
            Assert.Equal("Q0001.SDW,Q0003.SDW", fileNames(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result));
        }

        [Fact]
        public void CopiedThemeShowsAPartlySelectedGroupAsMixed()
        {
            ProblemInfo problem = getProblems(SampleTarget.LoadConditions(), out _)[0];

            // Q0001 is 二次方程式 (11) of the group 方程式 (10), which also holds 連立方程式 (12)
            XDocument doc = Copier.CopySelection(SampleTarget.LoadConditions(), new SameThemeSelectInfo(problem.Informations[0].Element, null));

            // The group 方程式 is partly selected, so its select becomes "null"; the untouched group
            // 関数 becomes "false".
            Assert.Equal(new[] { "null", "false" }, doc.Root.Element("items").Element("type").Elements("item").Select(group => (string)group.Attribute("select")));
            SearchItem wrapper = ItemTypeCollection.CreateItemTypeCollection(doc.Root, ItemTypeCollection.ItemsClassName.content).Types.Single().Children.Single();
            Assert.Null(wrapper.IsChecked);
            // The check tree reads the same way: the wrapper is indeterminate (null), and its
            // groups are null and false.
            Assert.Equal(new bool?[] { null, false }, wrapper.Children.Select(group => group.IsChecked));

            // An information without an id (a problem registered from old data) gives the same selection.
            XElement noID = new XElement(problem.Informations[0].Element);
            noID.SetAttributeValue("id", null);
            // The copy without an id must equal the one with it, compared as whole documents.
            Assert.Equal(doc.ToString(), Copier.CopySelection(SampleTarget.LoadConditions(), new SameThemeSelectInfo(noID, null)).ToString());
        }

        [Fact]
        public void TypeWithoutItemsTakesNoConditionFromAProblem()
        {
            XDocument doc = SampleTarget.LoadConditions();
            // This type element has no item children at all.
            var type = new ItemType { Element = XElement.Parse("<type id='1' name='単元'/>") };

            // ItemTypeCollection.SetConditionToType hands each type of a problem's information, or its matching items, to its ItemType.
            type.SetConditionToChildren(XElement.Parse("<type id='1'><item id='11'/></type>"), SampleTarget.Changer(doc.Root), "content", "1");
            // Both overloads are fed: the problem's type element, then the list of its matching
            // item elements.
            type.SetConditionToChildren(new[] { XElement.Parse("<item class='content' type='1' id='11'/>") }, SampleTarget.Changer(doc.Root), "content", "1");

            // With no items to check, the type still ends up checked.
            Assert.Equal(true, type.IsChecked);
        }

        [Fact]
        public void SameFileNameFindsOnlyThatFile()
        {
            ProblemInfo problem = getProblems(SampleTarget.LoadConditions(), out _)[0];

            // The prepared document goes unused; the call only checks that the manager chooses
            // relationsearch, while the search itself runs on FileNameCondition.
            prepareSimilarSearch(problem, "relationsearch");

            Assert.Equal("Q0001.SDW", fileNames(SampleTarget.Search(new FileNameCondition(problem.FileName)).Result));
        }

        [Fact]
        public void SameConditionRepeatsTheOriginalSearch()
        {
            XDocument original = SampleTarget.LoadConditions();
            // This selects the item with id 2 under the component class, which Q0002 and Q0003
            // carry.
            original.Root.Descendants("item").Single(item => (string)item.Attribute("id") == "2" && (string)item.Parent.Parent.Attribute("class") == "component")
                .SetAttributeValue("select", "true");
            ObservableCollection<ProblemInfo> problems = getProblems(original, out _);
            Assert.Equal("Q0002.SDW,Q0003.SDW", fileNames(problems));

            // The select info is built from the conditions that the factory stored on the problem,
            // which are the original search's root.
            XDocument doc = Copier.CopySelection(prepareSimilarSearch(problems[0], "samecondition"), new SameConditionSelectInfo(problems[0].OriginalConditionXmlData));

            // Repeating those conditions must give the original result, Q0002 and Q0003.
            Assert.Equal("Q0002.SDW,Q0003.SDW", fileNames(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result));

            // Original conditions without an id copy the same selection.
            XElement noID = new XElement(problems[0].OriginalConditionXmlData);
            noID.SetAttributeValue("id", null);
            // Dropping the id from the stored conditions must not change the copied selection.
            Assert.Equal(doc.ToString(), Copier.CopySelection(SampleTarget.LoadConditions(), new SameConditionSelectInfo(noID)).ToString());
        }
    }
}
