/*
 * Dialog that writes a problem file into a user database target and records it in that target's
 * problem_info.xml, together with search conditions picked in the embedded detail control. One of
 * three constructors picks the mode: a layouted problem, a problem that is not layouted, or
 * editing an already registered problem, where only the Change button shows. On load, and whenever
 * the target is switched, setRegisterTarget reads the target's search_info.xml into the detail
 * control and prefills the conditions. Each action button runs register: prepareRegister validates
 * and collects the checked items, createProblem writes the file, and saveProblemInfo updates the
 * index. register then builds Problem for the caller, and DialogResult becomes true only when the
 * index was saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// RegisterToUserDatabaseWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RegisterToUserDatabaseWindow : WindowBase
    {
        #region メンバ変数/プロパティ

        /// <summary>検索の初期化方法</summary>
        private SearchInit serchInit;

        /// <summary>レイアウトされた問題かどうかによりオプションの表示を切り替える</summary>
        public bool IsLayout
        {
            set
            {
                // The property has only a setter and only toggles the option panel that holds
                // checkBoxOption. It does not change isLayoutedProblem, which the constructors
                // set.
                if (value == false)
                {
                    // レイアウトされていない問題の場合はオプションを表示
                    this.stackPanelOption.Visibility = Visibility.Visible;
                }
                else
                {
                    // レイアウトされた問題の場合はオプションを非表示
                    this.stackPanelOption.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>登録元ファイルのフルパス</summary>
        private string originalFilePath
        {
            get;
            set;
        }

        /// <summary>登録対象ファイルのファイル名</summary>
        private string nativeFileName
        {
            get;
            set;
        }

        /// <summary>設定された登録対象に関する情報</summary>
        public Target RegisterTarget
        {
            get;
            set;
        }

        /// <summary>登録元の登録対象に関する情報</summary>
        private Target originalRegisterTarget
        {
            get;
            set;
        }

        /// <summary>登録元ファイルの作成者</summary>
        private string originalAuthor
        {
            get;
            set;
        }

        /// <summary>登録された要素を示すXML表現</summary>
        public XElement RegisterElement
        {
            get;
            private set;
        }


        /// <summary>登録された問題に関する情報</summary>
        /// <remarks>登録された場合のみ値が設定</remarks>
        public ProblemInfo Problem
        {
            get;
            private set;
        }

        private CreateProblems createProblems = new CreateProblems();

        /// <summary>データベース問題やユーザーデータベースから登録する場合に使用</summary>
        private XElement problemInformationsElement { get; set; }
        #endregion
        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        /// <param name="originalFilePath">登録対象問題のフルパス</param>
        /// <param name="title">問題タイトル</param>
        /// <param name="author">作成者</param>
        /// <param name="originalAuthor">原著作権者</param>
        /// <param name="nativeFileName">登録元を含まないファイル名</param>
        /// <param name="registerTarget">登録先</param>
        /// <param name="problemInformationsElement">構成要素を含む問題情報を示すXML表現</param>
        /// <param name="isUDB">登録を行う問題の種類がユーザーデータベースかどうか</param>
        ///<param name="searchInit">検索の初期化方法に関するパラメータ</param>
        public RegisterToUserDatabaseWindow(string originalFilePath, string title, string author, string originalAuthor, string nativeFileName, Target registerTarget, XElement problemInformationsElement, bool isUDB, SearchInit searchInit)
        {
            // The constructor for a layouted problem. It keeps the incoming target as
            // originalRegisterTarget so that setRegisterTarget can later tell whether the chosen
            // target is still the source's own database.
            this.InitializeComponent();
            this.serchInit = searchInit;
            this.isLayoutedProblem = true;
            this.originalFilePath = originalFilePath;
            this.nativeFileName = nativeFileName;
            this.originalRegisterTarget = registerTarget;
            this.RegisterTarget = registerTarget;
            this.textBoxAuthor.Text = author;
            this.originalAuthor = originalAuthor;
            this.textBoxTitle.Text = title;
            this.isUDB = isUDB;
            this.RegisterElement = null;
            this.problemInformationsElement = problemInformationsElement;

            // 固有の問題一覧情報では「フリーワード検索」は不要な項目のため非表示にする
            this.ucSearchDetailMain.tabItemExFreeWords.Visibility = System.Windows.Visibility.Collapsed;

            // The overwrite (Register) button is shown only when the source is a user database
            // problem and its target is known. setRegisterTarget re-evaluates this on load.
            if (this.isUDB && this.RegisterTarget != null)
            {
                this.buttonRegister.Visibility = Visibility.Visible;
            }

            this.borderTitleBar.MouseLeftButtonDown += (c, d) => this.DragMove();
            this.Loaded += (sender, e) => this.setWindowSize();

            this.helpID = "0752";
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="originalFilePath">登録対象問題のフルパス</param>
        ///<param name="nativeFileName">登録元を含まないファイル名</param>
        /// <param name="author">作成者</param>
        /// <param name="originalAuthor">原著作権者</param>
        /// <param name="title">問題タイトル</param>
        /// <param name="registerTarget">登録先</param>
        ///<param name="searchInit">検索の初期化方法に関するパラメータ</param>
        public RegisterToUserDatabaseWindow(string originalFilePath, string nativeFileName, string author, string originalAuthor, string title, Target registerTarget, SearchInit searchInit)
        {
            // The constructor for a problem that is not layouted. With isUDB false and no original
            // target, setRegisterTarget always keeps the overwrite button hidden.
            this.InitializeComponent();
            this.serchInit = searchInit;
            this.isLayoutedProblem = false;
            this.originalFilePath = originalFilePath;
            this.nativeFileName = nativeFileName;
            this.originalRegisterTarget = null;
            this.textBoxAuthor.Text = author;
            this.originalAuthor = originalAuthor;
            this.textBoxTitle.Text = title;
            this.RegisterTarget = registerTarget;
            this.isUDB = false;
            this.RegisterElement = null;
            this.problemInformationsElement = null;

            // 固有の問題一覧情報では「フリーワード検索」は不要な項目のため非表示にする
            this.ucSearchDetailMain.tabItemExFreeWords.Visibility = System.Windows.Visibility.Collapsed;

            this.borderTitleBar.MouseLeftButtonDown += (c, d) => this.DragMove();
            this.Loaded += (sender, e) => this.setWindowSize();

            this.helpID = "0752";
        }

        /// <summary>問題編集から当ウィンドウを使用する場合のコンストラクタ</summary>
        /// <param name="target">変更された問題の格納先</param>
        /// <param name="problemElement">変更された問題を表すXML表現</param>
        ///<param name="searchInit">検索の初期化方法に関するパラメータ</param>
        public RegisterToUserDatabaseWindow(Target target, XElement problemElement, SearchInit searchInit)
        {
            // The edit constructor. It runs InitializeComponent before the null checks, so an
            // early return still leaves a usable but empty window whose RegisterTarget is null,
            // and setRegisterTarget then does nothing on load.
            this.InitializeComponent();
            if (target == null || problemElement == null)
            {
                return;
            }
            this.serchInit = searchInit;
            this.Title = "ユーザーデータベース - 変更";
            // This help topic is set before the attribute checks, so it applies even if the method
            // returns at the next check.
            this.helpID = "0756";

            // 問題が格納されているフォルダ名を取得し取得情報を格納
            string idx = (string)problemElement.Attribute("idxpath");
            string fname = (string)problemElement.Attribute("filepath");
            // Both attributes are needed to find the file on disk. If either is blank, the method
            // returns before any field or button is set.
            if (string.IsNullOrWhiteSpace(idx) || string.IsNullOrWhiteSpace(fname))
            {
                return;
            }

            this.originalFilePath = System.IO.Path.Combine(GlobalMethod.STDBUDBDataPath, idx, fname);
            this.nativeFileName = fname;
            this.textBoxAuthor.Text = (string)problemElement.Attribute("author");
            this.originalAuthor = (string)problemElement.Attribute("originalauthor");
            this.textBoxTitle.Text = (string)problemElement.Element("title");
            this.isLayoutedProblem = false;
            this.originalRegisterTarget = null;
            this.RegisterTarget = target;
            this.isUDB = true;
            // Setting RegisterElement makes setRegisterTarget prefill the conditions from this
            // entry. It also lets saveProblemInfo replace this entry, since filepath and idxpath
            // match.
            this.RegisterElement = problemElement;
            this.problemInformationsElement = null;

            // 固有の問題一覧情報では「フリーワード検索」は不要な項目のため非表示にする
            this.ucSearchDetailMain.tabItemExFreeWords.Visibility = System.Windows.Visibility.Collapsed;

            // 問題編集用に各ボタンの表示を調整
            this.buttonChangeTarget.Visibility = System.Windows.Visibility.Collapsed;
            // In edit mode only Change can run, and Change always writes through a temporary file
            // over originalFilePath.
            this.buttonRegister.Visibility = System.Windows.Visibility.Collapsed;
            this.buttonRegisterAs.Visibility = System.Windows.Visibility.Collapsed;
            this.buttonChange.Visibility = System.Windows.Visibility.Visible;

            this.borderTitleBar.MouseLeftButtonDown += (c, d) => this.DragMove();
            this.Loaded += (sender, e) => this.setWindowSize();
        }

        #endregion
        #region イベント

        /// <summary>Loaded時のイベント</summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This applies the target passed to the constructor. If that target is null,
            // setRegisterTarget returns at once and the display stays empty.
            this.setRegisterTarget(this.RegisterTarget);

        }

        /// <summary>クリアボタン押下時のイベント</summary>
        /// <remarks>チェックした条件をクリアする</remarks>
        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            this.ucSearchDetailMain.ClearSearchConditions();
        }

        /// <summary>登録先として登録ボタン押下時のイベント</summary>
        private void buttonRegisterAs_Click(object sender, RoutedEventArgs e)
        {
            // RegisterAs always generates a new random file name, so an existing file is never
            // reused.
            if (this.register(RegisterMode.RegisterAs))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxEx.Show("登録が正しく完了しませんでした。", System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>登録ボタン押下時のイベント</summary>
        private void buttonRegister_Click(object sender, RoutedEventArgs e)
        {
            // Register reuses nativeFileName when it is set, so it can overwrite the file of the
            // same name in the target.
            if (this.register(RegisterMode.Register))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxEx.Show("上書き登録が正しく完了しませんでした。", System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>変更ボタン押下時のイベント</summary>
        private void buttonChange_Click(object sender, RoutedEventArgs e)
        {
            // Change writes over originalFilePath and replaces the matching problem_info.xml
            // entry.
            if (this.register(RegisterMode.Change))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxEx.Show("変更が正しく完了しませんでした。", System.Windows.MessageBoxImage.Warning);
            }
        }

        /// <summary>登録先の変更ボタン押下時のイベント</summary>
        private void buttonChangeTarget_Click(object sender, RoutedEventArgs e)
        {
            // The picker shares this window's search initialization, so it offers the same targets
            // as the search screen.
            var dlg = new SelectTargetWindow(this.serchInit);
            dlg.Owner = this;
            Target selectedTarget;
            // ダイアログが表示され、「OK」ボタン押下の場合(メッセージで終了でない限り)
            if (dlg.ShowDialog() != false)
            {
                // A null dialog result also reaches this branch, not only true.
                selectedTarget = dlg.SelectedTarget;
            }
            else
            {
                return;
            }

            // 登録先情報なしの場合はメッセージを表示してキャンセルする
            if (selectedTarget == null)
            {
                MessageBoxEx.Show("登録対象の情報取得に失敗しました。\n変更をキャンセルします。", System.Windows.MessageBoxImage.Hand);
                return;
            }

            // The new target is validated and applied only if its search_info.xml loads. Otherwise
            // the previous target and its display stay in place.
            this.setRegisterTarget(selectedTarget);
        }

        /// <summary>登録先を変更する</summary>
        /// <param name="target">変更された登録先を保持するインスタンス</param>
        /// <remarks>登録先の名称を変更する</remarks>
        /// <remarks>詳細条件の登録対象情報を変更する</remarks>
        /// <remarks>詳細条件を変更された登録対象を条件に変更する</remarks>
        private void setRegisterTarget(Target target)
        {
            // A null target is ignored without any message.
            if (target == null)
            {
                return;
            }

            // 問題や詳細の検索情報の取得を行う
            var dir = System.IO.Path.Combine(GlobalMethod.CYTETECDataPath, target.Directory);
            // search_info.xml is read from the target's folder under the data path. It supplies
            // the condition tree that prepareRegister later walks.
            var xmlPath = System.IO.Path.Combine(dir, "search_info.xml");
            // If search_info.xml cannot be read, DataSourceDocument keeps its earlier value and the
            // previous target stays set.
            var doc = GlobalMethod.GetDocument(xmlPath);
            if (doc != null)
            {
                // The loaded document is adjusted for the target folder before it becomes the
                // detail control's data source.
                var creator = new ProblemListXmlCreator(dir);
                creator.AdjustTarget(doc);
                // Even if InitDataSourceDocument returns null, the data source is replaced, and
                // the check that follows then reports failure.
                this.ucSearchDetailMain.DataSourceDocument = GlobalMethod.InitDataSourceDocument(doc);
            }

            // 情報取得処理が成功した場合
            if (doc != null && this.ucSearchDetailMain.DataSourceDocument != null)
            {
                // 検索画面と同じくXML上の種別と問題IDを修正
                GlobalMethod.SetSearchTypeAndID(this.ucSearchDetailMain.DataSourceDocument.Root, target.Directory);

                // The target is committed only after its search information loaded, so
                // RegisterTarget and the displayed name always match the loaded conditions.
                this.textBlockRegisterTarget.Text = target.Name; // 登録先の表示を変更
                this.RegisterTarget = target;

                // UDBからの上書き登録の場合の変更可能対象は登録元UDB自身について、上書き登録ボタンを有効化する
                this.buttonRegister.Visibility = System.Windows.Visibility.Collapsed;
                // Overwrite is offered again only for a user database source whose new target has
                // the same ID as the original one. Switching to any other ID leaves the button
                // hidden.
                if (this.isUDB == true && this.originalRegisterTarget != null)
                {
                    // 登録先が変更されていなければ上書き登録に対応
                    if (this.RegisterTarget.ID == this.originalRegisterTarget.ID)
                    {
                        this.buttonRegister.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                // 上記の情報として検索画面と同じような情報を引き当て、設定する
                if (this.isLayoutedProblem == true)
                {
                    // A layouted problem prefills from the problem information passed in. The edit
                    // mode, and any window that has already saved an entry, prefills from
                    // RegisterElement instead.
                    this.ucSearchDetailMain.SetConditionFromProblemInfo(this.problemInformationsElement, this.RegisterTarget.ID);
                }
                else if (this.RegisterElement != null)
                {
                    this.ucSearchDetailMain.SetConditionFromOriginalProblemInfo(this.RegisterElement, this.RegisterTarget.ID);
                }
                return;
            }
            // 問題 or 検索情報の取得に失敗した場合
            else
            {
                // After this message, RegisterTarget, the displayed name and the overwrite button
                // keep their previous state.
                var msg = "登録先の情報が取得できませんでした。\n変更をキャンセルします。";
                MessageBoxEx.Show(msg, System.Windows.MessageBoxImage.Hand);
                return;
            }

        }

        #endregion

        #region メソッド

        /// <summary>UCSearchDetailMainで設定されている条件を条件情報Xmlに変換し問題情報Xmlを返す</summary>
        /// <returns>問題情報Xml</returns>
        /// <remarks>XmlがNullまたは割り当てられていない場合はnullを返す</remarks>
        private XElement prepareRegister()
        {
            // 作成者が未入力の場合は登録しない
            if (string.IsNullOrWhiteSpace(this.textBoxAuthor.Text))
            {
                // Author and title are checked first. A failure focuses the empty box and returns
                // null, so register writes nothing.
                MessageBoxEx.Show("作成者を入力してください。", System.Windows.MessageBoxImage.Asterisk);
                this.textBoxAuthor.Focus();
                return null;
            }
            if (string.IsNullOrWhiteSpace(this.textBoxTitle.Text))
            {
                MessageBoxEx.Show("問題タイトルを入力してください。", System.Windows.MessageBoxImage.Asterisk);
                this.textBoxTitle.Focus();
                return null;
            }

            // 検索情報ベースとチェックしたラジオボタンより登録する情報を作成
            if (this.ucSearchDetailMain.DataSourceDocument != null && this.RegisterTarget != null)
            {
                // This flat list of item elements, each carrying class, type and id, becomes the
                // conditions stored with the problem entry.
                var itemsElement = new XElement("items");
                var nodes = this.ucSearchDetailMain.DataSourceDocument.Root.Elements("items");
                foreach (var items in nodes)
                {
                    // Each items group is a tab of the detail control. Its class attribute decides
                    // the special rules for "content" and "component".
                    var itemsType = (string)items.Attribute("class");
                    var types = items.Elements("type");
                    // The count is reset for each items group, so the check at the end of the
                    // group covers only that group.
                    int itemCount = 0;
                    foreach (var type in types)
                    {
                        // 「出題範囲」は選択されていない種類を対象外とする
                        if (itemsType == "content" && (string)type.Attribute("select") == "false") continue;

                        // 項目の子要素を持たないtype要素のみを対象とする
                        var selectedItems = type.Descendants("item").Where(item => (string)item.Attribute("select") == "true" && !item.HasElements);

                        // 構成要素は2項目以上選択できないため、先に条件確認をして弾く
                        if (itemsType == "component" && selectedItems != null && selectedItems.Count() > 1)
                        {
                            // If the type has no name attribute, the message falls back to the
                            // components tab header.
                            string msg = string.Format("{0}は2項目以上選択できません。", (string)type.Attribute("name") ?? this.ucSearchDetailMain.tabItemExComponents.Header);
                            MessageBoxEx.Show(msg, System.Windows.MessageBoxImage.Asterisk);
                            this.ucSearchDetailMain.tabItemExComponents.IsSelected = true;
                            return null;
                        }

                        // Example: in a content group, a type with select="false" is skipped
                        // entirely. In type "T", a checked leaf item "a" becomes item
                        // class="content" type="T" id="a", while a checked item that has child
                        // items is ignored, so itemCount is 1.
                        var typeId = (string)type.Attribute("id");
                        foreach (var item in selectedItems)
                        {
                            var itemId = (string)item.Attribute("id");
                            // Checked items with a blank id are dropped and do not count toward
                            // the content minimum.
                            if (string.IsNullOrWhiteSpace(itemId) == false)
                            {
                                // 項目名までは不要なので直接問題情報に登録する
                                itemsElement.Add(
                                     new XElement(
                                        "item",
                                        new XAttribute("class", itemsType),
                                        new XAttribute("type", typeId),
                                        new XAttribute("id", itemId)
                                    ));
                                itemCount++;
                            }
                        }
                    }

                    // 「出題範囲」が未選択の場合は先に条件確認をして弾く
                    if (itemsType == "content")
                    {
                        // The minimum of one item applies only when an items group of class
                        // "content" exists. If there is none, this check never runs.
                        if (itemCount == 0)
                        {
                            var itemsName = this.ucSearchDetailMain.tabItemExContents.Header;
                            string msg = string.Format("{0}は必ず1項目以上選択してください。", itemsName);
                            MessageBoxEx.Show(msg, System.Windows.MessageBoxImage.Asterisk);
                            this.ucSearchDetailMain.tabItemExContents.IsSelected = true;
                            return null;
                        }
                    }
                }

                // The list can be empty when no groups are present.
                return itemsElement;
            }

            // Null here means no search information or no target. The caller treats this the same
            // as a failed validation.
            return null;
        }

        /// <summary>レイアウトされた問題かどうか</summary>
        private bool isLayoutedProblem;

        /// <summary>UDB問題かどうか</summary>
        private bool isUDB;

        /// <summary>問題読込・保存時のエンコーディング名</summary>
        const string ENCODING_NAME = "shift-jis";


        /// <summary>ユーザーデータベースに問題を登録します</summary>
        private string createProblem(RegisterMode registerMode)
        {
            // Both readers are declared outside try so that the catch block can close whichever
            // one was opened.
            System.IO.BinaryWriter binaryWriter = null;
            System.IO.BinaryReader binaryReader = null;
            // Any exception during writing closes both files and returns null, and the caller
            // reports the whole registration as failed.
            try
            {
                string fullPath;
                string fileName;
                string directoryName;

                // 保存先のフォルダ取得
                var dirString = RegisterToUserDatabase.GetTargetDirectory(this.RegisterTarget);
                System.IO.DirectoryInfo outDir = new System.IO.DirectoryInfo(dirString);
                // A missing target folder is created before any file name is chosen, since the
                // random-name helpers inspect it.
                if (outDir.Exists == false)
                {
                    GlobalMethod.DirectoryCreate(outDir);
                }

                // 編集の場合は既存のファイル名を初期ファイル名に設定
                if (registerMode != RegisterMode.RegisterAs && string.IsNullOrWhiteSpace(this.nativeFileName) == false)
                {
                    // Register and Change keep the source's file name, which is relative to the
                    // target folder. RegisterAs, or a blank name, falls through to a generated
                    // one.
                    fileName = this.nativeFileName;
                }
                else
                {
                    // ランダムでファイル名作成
                    string randomFileName = RegisterToUserDatabase.GetRandomFileNameForUDB(outDir);
                    // The generated name is placed in a subfolder chosen by
                    // GetDirectoryHasUnder1000Files. The returned fileName therefore includes that
                    // subfolder and is what saveProblemInfo stores as filepath.
                    directoryName = RegisterToUserDatabase.GetDirectoryHasUnder1000Files(outDir);
                    fileName = System.IO.Path.Combine(directoryName, randomFileName);
                }

                fullPath = System.IO.Path.Combine(dirString, fileName);
                // Change, and an overwrite whose file is the source itself, write to a sibling
                // ".SDW" file first, because the source is still read from originalFilePath while
                // this file is being written.
                bool replacesSource = registerMode == RegisterMode.Change || string.Equals(
                    System.IO.Path.GetFullPath(fullPath), System.IO.Path.GetFullPath(this.originalFilePath), StringComparison.OrdinalIgnoreCase);
                if (replacesSource)
                {
                    fullPath += ".SDW";
                }
                // FileMode.Create truncates any existing file at this path. Overwrites that are
                // not the source itself therefore replace the target file directly.
                binaryWriter = new System.IO.BinaryWriter(System.IO.File.Open(fullPath, System.IO.FileMode.Create), Encoding.GetEncoding("shift_jis"));

                // ロック文字を先頭に出力する(0x0000)
                Encoding encode = Encoding.GetEncoding("shift-jis");
                short LOCKED = 0;
                // BinaryWriter writes a short as two little-endian bytes, so the file begins with
                // two zero bytes.
                binaryWriter.Write(LOCKED);

                // 共通ヘッダ情報を出力
                string outputStrings = "[作成者]" + "\n";
                outputStrings += "作成者=" + this.textBoxAuthor.Text + "\n";
                outputStrings += "[原著作権者]" + "\n";
                outputStrings += "原著作権者=" + this.originalAuthor + "\n";
                outputStrings += "[オリジナルファイル]" + "\n";
                outputStrings += "Original File=" + this.nativeFileName + "\n";
                // Writing a byte array emits raw bytes. Writing the string itself would add
                // BinaryWriter's length prefix and break the text header format.
                binaryWriter.Write(encode.GetBytes(outputStrings));


                // The source is opened read-only. For Change it is the very file that is replaced
                // afterward, which is why the output first goes to the .SDW file.
                binaryReader = new System.IO.BinaryReader(System.IO.File.Open(this.originalFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read), Encoding.GetEncoding(ENCODING_NAME));

                // A layouted source gets only the marker line. The copy that follows then appends
                // the whole source from its start.
                if (this.isLayoutedProblem)
                {
                    outputStrings = "[問題実体]" + "\n";
                    binaryWriter.Write(encode.GetBytes(outputStrings));
                }
                else
                {
                    // 登録元問題の開始位置を検索
                    char[] charArray = new char[0x3E8 + 1];
                    // Otherwise the source is scanned in chunks of 0x3E8 characters until a chunk
                    // contains the marker line. From that chunk the text is written from the
                    // marker onward, so the source's own header is replaced by the new one. If the
                    // marker never appears, the loop reads to the end and the later copy adds
                    // nothing.
                    while (binaryReader.PeekChar() != -1)
                    {
                        charArray = binaryReader.ReadChars(0x3E8);
                        string seachString = new string(charArray);
                        int searchResult = seachString.IndexOf("[問題実体]\n");
                        if (searchResult != -1)
                        {
                            // 発見したら問題の開始以降をファイル出力
                            binaryWriter.Write(encode.GetBytes(seachString.Substring(searchResult)));
                            break;
                        }
                    }
                }

                // 読みこんだバイナリを出力
                binaryReader.BaseStream.CopyTo(binaryWriter.BaseStream);

                // ファイルを閉じる
                binaryReader.Close();
                // Both files must be closed before the temporary file is copied over the source.
                binaryWriter.Close();

                // 変更・登録元自身への上書きの場合は作成したファイルをコピーした上で削除
                if (replacesSource)
                {
                    // After a successful write the temporary file replaces the source. If the
                    // copy fails, the .SDW file is left in place and null is returned.
                    if (GlobalMethod.FileCopy(fullPath, this.originalFilePath) != true)
                    {
                        return null;
                    }
                    // The temporary file is deleted only after the copy succeeded.
                    GlobalMethod.FileDelete(fullPath);
                }
                // それ以外では解説ファイルがあればコピー
                else
                {
                    // The explanation file's path is derived from the new problem path, so it
                    // lands beside the new file.
                    string originalExpFilePath = GlobalMethod.GetExplanationFilePathFromProblemFilePath(fullPath);
                    string expFilePath = GlobalMethod.GetExplanationFilePathFromProblemFilePath(this.originalFilePath);
                    // A source without an explanation file is not an error. Only a failed copy
                    // returns null, and the problem file already written stays in place.
                    if (System.IO.File.Exists(expFilePath))
                    {
                        if (GlobalMethod.FileCopy(expFilePath, originalExpFilePath) != true)
                        {
                            return null;
                        }
                    }
                }
                // This is the path relative to the target folder, not fullPath. saveProblemInfo
                // expects this relative path.
                return fileName;
            }
            catch (System.Exception)
            {
                // Any failure, including a missing source or an encoding error, closes the open
                // files and returns null.
                if (binaryReader != null) binaryReader.Close();
                if (binaryWriter != null) binaryWriter.Close();
                return null;
            }
        }

        /// <summary>指定した情報を格納して、登録先のproblem_info.xmlを作成・更新する</summary>
        private bool saveProblemInfo(string fileName, XElement conditionElement)
        {
            // This runs only after createProblem returned a name. Without a name, the index is
            // left untouched.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return false;
            }

            // 登録先のDirectory名
            var outDir = RegisterToUserDatabase.GetTargetDirectory(this.RegisterTarget);
            if (outDir == null)
            {
                return false;
            }

            var problemElement = new XElement("problem");

            // 登録対象に登録元の原著作権者情報を登録する
            if (string.IsNullOrEmpty(this.originalAuthor) == false)
            {
                // originalauthor is written only when it is non-empty, so entries without an
                // original author carry no such attribute.
                problemElement.SetAttributeValue("originalauthor", this.originalAuthor);
            }

            problemElement.SetAttributeValue("author", this.textBoxAuthor.Text);
            problemElement.Add(
                new XElement("title", this.textBoxTitle.Text)
            );
            // Together, idxpath and filepath identify an entry. The edit constructor reads this
            // same pair back to locate the file.
            problemElement.SetAttributeValue("idxpath", this.RegisterTarget.Directory);
            problemElement.SetAttributeValue("filepath", fileName);
            problemElement.Add(conditionElement);

            // 既存のXmlファイルが存在する場合は読み込んで、なければ新たに作成
            var filePath = System.IO.Path.Combine(outDir, "problem_info.xml");
            XDocument outputProblemInfoDocument = new XDocument();
            // An existing index is loaded and updated. Otherwise a new document with a "problems"
            // root is started.
            if (System.IO.File.Exists(filePath))
            {
                outputProblemInfoDocument = XDocument.Load(filePath);
            }
            else
            {
                outputProblemInfoDocument.Add(new XElement("problems"));
            }

            // 更新対象、また、更新不要の場合でも変更が入っている可能性があるので該当問題をすげ替える
            var targetProblem = outputProblemInfoDocument.Root.Elements("problem")
                .Where(problem => string.Equals((string)problem.Attribute("filepath"), fileName, StringComparison.OrdinalIgnoreCase)
                                  && string.Equals((string)problem.Attribute("idxpath"), this.RegisterTarget.Directory, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
            // The match ignores case on both filepath and idxpath. A match is replaced whole, so
            // attributes that are not rebuilt here are dropped, and a new key is appended.
            if (targetProblem == null)
            {
                outputProblemInfoDocument.Root.Add(problemElement);
            }
            else
            {
                targetProblem.ReplaceWith(problemElement);
            }
            // 追加した問題または更新した問題が処理対象となるので選択
            this.RegisterElement = problemElement;

            // ファイル対象を除いて他全体に設定する情報を追加
            outputProblemInfoDocument.Root.SetAttributeValue("fileversion", (string)this.ucSearchDetailMain.DataSourceDocument.Root.Attribute("fileversion") ?? string.Empty);
            // The root's id and name are overwritten on every save with the current target's
            // values, together with the search information's fileversion, which becomes empty when
            // absent.
            outputProblemInfoDocument.Root.SetAttributeValue("id", this.RegisterTarget.ID);
            outputProblemInfoDocument.Root.SetAttributeValue("name", this.RegisterTarget.Name);

            // Xmlファイルを保存
            GlobalMethod.SaveXDocument(outputProblemInfoDocument, filePath);
            // This reports success once SaveXDocument has been called.
            return true;
        }

        /// <summary>プロパティにより設定する保存先に条件ファイルを作成する</summary>
        /// <returns>作成してファイルが正常に登録されたらTrueを返す</returns>
        private bool register(RegisterMode registerMode)
        {
            // Validation runs before any file is touched. A null result means a message has
            // already been shown.
            var condition = this.prepareRegister();
            if (condition != null)
            {
                // Steps run in a fixed order: the file is written first and the index second, so
                // an index entry is never added for a file that failed to write.
                var fileName = this.createProblem(registerMode);
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return false;
                }

                var resultSaveProblemInfo = saveProblemInfo(fileName, condition);

                // N/F項番3806 登録元を削除 対応 Start
                if (resultSaveProblemInfo == true)
                {
                    // The source is deleted only after the index was saved and the option box is
                    // checked. That box lives in the panel that IsLayout hides.
                    if (this.checkBoxOption.IsChecked == true)
                    {
                        this.deleteOriginalUserProblem();
                    }
                }
                // N/F項番3806 登録元を削除 対応 End

                this.Problem = createProblemInfo();

                // Problem is rebuilt even when saving failed. It is null when RegisterElement was
                // never set, but the return value reflects only the index save.
                return resultSaveProblemInfo;
            }
            return false;
        }

        /// <summary>
        /// 変更時に、必要に応じて元問題を削除する
        /// </summary>
        private void deleteOriginalUserProblem()
        {
            // Shared prefix for the three failure messages below. A deletion failure is reported
            // but does not change register's result.
            string msg = "登録元のユーザー問題を削除するよう設定しましたが、\n";
            try
            {
                // A blank source path is skipped silently.
                if (string.IsNullOrWhiteSpace(this.originalFilePath))
                {
                    // ファイルパスが取得できていない場合は削除しない
                    return;
                }

                // 登録元の問題ファイルと解説ファイルを削除
                GlobalMethod.FileDelete(this.originalFilePath);
                // The explanation file is deleted using the path derived from the source. This
                // happens after the problem file, and only if the first deletion did not throw.
                string expFilePath = GlobalMethod.GetExplanationFilePathFromProblemFilePath(this.originalFilePath);
                GlobalMethod.FileDelete(expFilePath);
            }
            catch (System.IO.IOException)
            {
                // IOException covers files in use. Access and unknown errors each get their own
                // message from the catches below.
                MessageBoxEx.Show(msg + "使用中のファイルであるため削除できませんでした。", System.Windows.MessageBoxImage.Warning);
            }
            catch (System.UnauthorizedAccessException)
            {
                MessageBoxEx.Show(msg + "アクセス権限がないため削除できませんでした。", System.Windows.MessageBoxImage.Warning);
            }
            catch (System.Exception)
            {
                MessageBoxEx.Show(msg + "不明なエラーが発生したため削除できませんでした。", System.Windows.MessageBoxImage.Warning);
            }
        }
        #endregion

        private void buttonDispSettingInformation_Click(object sender, RoutedEventArgs e)
        {
            // This restores the detail control's settings-information dialog to its normal window
            // state.
            this.ucSearchDetailMain.dialogWindowSettingInformation.WindowState = Infragistics.Controls.Interactions.WindowState.Normal;
        }

        /// <summary>
        /// ヘルプボタン押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // The topic comes from helpID, which the constructor chose for the window's mode.
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, this.helpID);
        }

        // ヘルプのトピックID
        readonly string helpID;

        /// <summary>
        /// Builds the ProblemInfo returned to the caller. It needs RegisterElement, which
        /// saveProblemInfo sets, plus a target and loaded search information, and returns null
        /// otherwise.
        /// </summary>
        private ProblemInfo createProblemInfo()
        {
            if (this.RegisterTarget == null || this.RegisterElement == null || this.ucSearchDetailMain == null || this.ucSearchDetailMain.DataSourceDocument == null)
            {
                return null;
            }

            // The condition tree and the problem entry receive a matching pair: type id "0" in the
            // component group, and item id "1" in the problem's items.
            var conditionElement = this.createConditionXmlForUDB();
            var problemInformationsElement = createProblemXmlForUDB();

            var factory = new ProblemInfoDelayedFactory();
            factory.OriginalConditionXmlData = conditionElement;
            factory.ConditionXmlData = conditionElement;
            factory.SourceElement = problemInformationsElement;
            // The new ProblemInfo starts with an empty sibling list. The same condition element
            // serves as both the original and the current conditions.
            factory.SiblingsProblems = new ObservableCollection<ProblemInfo>();
            factory.SearchMethod = "filename";
            return factory.CreateProblemInfo();
        }

        /// <summary>ユーザーデータベースから登録された情報を持った条件Xmlを作成する</summary>
        private XElement createConditionXmlForUDB()
        {
            // Null is returned when there is no search information, and createProblemInfo passes
            // that on to the factory.
            if (this.ucSearchDetailMain == null || this.ucSearchDetailMain.DataSourceDocument == null || this.ucSearchDetailMain.DataSourceDocument.Root == null)
            {
                return null;
            }
            else
            {
                // 構成要素にユーザーデータベースを追加
                XElement element = new XElement(this.ucSearchDetailMain.DataSourceDocument.Root);
                // The first items group of class "component" is extended. If none exists, such a
                // group is created and appended.
                var component = element.Elements("items").Where(e => string.Equals((string)e.Attribute("class"), "component")).FirstOrDefault();
                if (component == null)
                {
                    component = new XElement("items"
                        , new XAttribute("name", "構成要素")
                        , new XAttribute("class", "component"));
                    element.Add(component);
                }
                // The type added here, with id "0" and two items, is what the item in
                // createProblemXmlForUDB refers to.
                component.Add(
                    new XElement("type"
                        , new XAttribute("id", "0")
                       , new XAttribute("name", "データベース")
                       , new XElement("item"
                           , new XAttribute("name", "データベース問題")
                           , new XAttribute("id", "0"))
                       , new XElement("item"
                           , new XAttribute("name", "ユーザーデータベース問題")
                           , new XAttribute("id", "1")))
                    );

                // The XElement copy constructor makes a deep copy, so the detail control's own
                // document keeps no extra type.
                return element;
            }
        }

        /// <summary>ユーザーデータベースから登録された情報を持った問題Xmlを作成する</summary>
        private XElement createProblemXmlForUDB()
        {
            // Without a saved entry there is nothing to copy.
            if (this.RegisterElement == null)
            {
                return null;
            }
            // The copy keeps RegisterElement, and with it the written index, free of the extra
            // item.
            XElement element = new XElement(this.RegisterElement);
            var items = element.Element("items");
            if (items == null)
            {
                items = new XElement("items");
                element.Add(items);
            }
            // This item marks the entry as a user database problem. Class component, type "0" and
            // id "1" match the type added to the condition tree.
            items.Add(
                new XElement("item"
                    , new XAttribute("class", "component")
                    , new XAttribute("type", "0")
                    , new XAttribute("id", "1")
                   )
            );
            return element;
        }
    }
}
