/*
 * Turns a search result into the problem list shown on screen. GetProblems builds sort conditions
 * from the component and target item types, has ProblemInfoCreator create one ProblemInfo per
 * problem element into a shared sibling collection, and numbers and ranks each one. It then
 * attaches print-use history. SetHistory reads four history files once and matches their entries
 * to each problem by a normalized file-name key. ProblemInfoCreator must be set before GetProblems
 * is called, because GetProblems sets its SiblingsProblems and SourceElement.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 検索結果から画面表示用の問題情報リストを作成するクラス
    /// </summary>
    internal class CreateProblems
    {
        /// <summary>
        /// 問題情報を1件ずつ作成するファクトリー (ProblemInfoFactory / ProblemInfoDelayedFactory)
        /// </summary>
        public ProblemInfoFactory ProblemInfoCreator { get; set; }

        /// <summary>
        /// 並び替えに使う条件 (構成要素、対象の順。問題情報のForSortConditionsと同じ並び)
        /// </summary>
        public ObservableCollection<ItemType> ConditionCollection { get; private set; }

        /// <summary>
        /// 検索結果のproblem要素から問題情報リストを作成する
        /// </summary>
        /// <param name="problems">検索結果 (problem要素を子に持つ要素)</param>
        /// <param name="conditionRoot">検索条件 (conditions要素)。nullの場合は並び替え条件なし</param>
        /// <returns>作成した問題情報リスト (各問題の兄弟コレクション)</returns>
        public ObservableCollection<ProblemInfo> GetProblems(XElement problems, XElement conditionRoot)
        {
            // Both stay null without a condition root; SetConditionRanking then receives nulls and
            // ConditionCollection is empty.
            ObservableCollection<ItemType> components = null;
            ObservableCollection<ItemType> targets = null;
            if (conditionRoot != null)
            {
                components = ItemTypeCollection.CreateItemTypeCollection(conditionRoot, ItemTypeCollection.ItemsClassName.component).Types;
                targets = ItemTypeCollection.CreateItemTypeCollection(conditionRoot, ItemTypeCollection.ItemsClassName.target).Types;
            }
            ConditionCollection = new ObservableCollection<ItemType>(
                (components ?? Enumerable.Empty<ItemType>()).Concat(targets ?? Enumerable.Empty<ItemType>()));

            //作成された問題情報はファクトリーが兄弟コレクションに追加する
            var result = new ObservableCollection<ProblemInfo>();
            // The loop never adds to result itself; it is returned holding whatever the factory
            // added during CreateProblemInfo.
            ProblemInfoCreator.SiblingsProblems = result;
            int index = 0;
            foreach (XElement element in problems.Elements("problem"))
            {
                // SourceElement must be set before each CreateProblemInfo, because the factory
                // reads the element from its own state.
                ProblemInfoCreator.SourceElement = element;
                ProblemInfo problem = ProblemInfoCreator.CreateProblemInfo();
                // A skipped element uses no index: if the first and third elements give problems
                // and the second gives null, they get SearchIndex 0 and 1.
                if (problem == null)
                {
                    continue;
                }

                problem.SearchIndex = index++;
                problem.SetConditionRanking(components, targets);
            }

            SetHistory(result);
            return result;
        }

        /// <summary>
        /// 履歴の確認が有効な場合 (GlobalMethod.CheckRireki)、各問題の印刷利用履歴を
        /// 履歴フォルダ (GlobalMethod.CYTETECRirekiPath) の履歴ファイルから設定する
        /// </summary>
        /// <param name="problems">問題情報</param>
        public void SetHistory(IEnumerable<ProblemInfo> problems)
        {
            // When any of these checks fails, History on each problem is left as it was.
            if (problems == null || !GlobalMethod.CheckRireki || string.IsNullOrEmpty(GlobalMethod.CYTETECRirekiPath))
            {
                return;
            }

            // Each history file is read once for the whole list rather than once per problem.
            var saves = readHistory(ConstMembers.PrintSaveRRKFile);
            var printOuts = readHistory(ConstMembers.PrintOutRRKFile);
            var pdfExports = readHistory(ConstMembers.PdfExportRRKFile);
            var uploads = readHistory(ConstMembers.PrintUploadRRKFile);

            foreach (ProblemInfo problem in problems)
            {
                // The same key function as in readHistory makes a problem's FileName and a
                // history's filepath meet under one key.
                string key = DictionaryTool.GetDictionaryKey(problem.FileName);
                // Indexing an ILookup with a missing key yields an empty sequence, so a problem
                // with no history gets four empty collections, not nulls.
                problem.History = new PrintUseHistory
                {
                    PrintOutHistories = new ObservableCollection<string>(printOuts[key].Select(history => (string)history.Attribute("date"))),
                    PrintSaveHistories = new ObservableCollection<PrintSaveHistory>(saves[key].Select(createSaveHistory)),
                    PdfExportHistories = new ObservableCollection<PrintSaveHistory>(pdfExports[key].Select(createSaveHistory)),
                    PrintUploadHistories = new ObservableCollection<PrintUploadHistory>(uploads[key].Select(history => new PrintUploadHistory
                    {
                        Date = (string)history.Attribute("date"),
                        FileName = (string)history.Attribute("filename"),
                        Comment = (string)history.Attribute("comment")
                    }))
                };
            }
        }

        /// <summary>
        /// 履歴ファイルを読み込み、問題ファイル名 (拡張子なし、大文字) ごとの履歴要素を返す。
        /// 履歴ファイルは次の形式のXML (ルート要素名は問わない) で、1回の利用ごとに history 要素、
        /// 使用した問題ごとに problem 要素 (filepath は problem_info.xml の filepath) を持つ。
        /// <code>
        /// &lt;histories&gt;
        ///   &lt;history date="2024/04/01 10:30" directory="C:\プリント" filename="小テスト.sdp" creater="山田" comment="1学期"&gt;
        ///     &lt;problem filepath="Q0001.SDW"/&gt;
        ///   &lt;/history&gt;
        /// &lt;/histories&gt;
        /// </code>
        /// RIREKI1.RRK (保存) と RIREKI3.PRK (PDF出力) は date, directory, filename, creater, comment、
        /// RIREKI2.RRK (印刷) は date、RIREKI4.RRK (アップロード) は date, filename, comment を使う。
        /// ファイルが無い、または読めない場合は履歴なし。
        /// </summary>
        /// <param name="fileName">履歴ファイル名</param>
        private static ILookup<string, XElement> readHistory(string fileName)
        {
            // A null document means no history; a loaded document is expected to have a root.
            XDocument document = GlobalMethod.GetDocument(Path.Combine(GlobalMethod.CYTETECRirekiPath, fileName));
            IEnumerable<XElement> histories = document == null ? Enumerable.Empty<XElement>() : document.Root.Elements("history");
            // A history naming several problems is listed under each of their keys, and a problem
            // listed twice in one history appears twice.
            return (from history in histories
                    from problem in history.Elements("problem")
                    select new { Key = DictionaryTool.GetDictionaryKey((string)problem.Attribute("filepath")), History = history })
                   .ToLookup(c => c.Key, c => c.History);
        }

        /// <summary>
        /// Shared by save and PDF-export histories, which use the same five attributes.
        /// </summary>
        private static PrintSaveHistory createSaveHistory(XElement history)
        {
            return new PrintSaveHistory
            {
                Date = (string)history.Attribute("date"),
                DirectoryPath = (string)history.Attribute("directory"),
                FileName = (string)history.Attribute("filename"),
                Creater = (string)history.Attribute("creater"),
                Comment = (string)history.Attribute("comment")
            };
        }
    }
}
