using System;
using System.IO;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;
using Xunit;

namespace Dorlania.CYTETEC.PrintCreator.Search.Tests
{
    /// <summary>
    /// The sample target MATH\DB1 driven as MainWindow drives it (its steps that touch no window). The engine is
    /// SearchEngineSync (the paper search's engine; SearchEngineAsync runs the same scan behind a progress window).
    /// </summary>
    internal static class SampleTarget
    {
        public const string DB1 = @"MATH\DB1";

        /// <summary>The conditions page's document (MainWindow.getSearchTargetDocument, MoveSetConditionPage).</summary>
        public static XDocument LoadConditions()
        {
            XDocument doc = GlobalMethod.GetDocument(Path.Combine(GlobalMethod.CYTETECDataPath, DB1, "search_info.xml"));
            GlobalMethod.InitDataSourceDocument(doc);
            GlobalMethod.SetSearchTypeAndID(doc.Root, DB1);
            return doc;
        }

        /// <summary>MainWindow.CreateNormalSearchCondition / CreateProblemNumberSearchCondition: the target's changer, if not circular.</summary>
        public static ItemIDChanger Changer(XElement root)
        {
            ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[(string)root.Attribute("id")];
            Assert.False(new ItemIDCircularChecker(changer).CheckIsCircular());
            return changer;
        }

        public static ISearchConditionEx NormalCondition(XElement root, EventHandler<CreateTextEventArgs> createText = null, ProblemReader reader = null)
        {
            return new NormalCondition(root, Changer(root), createText, reader);
        }

        /// <summary>MainWindow.StartSearch: the engine over the target's search data.</summary>
        public static SearchEngineSync Search(ISearchConditionEx condition, ISearchDataFactory source = null)
        {
            var engine = new SearchEngineSync { Condition = condition, SearchDataFactory = source ?? new SearchDataSourceFactory(GlobalMethod.CreateSearchDataXML(DB1)) };
            engine.Start();
            return engine;
        }
    }
}
