using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;
using Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML;
using Xunit;

namespace Dorlania.CYTETEC.PrintCreator.Search.Tests
{
    /// <summary>
    /// Per-user data: the user database (C1, C2, C5), the information strings and the saved search settings (A15).
    /// Every file written into the App or Temp folder is deleted again. Under Mono nothing that loads a Target can run
    /// (Target and TargetGroup hold a BitmapImage: custom target groups, import, GetTargetFromID), nor
    /// RegisterToUserDatabase (it holds a Window) or ImportUDB.ImportNowUDB (it names MessageBoxImage).
    /// </summary>
    public class UserDataTests
    {
        private static void delete(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RegisteredUdbProblemIsSearchedAndPreviewed()
        {
            string math = Path.Combine(GlobalMethod.STDBUDBDataPath, "MATH"), udb = Path.Combine(math, "DB1");
            string extract = Path.Combine(GlobalMethod.CYTETECTempPath, "UserDataTests");
            delete(math);
            try
            {
                Directory.CreateDirectory(udb);
                Assert.Equal(ExportUDB.ExportResult.NoData, new ExportUDB().Run());

                // What RegisterToUserDatabaseWindow.createProblem and saveProblemInfo leave in the UDB.
                Directory.CreateDirectory(Path.Combine(udb, "0"));
                File.WriteAllText(Path.Combine(udb, "0", "U0000042.SDW"), "[問題実体]\nx^2=1");
                File.WriteAllText(Path.Combine(udb, "0", "U0000042.SDk"), "x=±1");
                XDocument.Parse(@"<problems fileversion='1' id='DB1' name='サンプル問題集'><problem author='山田' idxpath='MATH\DB1' filepath='0\U0000042.SDW'>
                    <title>自作問題</title><items><item class='content' type='1' id='12'/></items></problem></problems>").Save(Path.Combine(udb, "problem_info.xml"));

                XDocument doc = SampleTarget.LoadConditions();
                // The main search lists it after the database's own problems; the UDB editor's search finds only it.
                var problems = new CreateProblems { ProblemInfoCreator = new ProblemInfoDelayedFactory { OriginalConditionXmlData = doc.Root, ConditionXmlData = doc.Root } }
                    .GetProblems(SampleTarget.Search(SampleTarget.NormalCondition(doc.Root)).Result, doc.Root);
                Assert.Equal(@"Q0001.SDW,Q0002.SDW,Q0003.SDW,0\U0000042.SDW", string.Join(",", problems.Select(problem => problem.FileName)));
                Assert.Equal(@"0\U0000042.SDW", (string)SampleTarget.Search(SampleTarget.NormalCondition(doc.Root), new SearchDataSourceFactory(GlobalMethod.CreateUDBSearchDataXML(SampleTarget.DB1))).Result.Elements("problem").Single().Attribute("filepath"));

                ProblemInfo registered = problems.Last();
                Assert.Equal((ProblemInfo.FileType.UserDatabaseProblem, "自作問題", "山田"), (registered.ProblemFileType, registered.Title, registered.Author));
                using (var reader = new ProblemReader { IdxBasePath = registered.IdxBasePath, PathName = registered.PathName, FileName = registered.FileName, ExtractDataDirectory = extract })
                {
                    reader.Extract();
                    Assert.Equal("[問題実体]\nx^2=1", File.ReadAllText(reader.QuestionFilePath));
                    Assert.Equal("x=±1", File.ReadAllText(Path.Combine(extract, "U0000042.SDk")));
                }
            }
            finally
            {
                delete(math);
                delete(extract);
            }
        }

        [Fact]
        public void InformationStringRoundTripKeepsOnlySelectedConditions()
        {
            var condition = XElement.Parse(
                "<conditions id='DB1'><items class='content'><type id='1'><item id='11' select='true'/><item id='12' select='false'/></type></items>" +
                "<items class='component'><type id='1'><item id='1' select='false'/></type></items></conditions>");
            var information = XElement.Parse("<information id='DB1' searchtype='normal'><items><item class='content' type='1' id='11'/></items></information>");
            var source = new ProblemInfo { SearchMethod = "normal", SubjectArea = "MATH", OriginalConditionXmlData = condition,
                Informations = new ObservableCollection<ProblemInfoDetail> { new ProblemInfoDetail { Element = information } } };

            var copy = new ProblemInfo { Author = "山田" };
            copy.SetInformationXmlData(source.GetInformationXmlData());

            Assert.Equal(("normal", "MATH"), (copy.SearchMethod, copy.SubjectArea));
            Assert.Equal(new[] { "11" }, copy.OriginalConditionXmlData.Descendants("item").Select(item => (string)item.Attribute("id")));
            ProblemInfoDetail detail = copy.Informations.Single();
            Assert.Equal(("DB1", "normal", "山田"), (detail.ID, detail.SearchType, detail.Author));

            // A string that can't be read clears what the problem held.
            copy.SetInformationXmlData(string.Empty);
            Assert.Equal((null, null), (copy.SearchMethod, copy.Informations));
        }

        [Fact]
        public void InformationConvertsToTheOldStringAndBack()
        {
            string newData = "<informationxmldata><searchcondition/><probleminformations><information id='DB1' name='サンプル問題集'><items class='content'>" +
                "<type id='1'><item id='10' name='方程式'><item id='11' name='二次方程式'/></item></type></items></information></probleminformations></informationxmldata>";

            string[] old = new ConvertInformationData().CreateOldInformation(newData, "教科書").Split('\t');
            Assert.Equal(new[] { "サンプル問題集", "[科目単元テーマ]\nL1=方程式\nL2=二次方程式\n[属性]\nKEY5=教科書\n" }, old);

            XElement information = XElement.Parse(new ConvertInformationData().CreateNewInformation(old[1], old[0])).Descendants("information").Single();
            Assert.Equal("サンプル問題集", (string)information.Attribute("name"));
            Assert.Equal(new[] { "方程式", "二次方程式", "教科書" }, information.Descendants("item").Select(item => (string)item.Attribute("name")));
            Assert.Equal("出典3", (string)information.Descendants("type").Single().Attribute("name"));
        }

        [Fact]
        public void OldProblemRecordKeepsItsBackupFiles()
        {
            // ProblemInfoConverter.createProblemInfo's creator for one record of an old problem list (ImportUDB's _mzikkatu.txt);
            // the converter itself holds a Target, which can't load under Mono.
            var creator = new ProblemXMLCreator
            {
                Template = new XElement("problem"),
                IdFinder = new TypeIdFinder(Path.Combine(GlobalMethod.CYTETECDataPath, SampleTarget.DB1, "search_info.xml")),
                Text = "1\t\t\t\t\t\t二次方程式\tU0000042.SDW\t山田\t\tU0000042_1.SDW\tU0000042_2.SDW"
            };

            XElement problem = creator.CreateXML();

            Assert.Equal(new[] { "U0000042_1.SDW", "U0000042_2.SDW" }, problem.Elements("buckup").Select(backup => (string)backup.Attribute("file")));
        }

        [Fact]
        public void SearchInitIsSavedPerViewAndEditedOnACopy()
        {
            string[] written = { Path.Combine(GlobalMethod.CYTETECTempPath, "Search", "97"), Path.Combine(GlobalMethod.CYTETECTempPath, "Search", "96"),
                Path.Combine(GlobalMethod.CYTETECTempPath, "TempSearch"), GlobalSearchInit.SearchInitPath };
            Array.ForEach(written, delete);
            try
            {
                var searchInit = new SearchInit(97, false) { LastSearchTarget = "DB1", LastSearchWay = SearchInit.WayType.Number };
                searchInit.SaveSearchInit();
                // The dialog edits a copy of the view's saved settings; cancel drops the copy.
                var edited = new SearchInit(97, false);
                Assert.Equal("DB1", edited.LastSearchTarget);
                edited.CancelSaveSearchInit();
                Assert.False(Directory.Exists(edited.SearchConditionTempDirectory));

                var restored = new SearchInit(97, true);
                Assert.Equal(("DB1", SearchInit.WayType.Number), (restored.LastSearchTarget, restored.LastSearchWay.Value));
                // A view with no saved settings starts from the last ones any view saved.
                Assert.Equal("DB1", new SearchInit(96, true).LastSearchTarget);

                // Editing one with no saved settings drops a temp folder left by an earlier session,
                string stale = Path.Combine(GlobalMethod.CYTETECTempPath, "TempSearch", "MATH");
                Directory.CreateDirectory(stale);
                new SearchInit(96, false);
                Assert.False(Directory.Exists(stale));
                // but the copy of a missing folder leaves an existing destination as it was.
                Assert.Equal(GlobalMethod.ResultType.SourceNotFound, GlobalMethod.DirectoryCopy(written[1], written[0], true));
                Assert.True(File.Exists(Path.Combine(written[0], "searchinit.xml")));
            }
            finally
            {
                Array.ForEach(written, delete);
            }
        }

        [Fact]
        public void ClosingSavesFreeWordsAndWindowSizes()
        {
            string[] written = { Path.Combine(GlobalMethod.CYTETECAppPath, "freeword.xml"), Path.Combine(GlobalMethod.CYTETECAppPath, "filter.xml"),
                Path.Combine(GlobalMethod.CYTETECAppPath, "windowsize_info.xml") };
            // FreeWordsElement is read once per process: clearing the cache stands for the next start.
            FieldInfo cache = typeof(GlobalSearchInit).GetField("freeWordsElement", BindingFlags.NonPublic | BindingFlags.Static);
            Array.ForEach(written, delete);
            cache.SetValue(null, null);
            try
            {
                GlobalSearchInit.FreeWordsElement.Element("title").Add(new XElement("freeword", "方程式"));
                var size = new WindowSizeInfo { Width = 800, SearchResultListWidth = 300, SelectedProblemListIsMinimized = true };
                GlobalSearchInit.SaveSearchInit();
                size.Save();

                cache.SetValue(null, null);
                Assert.Equal("方程式", (string)GlobalSearchInit.FreeWordsElement.Element("title").Element("freeword"));
                var reloaded = new WindowSizeInfo();
                Assert.Equal((800.0, 300.0, true), (reloaded.Width, reloaded.SearchResultListWidth, reloaded.SelectedProblemListIsMinimized));
                // A new window size drops the pane sizes laid out for the old one.
                reloaded.Width = 1024;
                Assert.Equal((0.0, true), (reloaded.SearchResultListWidth, reloaded.SelectedProblemListIsMinimized));
            }
            finally
            {
                Array.ForEach(written, delete);
                cache.SetValue(null, null);
            }
        }
    }
}
