/*
 * Tests for the search components on the job paths, run against the sample data under
 * GlobalMethod.CYTETECDataPath: the granted-package filter, the target-list narrowing, the package
 * expiry rules, the problem reader and file checker, and the INI subject. Tests that write files
 * put them under the temp or data folders and remove them in finally blocks, so a failed assertion
 * leaves nothing behind for the next test. The local problem helper builds the problem element
 * shape (idxbasepath, idxpath, filepath) that the checker and the content condition read.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Dorlania.CYTETEC.Common.Package;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;
using Xunit;

namespace Dorlania.CYTETEC.PrintCreator.Search.Tests
{
    /// <summary>
    /// The maker's classes on the job paths: the licence gate (InstPackage), the problem file reader and the INI reader.
    /// </summary>
    public class MakerTests
    {
        /// <summary>The search dialog's tables: DB1 (P001, granted) is offered and searched, DB2 (P002) is not.</summary>
        [Fact]
        public void GrantedPackageIsSearchableAndOtherIsLeftOut()
        {
            // The assertion expects DB1 alone, so DB2's absence is what shows that its package is
            // left out of the search tables.
            Assert.Equal(new[] { "DB1" }, GlobalSearchDataTables.SearchXml.DatabaseXmlElements.Select(e => (string)e.Attribute("id")));

            // Entries that carry a udb attribute are dropped, so only the target's own
            // problem_info.xml path is compared against DataPath\MATH\DB1\problem_info.xml.
            var searchList = GlobalMethod.CreateSearchDataXML(@"MATH\DB1").Elements("search").Where(e => e.Attribute("udb") == null);
            Assert.Equal(new[] { Path.Combine(GlobalMethod.CYTETECDataPath, @"MATH\DB1", "problem_info.xml") }, searchList.Select(e => (string)e.Attribute("directory")));
        }

        /// <summary>MainWindow.getSearchTargetDocument: the target list keeps only the listed targets, and a type it lacks is removed.</summary>
        [Fact]
        public void TargetListNarrowsEveryTypeOfTheTargetSection()
        {
            string folder = Path.Combine(GlobalMethod.CYTETECTempPath, "MakerTargets");
            Directory.CreateDirectory(folder);
            // The list keeps A under type 1 and C under type 3, and names no type 2 at all.
            File.WriteAllText(Path.Combine(folder, "target_list.xml"), "<targets><type id=\"1\"><target id=\"A\"/></type><type id=\"3\"><target id=\"C\"/></type></targets>");
            var doc = XDocument.Parse("<conditions><items class=\"target\"><type id=\"1\"><item id=\"A\"/><item id=\"B\"/></type>" +
                "<type id=\"2\"><item id=\"X\"/></type><type id=\"3\"><item id=\"C\"/><item id=\"D\"/></type></items></conditions>");
            try
            {
                // AdjustTarget changes doc in place; it runs inside try so the folder is deleted
                // even if it throws.
                new ProblemListXmlCreator(folder).AdjustTarget(doc);
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            var types = doc.Root.Element("items").Elements("type");
            // Traced: type 1 loses B and keeps A, type 2 is removed whole because the list lacks
            // it, and type 3 loses D and keeps C.
            Assert.Equal(new[] { "1:A", "3:C" }, types.Select(type => (string)type.Attribute("id") + ":" + string.Join(",", type.Elements("item").Select(item => (string)item.Attribute("id")))));
        }

        /// <summary>A package is available only when enabled for "print", with a readable expiry date not passed.</summary>
        [Theory]
        [InlineData("print=\"true\"", true)]
        [InlineData("print=\"false\"", false)]
        [InlineData("print=\"true\" ExpirationDate=\"2999-12-31\"", true)]
        [InlineData("print=\"true\" ExpirationDate=\"2000-01-01\"", false)]
        [InlineData("print=\"true\" ExpirationDate=\"31/12/2999\"", false)]
        public void PackageAvailabilityFollowsPrintFlagAndExpiry(string attributes, bool expected)
        {
            string path = Path.Combine(GlobalMethod.CYTETECTempPath, "maker_inst_package.xml");
            File.WriteAllText(path, "<packages><package Id=\"P9\" " + attributes + "/></packages>");
            try
            {
                // The second argument names the flag attribute to test ("print"), and IsAvailable
                // looks the package up by its Id; the last data row's day-first date counts as
                // unreadable and so gives false.
                Assert.Equal(expected, new InstPackage(path, "print", null).IsAvailable("P9"));
            }
            finally
            {
                // Each data row writes the same file name, so deleting it here keeps the rows
                // independent.
                File.Delete(path);
            }
        }

        /// <summary>The free-word search reads the question and explanation that the reader takes out of problems.zip.</summary>
        [Fact]
        public void ContentSearchReadsProblemAndExplanationFromZip()
        {
            // Both isquestion and isexplanation are true, so the free words are looked for in the
            // question and the explanation texts.
            var condition = XElement.Parse("<problem isquestion=\"true\" isexplanation=\"true\"><freeword>5x 3</freeword></problem>");
            // The handler plays the host that turns the extracted files into text; the explanation
            // path is derived from the question path, so both files must have been extracted side
            // by side.
            var content = new ProblemContentCondition(condition, (sender, e) =>
            {
                e.QuestionText = File.ReadAllText(e.QuestionDataPath, Encoding.ASCII);
                e.ExplanationText = File.ReadAllText(GlobalMethod.GetExplanationFilePathFromProblemFilePath(e.QuestionDataPath), Encoding.ASCII);
            }, new ProblemReader());

            Assert.True(content.IsMatch(problem(GlobalMethod.CYTETECDataPath, @"MATH\DB1\problems.zip", "Q0001.SDW").Attributes(), null));
            // Q0002 in the sample zip must lack the words, which shows that a non-match is
            // reported rather than every problem passing.
            Assert.False(content.IsMatch(problem(GlobalMethod.CYTETECDataPath, @"MATH\DB1\problems.zip", "Q0002.SDW").Attributes(), null));
        }

        /// <summary>The preview (UCProblemPreview) takes a user-database problem and its explanation out of a plain folder, then deletes them.</summary>
        [Fact]
        public void PreviewExtractsProblemFromUserDatabaseFolder()
        {
            string basePath = Path.Combine(GlobalMethod.CYTETECTempPath, "MakerUDB");
            string folder = Path.Combine(basePath, "MATH", "DB1");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "U0001.SDW"), "question");
            // A plain folder holds the question (.SDW) and its explanation (.SDk); PathName names
            // this folder rather than a zip.
            File.WriteAllText(Path.Combine(folder, "U0001.SDk"), "explanation");
            try
            {
                // ExtractDataDirectory lies under basePath, so the final Delete also removes any
                // copies left if an assertion fails before DeleteExtractedFiles.
                using (var reader = new ProblemReader { IdxBasePath = basePath, PathName = @"MATH\DB1", FileName = "U0001.SDW", ExtractDataDirectory = Path.Combine(basePath, "Preview") })
                {
                    reader.Extract();
                    Assert.Equal("question", File.ReadAllText(reader.QuestionFilePath));
                    string explanation = GlobalMethod.GetExplanationFilePathFromProblemFilePath(reader.QuestionFilePath);
                    Assert.Equal("explanation", File.ReadAllText(explanation));

                    reader.DeleteExtractedFiles();
                    // Both the question and the explanation copy must be gone after
                    // DeleteExtractedFiles.
                    Assert.False(File.Exists(reader.QuestionFilePath) || File.Exists(explanation));
                }
            }
            finally
            {
                Directory.Delete(basePath, true);
            }
        }

        /// <summary>A problem missing from its zip, a missing folder and an unreadable archive are reported as missing.</summary>
        [Fact]
        public void MissingProblemFileIsReported()
        {
            var reader = new ProblemReader { IdxBasePath = GlobalMethod.CYTETECDataPath, PathName = @"MATH\DB1\problems.zip", FileName = "Q9999.SDW", ExtractDataDirectory = Path.Combine(GlobalMethod.CYTETECTempPath, "MakerMissing") };
            // Q9999 is not in the zip; Extract is expected to leave QuestionFilePath null rather
            // than throw.
            reader.Extract();
            Assert.Null(reader.QuestionFilePath);

            string checkModeFile = Path.Combine(GlobalMethod.CYTETECExePath, "問題データ検索チェック.txt");
            // The empty file exists only while the checker is used and is deleted in finally, so
            // other tests never see it.
            File.WriteAllText(checkModeFile, "");
            try
            {
                using (var checker = new ProblemFileChecker())
                {
                    string data = GlobalMethod.CYTETECDataPath;
                    // The four cases are a problem present in the zip, one absent from it, a
                    // folder that does not exist, and a file that is not an archive; each of the
                    // last three must report false.
                    Assert.True(checker.ExistsFile(problem(data, @"MATH\DB1\problems.zip", "Q0001.SDW")));
                    Assert.False(checker.ExistsFile(problem(data, @"MATH\DB1\problems.zip", "Q9999.SDW")));
                    Assert.False(checker.ExistsFile(problem(data, @"MATH\DB9", "Q0001.SDW")));
                    Assert.False(checker.ExistsFile(problem(data, "search.xml", "Q0001.SDW")));
                }
            }
            finally
            {
                File.Delete(checkModeFile);
                // Directory.Delete throws when the folder is absent, so this cleanup relies on the
                // earlier Extract having created MakerMissing.
                Directory.Delete(Path.Combine(GlobalMethod.CYTETECTempPath, "MakerMissing"), true);
            }
        }

        /// <summary>The subject comes from CytetecData.ini through kernel32's GetPrivateProfileString.</summary>
        [Fact]
        public void SubjectAreaIsReadFromIni()
        {
            // The expected value depends on the sample CytetecData.ini naming MATH.
            Assert.Equal("MATH", GlobalMethod.GetSubjectArea());
        }

        private static XElement problem(string idxBasePath, string idxPath, string filePath)
        {
            return new XElement("problem", new XAttribute("idxbasepath", idxBasePath), new XAttribute("idxpath", idxPath), new XAttribute("filepath", filePath));
        }
    }
}
