/*
 * Edits a user database of problems. It loads a target's search conditions (search_info.xml) and
 * its problem list (problem_info.xml), shows the problems, and lets the user search, filter, edit
 * or delete them. A full search runs from FilterUserProblemWindow and replaces searchResult. A
 * filter searches inside searchResult and changes only the shown list, so cancelling a filter
 * restores it. Before changing target, searching, filtering or closing, IsDelete asks about
 * problems checked for deletion. Deletions and edits are written to problem_info.xml and mirrored
 * into searchResult, so later filters see them.
 */
using Microsoft.VisualBasic;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using IO = System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// EditUDBWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class EditUDBWindow : WindowBase
    {
        private SearchInit searchInit = null;
        /// <summary>
        /// Search condition document of the current target, set only when setRegisterTarget
        /// succeeds; startFilterSearch works on a copy of it.
        /// </summary>
        private XDocument targetCondition = null;
        /// <summary>
        /// A new window is created for every search by initFilterUserProblemWindow; startSearch
        /// reads its condition document and closes it when the result is not empty.
        /// </summary>
        private FilterUserProblemWindow filterUserProblemWindow = null;
        private ProblemReader problemReader = null;
        /// <summary>
        /// Full problem list that filters search within: the tagged problem_info.xml root after a
        /// target loads, or the last non-empty search result. Filters never replace it, while
        /// deletions and edits are applied to it.
        /// </summary>
        private XElement searchResult = null;
        public Target RegisterTarget { get; set; }
        /// <summary>
        /// The setter hands the collection to the list control, then copies OldIndex from matching
        /// laid-out problems through checkLayoutedProblem.
        /// </summary>
        public ObservableCollection<ProblemInfo> Problems
        {
            get => ucSelectLayoutProblems.Problems;
            set
            {
                ucSelectLayoutProblems.Problems = value;
                checkLayoutedProblem();
            }
        }
        public ObservableCollection<ProblemInfo> LayoutedProblems { get; set; }

        public event EventHandler<CreateImageEventArgs> CreateImage;
        public event EventHandler<CreateTextEventArgs> CreateText;
        protected ProblemReader ProblemReader { get => problemReader; }
        /// <summary>
        /// Its ProblemInfoCreator is replaced with a fresh factory whenever the condition document
        /// changes (target load, search, edit), so GetProblems builds items against the current
        /// conditions.
        /// </summary>
        CreateProblems createProblems = new CreateProblems();

        public EditUDBWindow(ObservableCollection<ProblemInfo> layoutedProblems, Target target, SearchInit searchInit)
        {
            InitializeComponent();

            this.searchInit = searchInit;

            LayoutedProblems = layoutedProblems;

            ucSelectLayoutProblems.NowFieldLayoutType = UCSearchProblemList.FieldLayoutType.ForUDBEdit;
            problemReader = new ProblemReader();
            ucSelectLayoutProblems.ucSelectProblemInformations.ucProblemPreview.CreateImage += selectLayoutProblems_CreateImage;
            ucSelectLayoutProblems.buttonSearch.Click += buttonSearch_Click;
            ucSelectLayoutProblems.ucSearchProblemList.Change += buttonChange_Click;

            // The target loads once the window has loaded; on failure, DialogResult = false ends
            // the dialog. The filter handlers are attached here, after the first target attempt.
            Loaded += (c, d) =>
            {
                setWindowSize();
                // 編集中のユーザーデータベース情報を設定
                if (setRegisterTarget(target) == false)
                {
                    MessageBoxEx.Show("編集対象の情報が正しく取得できませんでした。", MessageBoxImage.Error);
                    DialogResult = false;
                }
                ucSelectLayoutProblems.FilterOK += selectLayoutProblems_FilterOK;
                ucSelectLayoutProblems.FilterCancel += selectLayoutProblems_FilterCancel;
            };
            // Closing is cancelled when the user picks Cancel in the delete confirmation; picking
            // Yes deletes the checked problems before the window closes.
            Closing += (sender, e) =>
            {
                if (IsDelete() == false) e.Cancel = true;
            };

            borderTitleBar.MouseLeftButtonDown += (c, d) =>
            {
                this.DragMove();
            };
        }

        private void buttonChangeTarget_Click(object sender, RoutedEventArgs e)
        {
            // Pending deletions are confirmed first, and Cancel leaves the current target
            // untouched.
            if (IsDelete())
            {
                var selectTargetWindow = new SelectTargetWindow(searchInit)
                {
                    Owner = this
                };
                var result = selectTargetWindow.ShowDialog();
                if (result == false)
                {
                    // キャンセル中は何もしない
                    return;
                }

                // 選択したターゲットDBを設定する
                if (selectTargetWindow.SelectedTarget != null && setRegisterTarget(selectTargetWindow.SelectedTarget))
                {
                    return;
                }

                var errorMessage = "編集対象の情報が正しく取得できませんでした。\n変更をキャンセルします。";
                MessageBoxEx.Show(errorMessage, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs when the filter window raises StartSearch. It searches the whole user database of
        /// the target with the condition edited in that window, and adopts a non-empty result as
        /// the new searchResult. Each failed guard returns silently and leaves the filter window
        /// open.
        /// </summary>
        private void startSearch()
        {
            if (RegisterTarget == null ||
                filterUserProblemWindow == null ||
                filterUserProblemWindow.DataSourceDocument == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(RegisterTarget.Directory))
            {
                return;
            }
            var doc = filterUserProblemWindow.DataSourceDocument;
            if (doc == null || doc.Root == null)
            {
                return;
            }

            // The id attribute of the condition root selects the ID changer; a circular item ID
            // mapping stops the search without a message.
            var idChanger = GlobalSearchDataTables.ChangerDictionary[(string)doc.Root.Attribute("id")];
            var circularChecker = new ItemIDCircularChecker(idChanger);
            if (circularChecker.CheckIsCircular()) return;
            var engine = new SearchEngineAsync();
            engine.Condition = new NormalCondition(doc.Root, idChanger, selectLayoutProblems_CreateText, problemReader);

            // The factory used by createProblems is switched to the edited condition before the
            // search starts.
            ProblemInfoDelayedFactory problemInfoDelayedFactory = new ProblemInfoDelayedFactory();
            problemInfoDelayedFactory.OriginalConditionXmlData = doc.Root;
            problemInfoDelayedFactory.ConditionXmlData = doc.Root;
            createProblems.ProblemInfoCreator = problemInfoDelayedFactory;

            if (RegisterTarget == null)
            {
                engine.Dispose();
                return;
            }
            // The data comes from the search data XML built for the target's directory, so every
            // problem of the user database is searched, unlike a filter, which searches only
            // searchResult.
            engine.SearchDataFactory = new SearchDataSourceFactory(GlobalMethod.CreateUDBSearchDataXML(RegisterTarget.Directory));
            engine.ProgressWindow = new SearchProgressWindow();
            engine.ProgressWindow.Owner = this;
            // A cancelled search skips this handler. For an empty result the progress window
            // closes, and the message is owned by the filter window, which stays open so the
            // condition can be changed. A non-empty result becomes searchResult, is shown, and
            // closes the filter window.
            engine.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
            {
                if (!e.Cancelled)
                {
                    try
                    {
                        // 該当問題なし
                        if (engine.Result == null ||
                            engine.Result.Elements().Any() == false)
                        {
                            engine.CloseProgressWindow(true);
                            MessageBoxEx.Show(filterUserProblemWindow, "検索条件に合う問題がありません。条件を変更してやり直して下さい。", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        searchResult = engine.Result;
                        setProblems(engine.Result);
                        closeFilterUserProblemWindow();
                    }
                    catch (Exception ex)
                    {
                        engine.CloseProgressWindow(true);
                        MessageBoxEx.Show(filterUserProblemWindow, ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            });
            engine.Start();
        }

        /// <summary>
        /// Rebuilds the shown list from result, using the target's search_info.xml read fresh from
        /// disk; if that file cannot be read, the list stays as it is. ConditionInformation is
        /// updated from the same build.
        /// </summary>
        private void setProblems(XElement result)
        {
            var conditionXml = getSearchConditionData(RegisterTarget);
            if (conditionXml != null)
            {
                this.Problems = createProblems.GetProblems(result, conditionXml.Root);
                ucSelectLayoutProblems.ConditionInformation = createProblems.ConditionCollection;
            }
        }

        /// <summary>
        /// Setting DialogResult ends the modal filter window, so its ShowDialog in
        /// buttonSearch_Click returns.
        /// </summary>
        private void closeFilterUserProblemWindow()
        {
            if (filterUserProblemWindow != null)
            {
                filterUserProblemWindow.DialogResult = true;
            }
        }

        /// <summary>
        /// 編集中のターゲットDBを設定する
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private bool setRegisterTarget(Target target)
        {
            // A null target fails before anything changes. The freeword selection is cleared
            // before the condition file is tried, so it is lost even when loading fails.
            if (target == null) return false;
            ucSelectLayoutProblems.ucSearchFromFreewordComboBox.ClearSelectedValue();
            var conditionData = getSearchConditionData(target);
            
            if (conditionData != null)
            {
                conditionData = GlobalMethod.InitDataSourceDocument(conditionData);
                ProblemInfoDelayedFactory problemInfoDelayedFactory = new ProblemInfoDelayedFactory();
                problemInfoDelayedFactory.OriginalConditionXmlData = conditionData.Root;
                problemInfoDelayedFactory.ConditionXmlData = conditionData.Root;
                createProblems.ProblemInfoCreator = problemInfoDelayedFactory;

                // 新しいターゲットDB情報を保存
                textBlockRegisterTarget.Text = target.Name;
                // 問題一覧情報を読込む
                ObservableCollection<ProblemInfo> problems = null;
                // The problem list is read from the UDB data root (STDBUDBDataPath), not from the
                // CYTETEC root that getSearchConditionData uses.
                var problemInfoXmlPath = IO.Path.Combine(GlobalMethod.STDBUDBDataPath, target.Directory, @"problem_info.xml");
                var XmlData = GlobalMethod.GetDocument(problemInfoXmlPath);
                if (XmlData != null && XmlData.Root != null)
                {
                    // Each problem element is tagged with its index base path and marked as a user
                    // database problem before the root is kept as searchResult, so searches and
                    // filters over it carry these attributes.
                    foreach (var row in XmlData.Root.Elements("problem"))
                    {
                        row.SetAttributeValue("idxbasepath", GlobalMethod.STDBUDBDataPath);
                        row.SetAttributeValue("udb", "true");
                    }
                    searchResult = XmlData.Root;
                    problems = createProblems.GetProblems(XmlData.Root, conditionData.Root);
                    ucSelectLayoutProblems.ConditionInformation = createProblems.ConditionCollection;
                }
                else
                {
                    // Without a readable problem list, searchResult is cleared, so filters return
                    // at once, and Problems becomes null.
                    searchResult = null;
                }
                Problems = problems;
                ucSelectLayoutProblems.ucSearchProblemList.SelectFirstRecord();
                // An empty or null list only raises an informational message; the target is still
                // accepted.
                if (Problems == null || Problems.Count() == 0)
                {
                    MessageBoxEx.Show("選択中のユーザーデータベースには1問も登録されていません。", MessageBoxImage.Information);
                }
                // The condition and the target are committed last, after the lists have been
                // built.
                targetCondition = conditionData;
                this.RegisterTarget = target;
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// After pending deletions are confirmed, a new filter window for the current target is
        /// shown modally, and its StartSearch runs startSearch while it is open. Nothing opens when
        /// no target or condition is set.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            if (IsDelete())
            {
                if (initFilterUserProblemWindow())
                {
                    filterUserProblemWindow.StartSearch += (c, d) =>
                    {
                        startSearch();
                    };
                    filterUserProblemWindow.ShowDialog();
                }
            }
        }

        private bool initFilterUserProblemWindow()
        {
            // A new window is made on every call, so the StartSearch handler the caller adds is
            // attached once per window. Returns true only when both RegisterTarget and
            // targetCondition are set.
            if (this.RegisterTarget != null)
            {
                filterUserProblemWindow = new FilterUserProblemWindow(this.RegisterTarget.Name)
                {
                    Owner = this
                };
                if (targetCondition != null)
                {
                    filterUserProblemWindow.DataSourceDocument = targetCondition;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads search_info.xml from the target's directory, adjusts it for that directory and
        /// stamps the search type and ID on its root; returns null when the file cannot be read.
        /// target must not be null.
        /// </summary>
        private XDocument getSearchConditionData(Target target)
        {
            // Conditions are read from the CYTETEC data root, while problem files live under the
            // CYTETEC/UDB data root.
            var conditionFileDirectoryPath = IO.Path.Combine(GlobalMethod.CYTETECDataPath, target.Directory);
            var conditionFilePath = IO.Path.Combine(conditionFileDirectoryPath, @"search_info.xml");
            var xmlData = GlobalMethod.GetDocument(conditionFilePath);
            if (xmlData != null)
            {
                var problemListXmlCreator = new ProblemListXmlCreator(conditionFileDirectoryPath);
                problemListXmlCreator.AdjustTarget(xmlData);
                GlobalMethod.SetSearchTypeAndID(xmlData.Root, target.Directory);
            }
            return xmlData;
        }
        /// <summary>
        /// Forwards preview image requests from the list control to this window's CreateImage
        /// subscribers; with no subscribers nothing happens.
        /// </summary>
        private void selectLayoutProblems_CreateImage(object sender, CreateImageEventArgs e)
        {
            if (CreateImage != null) CreateImage.Invoke(sender, e);
        }

        /// <summary>
        /// Also given to NormalCondition as the search's text callback. QuestionDataPath is joined
        /// to the CYTETEC data root before subscribers see it, and the change stays in e;
        /// Path.Combine leaves an already rooted path unchanged. Example: "a\b.xml" becomes
        /// CYTETECDataPath\a\b.xml.
        /// </summary>
        private void selectLayoutProblems_CreateText(object sender, CreateTextEventArgs e)
        {
            e.QuestionDataPath = IO.Path.Combine(GlobalMethod.CYTETECDataPath, e.QuestionDataPath);
            if (CreateText != null)
            {
                CreateText.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Once the window has closed, saves the shared search settings and releases the problem
        /// reader and the list control.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            GlobalSearchInit.SaveSearchInit();
            problemReader.Dispose();
            ucSelectLayoutProblems.Dispose();
        }

        /// <summary>
        /// showFace(削除)問題を削除する
        /// </summary>
        private void deleteProblems()
        {
            // Works only when the target's problem list file can be read. For each checked problem
            // it deletes the problem file and its explanation file, then removes the problem from
            // problem_info.xml, from searchResult and from the shown list.
            var path = RegisterToUserDatabase.GetTargetProblemInfoPath(RegisterTarget);
            var doc = GlobalMethod.GetDocument(path);
            if (doc != null && doc.Root != null)
            {
                // The loop runs over a separate list, so it is not disturbed when entries leave
                // Problems during it.
                foreach (var problem in Problems.ToList())
                {
                    if (problem.IsChecked == true)
                    {
                        var problemFilePath = IO.Path.Combine(GlobalMethod.STDBUDBDataPath, problem.PathName, problem.FileName);
                        var explanation = GlobalMethod.GetExplanationFilePathFromProblemFilePath(problemFilePath);
                        GlobalMethod.FileDelete(problemFilePath);
                        GlobalMethod.FileDelete(explanation);
                        var plElement = getMatchProblemElement(problem, doc.Root);
                        if (plElement != null) plElement.Remove();

                        // 検索結果からも削除
                        plElement = getMatchProblemElement(problem, searchResult);
                        if (plElement != null) plElement.Remove();

                        // 表示からも削除
                        problem.Remove();
                    }
                }
                // A problem list left with no elements is deleted as a file rather than saved
                // empty; otherwise the changed document is written back.
                if (doc.Root.Elements().Count() < 1)
                {
                    GlobalMethod.FileDelete(path);
                }
                else
                {
                    GlobalMethod.SaveXDocument(doc, path);
                }
                ucSelectLayoutProblems.ucSearchProblemList.SelectFirstRecord();
            }
        }

        /// <summary>
        /// Handles a row's change button. The row's ProblemInfo is found in problem_info.xml on
        /// disk by path and file name, edited in RegisterToUserDatabaseWindow, and on OK rebuilt
        /// and swapped into both the shown list and searchResult.
        /// </summary>
        private void buttonChange_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var problem = button.DataContext as ProblemInfo;
                if (problem != null)
                {
                    var path = RegisterToUserDatabase.GetTargetProblemInfoPath(RegisterTarget);
                    var element = getMatchProblemElement(problem, path);

                    if (element != null)
                    {

                        var window = new RegisterToUserDatabaseWindow(RegisterTarget, element, searchInit)
                        {
                            Owner = this
                        };
                        var result = window.ShowDialog();
                        if (result == true)
                        {
                            var newElement = window.RegisterElement;
                            if (newElement != null && targetCondition != null)
                            {
                                // The new ProblemInfo is built on its own, with an empty sibling
                                // list, from the registered element under the current conditions.
                                // It gets idxbasepath, as loaded elements do in setRegisterTarget.
                                ProblemInfoDelayedFactory problemInfoDelayedFactory = new ProblemInfoDelayedFactory();
                                problemInfoDelayedFactory.OriginalConditionXmlData = targetCondition.Root;
                                problemInfoDelayedFactory.ConditionXmlData = targetCondition.Root;
                                newElement.SetAttributeValue("idxbasepath", GlobalMethod.STDBUDBDataPath);
                                problemInfoDelayedFactory.SourceElement = newElement;
                                problemInfoDelayedFactory.SiblingsProblems = new ObservableCollection<ProblemInfo>();
                                var editedProblem = problemInfoDelayedFactory.CreateProblemInfo();
                                editedProblem.ProblemFileType = ProblemInfo.FileType.UserDatabaseProblem;
                                replaceProblem(editedProblem);
                                // The element in searchResult is found by the edited problem's
                                // path and file name and replaced with a copy of the new element,
                                // so later filters search the edited data.
                                element = getMatchProblemElement(editedProblem, searchResult);
                                element.ReplaceWith(new XElement(newElement));
                                ucSelectLayoutProblems.UpdatePage(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the document at targetPath on every call and searches its root; returns null when
        /// the document cannot be loaded.
        /// </summary>
        private XElement getMatchProblemElement(ProblemInfo problem, string targetPath)
        {
            var doc = GlobalMethod.GetDocument(targetPath);
            if (doc != null)
            {
                return getMatchProblemElement(problem, doc.Root);
            }
            return null;
        }
        /// <summary>
        /// Returns the first problem element whose idxpath and filepath match the problem's
        /// PathName and FileName, ignoring case; returns null for a null root or when nothing
        /// matches.
        /// </summary>
        private XElement getMatchProblemElement(ProblemInfo problem, XElement rootElement)
        {
            if (rootElement != null)
            {
                return rootElement.Elements("problem").Where(originalProblem =>
                {
                    return (string.Equals((string)originalProblem.Attribute("idxpath"), problem.PathName, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals((string)originalProblem.Attribute("filepath"), problem.FileName, StringComparison.OrdinalIgnoreCase));
                }).FirstOrDefault();
            }
            return null;
        }
        /// <summary>
        /// Replaces the first entry with the same path and file name (case ignored) by index, so
        /// the collection reports a replacement; when nothing matches, nothing changes.
        /// </summary>
        private void replaceProblem(ProblemInfo destProblem)
        {
            for (int i = 0; i < Problems.Count; i++)
            {
                var problem = Problems.ElementAt(i);
                if (string.Equals(destProblem.PathName, problem.PathName, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(destProblem.FileName, problem.FileName, StringComparison.OrdinalIgnoreCase))
                {
                    Problems[i] = destProblem;
                    break;
                }
            }
        }

        //絞込み条件の[OK]ボタンが押されたかどうかをチェック

        private void selectLayoutProblems_FilterOK(object sender, RoutedEventArgs e)
        {
            if (IsDelete())
            {
                startFilterSearch();
            }
        }

        //絞込み条件の[キャンセル]ボタンが押されたかどうかをチェック

        private void selectLayoutProblems_FilterCancel(object sender, RoutedEventArgs e)
        {
            // Restores the unfiltered list from searchResult, which filters never overwrite.
            setProblems(searchResult);
        }
        /// <summary>
        /// Filters within searchResult using a copy of the target condition. Every select attribute
        /// is removed from the copy, and its freewords are replaced by those of the list control's
        /// filter condition. The result changes only the shown list, so each filter starts again
        /// from the full searchResult.
        /// </summary>
        private void startFilterSearch()
        {
            if (searchResult == null) return;

            var doc = new XDocument(targetCondition);
            if (doc == null || doc.Root == null) return;
            foreach (var element in doc.Root.Descendants())
            {
                element.SetAttributeValue("select", null);
            }
            var filterElement = ucSelectLayoutProblems.FilterCondition;
            if (filterElement == null) return;
            var idChanger = GlobalSearchDataTables.ChangerDictionary[(string)doc.Root.Attribute("id")];
            var circularChecker = new ItemIDCircularChecker(idChanger);
            if (circularChecker.CheckIsCircular()) return;
            // SetElementValue with null removes the existing freewords element, so only the
            // filter's freewords remain in the condition.
            if (doc.Root.Element("freewords") != null)
            {
                doc.Root.SetElementValue("freewords", null);
            }
            doc.Root.Add(filterElement.Element("freewords"));

            var engine = new SearchEngineAsync();
            engine.Condition = new NormalCondition(doc.Root, idChanger, selectLayoutProblems_CreateText, problemReader);
            // 前回の検索結果から検索する
            engine.SearchDataFactory = new SearchDataXMLFactory(searchResult);
            engine.ProgressWindow = new SearchProgressWindow();
            engine.ProgressWindow.Owner = this;
            // Same completion handling as in startSearch, but the messages are owned by this
            // window and searchResult stays unchanged.
            engine.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
            {
                if (!e.Cancelled)
                {
                    try
                    {
                        // 該当問題なし
                        if (engine.Result == null ||
                            engine.Result.Elements().Any() == false)
                        {
                            engine.CloseProgressWindow(true);
                            MessageBoxEx.Show(this, "絞り込み条件に合う問題がありません。条件を変更してやり直して下さい。", MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        setProblems(engine.Result);
                    }
                    catch (Exception ex)
                    {
                        engine.CloseProgressWindow(true);
                        MessageBoxEx.Show(this, ex.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            });
            engine.Start();
        }
        /// <summary>
        /// For each shown problem that GetMatchBigProblem finds among LayoutedProblems, copies that
        /// match's OldIndex; unmatched problems keep their own.
        /// </summary>
        private void checkLayoutedProblem()
        {
            if (this.Problems != null) foreach (var problem in this.Problems)
                {
                    var matchProblem = GlobalMethod.GetMatchBigProblem(problem, LayoutedProblems);
                    if (matchProblem != null)
                    {
                        problem.OldIndex = matchProblem.OldIndex;
                    }
                }
        }

        /// <summary>
        /// Returns false only when checked problems exist and the user picks Cancel. Yes deletes
        /// them first, and No leaves them checked. When nothing is checked, no question is asked
        /// and it returns true.
        /// </summary>
        private bool IsDelete()
        {
            if (Problems != null)
            {
                var items = Problems.Where((p) => p.IsChecked == true);
                if (items != null && items.Count() > 0)
                {
                    var result = MessageBoxEx.Show(
                             "[削除]を選択したユーザーデータベース問題があります。\n削除してよろしいですか？" +
                             "\n\n\n[はい(Y)] : 削除して操作を続行します。" +
                             "\n\n[いいえ(N)] : 削除せずに操作を続行します。" +
                             "\n\n[キャンセル] : 削除せず操作を中断して編集画面に戻ります。",
                                               MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Cancel)
                        return false;

                    if (result == MessageBoxResult.Yes)
                        deleteProblems();
                }
            }
            return true;
        }
        /// <summary>
        /// [ヘルプ]ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0754");
        }
    }
}
