using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSelectSearchTarget.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSelectSearchTarget : UserControl
    {
        /// <summary>対象を選択した時の処理へのデリゲート</summary>
        public delegate void SelectedTargetEventHandler(Target selectedCategory);
        /// <summary>対象を選択した時の処理へのデリゲート</summary>
        public event SelectedTargetEventHandler TargetSelected;
        /// <summary>検索初期設定情報</summary>
        private SearchInit searchInit;
        /// <summary>前回選択した検索対象グループの情報を読み込むかどうか</summary>
        public bool? IsLoadLastSearchInit { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="searchInit">検索初期設定情報</param>
        /// <param name="isLoadLastSearchInit">検索初期設定情報の前回情報読み込みフラグ</param>
        /// <param name="type">リストに表示する対象のタイプ。true：結果指定検索ボタン　false：関連検索ボタン</param>
        public UCSelectSearchTarget(SearchInit searchInit, bool? isLoadLastSearchInit, bool type) 
        {
            InitializeComponent();

            this.searchInit = searchInit;
            this.IsLoadLastSearchInit = isLoadLastSearchInit;

            // 辞書と類語集の場合はヘッダの文言を修正
            if (!type)
            {
                // When type is false, the header text is replaced. When type is true, the texts
                // from the XAML are kept.
                this.labelDirective.Content = "ボタンをクリックして対象を選択してください。";
                this.labelFilter.Content = "対象の絞り込み";
            }
        }

        /// <summary>
        /// 対象をキーワードで絞り込む機能の処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">絞り込みボタンを押したときの情報</param>
        private void buttonTextFilter_Click(object sender, RoutedEventArgs e)
        {
            this.filterBookUpdate();
        }

        /// <summary>
        /// 対象キーワード絞込テキストボックスの処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">キーがおされたときの情報</param>
        private void textBoxFilterText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return applies the filter. Other keys only edit the text.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this.filterBookUpdate();
            }
        }

        /// <summary>
        /// キーワード絞込のクリア機能の処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">絞込クリアボタンを押したときの情報</param>
        private void buttonTextFilterClear_Click(object sender, RoutedEventArgs e)
        {
            // 絞り込み用テキストボックスをクリア
            this.textBoxFilterText.Text = string.Empty;
            // The filter is refreshed after the text is emptied, so every entry allowed by the
            // group and package filters comes back.
            this.filterBookUpdate();
        }

        /// <summary>
        /// グループを選択された時の処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">選択内容が変更になった時の情報</param>
        private void listBoxGroupSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // パッケージをフィルターしたものを表示
            this.filterPackageUpdate();
            // 対象をフィルターしたものを表示
            this.filterBookUpdate();
            // 区分をフィルターしたものを表示
            this.filterCategoryUpdate();
        }

        /// <summary>
        /// パッケージを選択された時の処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">選択内容が変更になった時の情報</param>
        private void listBoxPackageSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 対象をフィルターしたものを表示
            this.filterBookUpdate();
            // 区分をフィルターしたものを表示
            this.filterCategoryUpdate();
        }

        #region 絞込設定

        /// <summary>
        /// パッケージ表示用
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">フィルターした情報</param>
        private void packageCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            TargetGroup target = e.Item as TargetGroup;

            if (GlobalMethod.SearchTargetData != null)
            {
                TargetGroup selectedGroup = this.listBoxGroupSelector.SelectedItem as TargetGroup;
                if (selectedGroup != null)
                {
                    // A group whose ID is empty acts as "all groups": every package stays visible,
                    // whatever its GroupIDs hold.
                    if (selectedGroup.ID == String.Empty)
                    {
                        e.Accepted = true;
                        return;
                    }

                    // (Ver3.x)XDocument化に伴い、対象グループの選択方法を変更
                    ObservableCollection<string> groupID = target.GroupIDs;
                    // A package with no GroupIDs is never tied to a group, so it is listed under
                    // every group.
                    if (groupID == null)
                    {
                        e.Accepted = true;
                    }
                    else
                    {
                        // A package is kept only when the selected group's ID appears in its
                        // GroupIDs. The match is exact and case-sensitive.
                        string hoge = groupID.FirstOrDefault(id => id == selectedGroup.ID);
                        if (hoge != null)
                        {
                            e.Accepted = true;
                        }
                        else
                        {
                            e.Accepted = false;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// 区分表示用
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">フィルターした情報</param>
        private void categoryCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Target target = e.Item as Target;

            e.Accepted = this.filterTarget(target);
        }

        /// <summary>
        /// 対象表示用
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">フィルターした情報</param>
        private void bookCollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            Target target = e.Item as Target;

            // テキストが指定されている場合
            if (!string.IsNullOrWhiteSpace(this.textBoxFilterText.Text))
            {
                string filterText = this.textBoxFilterText.Text;
                string targetText = target.Name;

                // 絞り込みテキストを半角に変換
                filterText = Microsoft.VisualBasic.Strings.StrConv(filterText, Microsoft.VisualBasic.VbStrConv.Narrow, 0);
                // 対象表示テキストを半角に変換
                targetText = Microsoft.VisualBasic.Strings.StrConv(targetText, Microsoft.VisualBasic.VbStrConv.Narrow, 0);

                // The text filter runs before the package check, so an entry rejected by text
                // skips the package work.
                if (!targetText.Contains(filterText))
                {
                    e.Accepted = false;
                    return;
                }
            }

            // テキストは一致しているので、絞込対象が選択されているか調べる
            e.Accepted = this.filterTarget(target);
        }

        /// <summary>
        /// 対象ごとの領域
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void buttonTarget_Click(object sender, RoutedEventArgs e)
        {
            // Clicks can come from any element inside the button template. Only elements whose
            // DataContext is a Target are handled.
            if (((FrameworkElement)e.OriginalSource).DataContext is Target)
            {
                Target target = ((FrameworkElement)e.OriginalSource).DataContext as Target;

                if (this.searchInit != null)
                {
                    // The last group, package and target are stored before the event is raised, so
                    // a handler reading searchInit sees this choice.
                    this.setSearchInit(target);
                }

                this.TargetSelected(target);
            }
        }

        #endregion 絞込設定

        /// <summary>
        /// ウィンドウ表示時の処理
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Targets.Xmlの取得内容引き渡し
            this.DataContext = GlobalMethod.SearchTargetData;

            // 検索初期設定情報引き渡し
            if (this.IsLoadLastSearchInit != false && this.searchInit != null)
            {
                // A null IsLoadLastSearchInit counts as "load", the same as true. Only an explicit
                // false skips restoring the last group and package.
                TargetGroup leftSelect = GlobalMethod.SearchTargetData.GroupCollection.GetTargetGroupFromID(this.searchInit.LastSearchGroup);
                if (leftSelect != null)
                {
                    this.listBoxGroupSelector.SelectedItem = leftSelect;
                }
                else
                {
                    // If the saved group ID no longer exists, the first entry is selected so the
                    // list never starts with no selection.
                    this.listBoxGroupSelector.SelectedIndex = 0;
                }
                TargetGroup rightSelect = GlobalMethod.SearchTargetData.PackageGroupCollection.GetTargetGroupFromID(this.searchInit.LastSearchPackage);
                if (rightSelect != null)
                {
                    this.listBoxPackageSelector.SelectedItem = rightSelect;
                }
                else
                {
                    this.listBoxPackageSelector.SelectedIndex = 0;
                }
            }
            // This is reset after the first load, so a later Loaded event (for example, when the
            // control is re-parented) keeps the user's current choice instead of restoring the
            // saved one.
            this.IsLoadLastSearchInit = false;

            // 表示用フィルター
            this.filterBookUpdate();
            this.filterCategoryUpdate();
            this.listBoxGroupSelector.Focus();
        }

        /// <summary>
        /// 検索対象をカスタマイズ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void buttonCustomizeSearchTarget_Click(object sender, RoutedEventArgs e)
        {
            SearchTarget libraryData = GlobalMethod.SearchTargetData;
            // The editor works on a copy. If the dialog is cancelled, the live data and its custom
            // groups stay untouched.
            SearchTarget customCloneSearchTarget = new SearchTarget(libraryData);
            customCloneSearchTarget.CustomGroupCollection = new CustomizeSearchTarget.CustomTargetGroupCollection(libraryData.CustomGroupCollection);
            // The editor always starts with at least one custom group row, even when none have
            // been saved yet.
            if (customCloneSearchTarget.CustomGroupCollection.Count == 0)
            {
                customCloneSearchTarget.CustomGroupCollection.AddTail();
            }            

            CustomizeSearchTargetWindow customizeSearchTargetWindow = new CustomizeSearchTargetWindow();
            customizeSearchTargetWindow.Owner = Window.GetWindow(this);
            customizeSearchTargetWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            customizeSearchTargetWindow.ShowInTaskbar = false;
            customizeSearchTargetWindow.customSearchTarget.SearchTargetData = customCloneSearchTarget;

            if (customizeSearchTargetWindow.ShowDialog() == true)
            {                
                // The current selection is read before the collections are replaced, because
                // UpdateSearchTarget may rebuild the lists the ListBox is bound to.
                TargetGroup oldSelect = this.listBoxGroupSelector.SelectedValue as TargetGroup;
                // The old index is restored only when a custom group was selected. In every other
                // case the first group is selected.
                bool isCustom = oldSelect != null && oldSelect.IsCustomized;
                int oldIndex = this.listBoxGroupSelector.SelectedIndex;
                // The order matters: first adopt the edited groups, then rebuild the derived
                // collections, then save, so the saved XML matches what is shown.
                libraryData.CustomGroupCollection = customCloneSearchTarget.CustomGroupCollection;
                libraryData.UpdateSearchTarget();
                libraryData.SaveCustomGroupCollectionXml();
                this.listBoxGroupSelector.SelectedIndex = isCustom ? oldIndex : 0;
                this.listBoxPackageSelector.SelectedIndex = 0;
                // The filter text is cleared so that newly edited groups are not hidden by an old
                // keyword.
                this.textBoxFilterText.Text = string.Empty;
                this.filterBookUpdate();
            }
        }

        /// <summary>
        /// フィルタを適用する(detailsView)
        /// </summary>
        private void filterPackageUpdate()
        {
            System.ComponentModel.ICollectionView v = System.Windows.Data.CollectionViewSource.GetDefaultView(this.listBoxPackageSelector.ItemsSource);
            if (v != null)
            {
                v.Refresh();
            }
        }

        /// <summary>
        /// フィルタを適用する(detailsView)
        /// </summary>
        private void filterBookUpdate()
        {
            // The standard and custom book lists share bookCollectionViewSource_Filter. Both are
            // refreshed together so they stay in step with the filter text.
            System.ComponentModel.ICollectionView v = System.Windows.Data.CollectionViewSource.GetDefaultView(this.itemsControlBook.ItemsSource);
            if (v != null)
            {
                v.Refresh();
            }

            System.ComponentModel.ICollectionView v2 = System.Windows.Data.CollectionViewSource.GetDefaultView(this.customItemsControlBook.ItemsSource);
            if (v2 != null)
            {
                v2.Refresh();
            }
        }

        /// <summary>
        /// 区分フィルタを適用する(detailsView)
        /// </summary>
        private void filterCategoryUpdate()
        {
            System.ComponentModel.ICollectionView v = System.Windows.Data.CollectionViewSource.GetDefaultView(this.itemsControlCategory.ItemsSource);
            if (v != null)
            {
                v.Refresh();
            }
        }

        /// <summary>
        /// 対象がフィルファに引っかかるかの判定
        /// </summary>
        /// <param name="target">判定したい対象</param>
        /// <returns>true：表示する　false：表示しない</returns>
        private bool filterTarget(Target target)
        {
            // 対象がnullの場合falseを返す
            if (target == null)
            {
                // A null item, for example one that is not a Target, is always hidden.
                return false;
            }

            // パッケージが選択されている場合は、選択されているパッケージに関連する対象以外はfalseを返す
            if (this.listBoxPackageSelector.ItemsSource != null)
            {
                TargetGroup selectedPackage = this.listBoxPackageSelector.SelectedItem as TargetGroup;
                if (selectedPackage != null)
                {
                    // A package whose ID is empty acts as "all packages". The target is shown if
                    // it belongs to any package still in the package view. That view is already
                    // narrowed by the group filter, so the selected group limits the result
                    // indirectly.
                    if (selectedPackage.ID == String.Empty)
                    {
                        // This loop walks the filtered view, not the full PackageGroupCollection,
                        // so packages hidden by the group filter do not count.
                        foreach (var hoge in this.listBoxPackageSelector.ItemsSource)
                        {
                            selectedPackage = hoge as TargetGroup;
                            if (selectedPackage.ID != null)
                            {
                                ObservableCollection<string> groupID = target.GroupIDs;
                                string groups = groupID.FirstOrDefault(id => id == selectedPackage.ID);
                                if (groups != null)
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                    else
                    {
                        ObservableCollection<string> groupID = target.GroupIDs;
                        string groups = groupID.FirstOrDefault(id => id == selectedPackage.ID);
                        if (groups != null)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }       

            // パッケージが選択されていない場合は表示
            return true;
        }

        private void setSearchInit(Target target)
        {
            if (this.searchInit == null)
            {
                return;
            }

            if (target != null)
            {
                string groupID = string.Empty;
                if (GlobalMethod.SearchTargetData != null)
                {
                    if (this.listBoxGroupSelector.ItemsSource != null)
                    {
                        TargetGroup selectGroup = this.listBoxGroupSelector.SelectedItem as TargetGroup;
                        if (selectGroup != null)
                        {
                            groupID = selectGroup.ID;
                        }
                    }
                }

                string packageID = string.Empty;
                if (GlobalMethod.SearchTargetData != null)
                {
                    if (this.listBoxPackageSelector.ItemsSource != null)
                    {
                        TargetGroup selectGroup = this.listBoxPackageSelector.SelectedItem as TargetGroup;
                        if (selectGroup != null)
                        {
                            packageID = selectGroup.ID;
                        }
                    }
                }

                // When nothing is selected in a list, an empty string is stored for it rather than
                // null.
                this.searchInit.LastSearchGroup = groupID;
                this.searchInit.LastSearchPackage = packageID;
                this.searchInit.LastSearchTarget = target.ID;
            }
        }
    }




    /// <summary>
    /// UCSetSearchConditions.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSetSearchConditions : UserControl, IDisposable
    {
        /// <summary>ページ画像の大きさを調整する関数へのデリゲート</summary>
        public delegate void SetSizeEventHandler(double paperIndexWidth);
        /// <summary>ページ画像の大きさを調整する関数へのイベント</summary>
        public event SetSizeEventHandler SetSize;

        XDocument datasourceDocument;

        public XDocument DataSource
        {
            get
            {
                return this.datasourceDocument;
            }
            set
            {
                this.datasourceDocument = value;
                // The child panels get the document before any page move, so they hold the same
                // source as the book control.
                this.ucSetSearchDetail.DataSourceDocument = this.datasourceDocument;
                this.ucSetSearchFromNumber.DataSourceDocument = this.datasourceDocument;

                if (this.datasourceDocument != null && this.datasourceDocument.Root != null)
                {
                    // The pageno attribute is optional. If it is missing or not an integer, the
                    // current page is kept.
                    string pageno = (string)this.datasourceDocument.Root.Attribute("pageno");
                    int iPageNo;
                    if (int.TryParse(pageno, out iPageNo))
                    {
                        this.ucBookControl.MovePage(iPageNo);
                    }
                }
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCSetSearchConditions(SearchInit searchInit, SearchInit.WayType wayType)
        {
            InitializeComponent();

            // Only the panel matching wayType is shown. Any other value leaves all three panels
            // collapsed.
            switch (wayType)
            {
                case SearchInit.WayType.Detail:
                    this.ucSetSearchDetail.Visibility = Visibility.Visible;
                    break;
                case SearchInit.WayType.Paper:
                    this.gridBook.Visibility = Visibility.Visible;
                    break;
                case SearchInit.WayType.Number:
                    this.ucSetSearchFromNumber.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            if (this.ucBookControl != null)
            {
                //[Note] イベント参加者がいるかどうか調べてから呼ぶ
                if (this.SetSize != null)
                {
                    this.SetSize(this.ucBookControl.IndexWidth);
                }
                this.ucBookControl.Dispose();
            }
        }        
    }

    public class ItemTypeCollection : BaseViewModel
    {
        public enum ItemsClassName
        {            
            content,
            component,
            option,
            source,
            target
        }

        private bool? isChecked;

        private ObservableCollection<ItemType> types;
        private bool searchType;
        private string name;
        private bool noWrap;

        public static ItemTypeCollection CreateItemTypeCollection(XElement conditionsElement, ItemsClassName itemsClassName)
        {
            ItemTypeCollection itemTypeCollection = new ItemTypeCollection();

            if (conditionsElement == null)
            {
                return itemTypeCollection;
            }

            // Passing false returns the XML element name, such as "content". Passing true returns
            // the display name.
            XElement itemsElement = GlobalMethod.GetItemsElement(conditionsElement, getClassInformation(itemsClassName, false));
            if (itemsElement == null)
            {
                return itemTypeCollection;
            }

            itemTypeCollection.Name = (string)itemsElement.Attribute("name");
            if (string.IsNullOrWhiteSpace(itemTypeCollection.Name))
            {
                // When the name attribute is missing or blank, the built-in display name for the
                // class is used instead.
                itemTypeCollection.Name = getClassInformation(itemsClassName, true);
            }

            if (itemsClassName == ItemsClassName.content)
            {
                itemTypeCollection.Types = getTypesCollectionForContent(itemsElement);
            }
            else
            {
                itemTypeCollection.Types = getTypeCollection(itemsElement);
            }

            // Only the exact lowercase value "or" selects OR. Blank, "and", "OR" or any other text
            // all give AND (true).
            string searchType = (string)itemsElement.Attribute("searchtype");
            if (string.IsNullOrWhiteSpace(searchType))
            {
                // 未記入の場合は規定値でAND検索
                itemTypeCollection.SearchType = true;
            }
            else if (searchType == "or")
            {
                itemTypeCollection.SearchType = false;
            }
            else
            {
                itemTypeCollection.SearchType = true;
            }

            // Only "true" or "false" change NoWrap. Any other value keeps the constructor default
            // of false.
            string gammer = (string)itemsElement.Attribute("nowrap");
            if (string.Equals(gammer, "true"))
            {
                itemTypeCollection.NoWrap = true;
            }
            else if (string.Equals(gammer, "false"))
            {
                itemTypeCollection.NoWrap = false;
            }

            return itemTypeCollection;
        }

        /// <summary>
        /// For an enum value not listed below, both strings stay empty, so the method returns an
        /// empty string.
        /// </summary>
        private static string getClassInformation(ItemsClassName itemsClassName, bool isName)
        {
            string name = string.Empty;
            string xml = string.Empty;

            switch (itemsClassName)
            {
                case ItemsClassName.content:
                    name = "目次";
                    xml = "content";
                    break;
                case ItemsClassName.component:
                    name = "構成要素";
                    xml = "component";
                    break;
                case ItemsClassName.option:
                    name = "オプション";
                    xml = "option";
                    break;
                case ItemsClassName.source:
                    name = "出典";
                    xml = "source";
                    break;
                case ItemsClassName.target:
                    name = "対象";
                    xml = "target";
                    break;
            }

            if (isName)
            {
                return name;
            }

            return xml;
        }

        private static ObservableCollection<ItemType> getTypeCollection(XElement root)
        {
            if (root == null)
            {
                return null;
            }

            // Each type element becomes an ItemType whose children are its "item" elements.
            return new ObservableCollection<ItemType>(root.Elements("type").Select(type => new ItemType { Element = type, Children = SearchItem.GetItemCollection(type, "item") }));
        }

        /// <summary>
        /// (Ver3.x)目次用検索条件作成
        /// </summary>
        private static ObservableCollection<ItemType> getTypesCollectionForContent(XElement root)
        {
            if (root == null)
            {
                return null;
            }

            ObservableCollection<ItemType> typeCollection = new ObservableCollection<ItemType>();
            foreach (XElement type in root.Elements("type"))
            {
                // A content type marked hasitemgroup="true" already holds item groups. Other types
                // get one wrapper SearchItem with a null Element, so both cases share the same
                // two-level shape of type, then group, then item.
                if ((string)type.Attribute("hasitemgroup") == "true")
                {
                    typeCollection.Add(new ItemType { Element = type, Children = SearchItem.GetItemCollection(type, null) });
                }
                else
                {
                    typeCollection.Add(new ItemType { Element = type, Children = new ObservableCollection<SearchItem> { new SearchItem { Element = null, Children = SearchItem.GetItemCollection(type, null) } } });
                }
            }
            return typeCollection;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ItemTypeCollection()
        {
            // SearchType defaults to AND (true) and NoWrap to false. These apply when the XML does
            // not override them.
            this.searchType = true;
            this.noWrap = false;
        }

        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// この検索条件に含まれる分類のリスト
        /// </summary>
        public ObservableCollection<ItemType> Types
        {
            get
            {
                return this.types;
            }

            set
            {
                if (this.types != value)
                {
                    // The check state is recomputed as soon as the new list is assigned, before
                    // the handlers below are attached.
                    this.types = value;

                    // チェック状態を設定
                    this.setIsChecked();

                    // イベント設定
                    foreach (ItemType type in this.types)
                    {
                        // A change to IsChecked or IsSelected on any child type recomputes this
                        // collection's IsChecked.
                        type.PropertyChanged += (s, ev) =>
                            {
                                if (ev.PropertyName == "IsChecked")
                                {
                                    this.setIsChecked();
                                }
                                else if (ev.PropertyName == "IsSelected")
                                {
                                    this.setIsChecked();
                                }
                            };
                    }

                    OnPropertyChanged("Types");
                }
            }
        }

        /// <summary>
        /// 種別の選択状態が変わった時の処理
        /// </summary>
        private void setIsChecked()
        {
            // The result is true when at least one type has IsSelected that is not false and
            // IsChecked that is not true. For example, a type with IsSelected true and IsChecked
            // null counts, so the result is true. If every type has IsSelected false, the result
            // is false.
            var matchTypes = this.types.Where(type => type.IsSelected != false && type.IsChecked != true);
            if (matchTypes != null && matchTypes.Count() > 0)
            {
                this.IsChecked = true;
            }
            else
            {
                this.IsChecked = false;
            }
        }

        /// <summary>
        /// 検索条件同士を「And検索」または「or検索」で検索するかどうか
        /// </summary>
        public bool SearchType
        {
            get
            {
                return this.searchType;
            }

            set
            {
                if (this.searchType != value)
                {
                    this.searchType = value;
                    OnPropertyChanged("SearchType");
                }
            }
        }

        /// <summary>
        /// 条件名
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 折り返し禁止
        /// </summary>
        public bool NoWrap
        {
            get
            {
                return this.noWrap;
            }

            set
            {
                if (this.noWrap != value)
                {
                    this.noWrap = value;
                    OnPropertyChanged("NoWrap");
                }
            }
        }

        public void SetConditionToType(IEnumerable<XElement> items, DatabaseEngine.ItemIDChanger changer, string className)
        {
            // A null input leaves the current conditions unchanged.
            if (items == null)
            {
                return;
            }

            if (this.Types != null)
            {
                foreach (ItemType type in this.Types)
                {
                    // Items are matched to a type when the item's "type" attribute equals the type
                    // element's "id" attribute.
                    IEnumerable<XElement> matchItems = items.Where(i =>(string)i.Attribute("type") == (string)type.Element.Attribute("id"));
                    if (matchItems != null)
                    {
                        // The type id is passed along so the children can tag the conditions they
                        // build.
                        type.SetConditionToChildren(matchItems, changer, className, (string)type.Element.Attribute("id"));
                    }
                }
            }
        }

        public void SetConditionToType(XElement item, DatabaseEngine.ItemIDChanger changer)
        {
            if (item == null)
            {
                return;
            }

            // The class comes from the item element itself, unlike the other overload, where the
            // caller supplies it.
            string className = (string)item.Attribute("class");
            if (this.Types != null)
            {
                foreach (XElement type in item.Elements("type"))
                {
                    // Only the first type with a matching id receives the conditions. Type
                    // elements with no match are ignored.
                    ItemType matchType = this.Types.Where(setType => (string)setType.Element.Attribute("id") == (string)type.Attribute("id")).FirstOrDefault();
                    if (matchType != null)
                    {
                        matchType.SetConditionToChildren(type, changer, className, (string)type.Attribute("id"));
                    }
                }
            }
        }
    }
}
