/*
 * A WPF user control lets the user pick a search target: a group list and a package list narrow
 * which targets and categories appear, and a text box narrows targets further by name. Selection
 * and button handlers call Refresh on the default views of the lists' ItemsSource so their filter
 * handlers run again, and those filters read the current list-box selections and filter text. On
 * load, DataContext is set to GlobalMethod.SearchTargetData and the group and package saved in
 * searchInit are restored once. Clicking a target writes the selected group, package and target
 * IDs into searchInit and then raises TargetSelected.
 */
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
            // InitializeComponent has to run first, because it creates labelDirective and
            // labelFilter, which the lines below change.
            InitializeComponent();

            this.searchInit = searchInit;
            // Page_Loaded reads this flag and then sets it to false, so the saved selection is
            // restored on the first load only.
            this.IsLoadLastSearchInit = isLoadLastSearchInit;

            // 辞書と類語集の場合はヘッダの文言を修正
            if (!type)
            {
                // Only when type is false are the header texts replaced; when type is true the
                // texts from the XAML stay.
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
            // The text filter is applied only here and on Return, not on each keystroke, because
            // bookCollectionViewSource_Filter reads textBoxFilterText only when the book views are
            // refreshed.
            this.filterBookUpdate();
        }

        /// <summary>
        /// 対象キーワード絞込テキストボックスの処理
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">キーがおされたときの情報</param>
        private void textBoxFilterText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Other keys only edit the text and leave the list as it is.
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
            // Refreshing after the text is cleared removes the text criterion, but targets are
            // still filtered by the selected package.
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
            // Packages are shown according to the selected group; when there is no search data or
            // no group is selected, e.Accepted is left at its default of true.
            TargetGroup target = e.Item as TargetGroup;

            if (GlobalMethod.SearchTargetData != null)
            {
                TargetGroup selectedGroup = this.listBoxGroupSelector.SelectedItem as TargetGroup;
                if (selectedGroup != null)
                {
                    // A group with an empty ID acts as "all groups", so every package is accepted.
                    if (selectedGroup.ID == String.Empty)
                    {
                        e.Accepted = true;
                        return;
                    }

                    // (Ver3.x)XDocument化に伴い、対象グループの選択方法を変更
                    ObservableCollection<string> groupID = target.GroupIDs;
                    // A package with no GroupIDs is listed under every group.
                    if (groupID == null)
                    {
                        e.Accepted = true;
                    }
                    else
                    {
                        // For example, with group "G1" selected, a package whose GroupIDs are
                        // {"G1","G2"} is accepted and one with {"G2"} is rejected.
                        string matchedGroupID = groupID.FirstOrDefault(id => id == selectedGroup.ID);
                        if (matchedGroupID != null)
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

            // Categories are filtered by the package selection only; the filter text does not
            // apply to them.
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
                // Both strings are turned to narrow (half-width) characters, so full-width "ＡＢ"
                // typed by the user and a name "ABC Manual" both become plain "AB" and "ABC
                // Manual", and the match succeeds; the Contains check is case-sensitive.
                string filterText = this.textBoxFilterText.Text;
                string targetText = target.Name;

                // 絞り込みテキストを半角に変換
                filterText = Microsoft.VisualBasic.Strings.StrConv(filterText, Microsoft.VisualBasic.VbStrConv.Narrow, 0);
                // 対象表示テキストを半角に変換
                targetText = Microsoft.VisualBasic.Strings.StrConv(targetText, Microsoft.VisualBasic.VbStrConv.Narrow, 0);

                // A target whose name fails the text match is rejected without checking the
                // package.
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
            // OriginalSource is the element that was clicked; its DataContext is expected to be
            // the Target of that item, and clicks on elements bound to anything else are ignored.
            if (((FrameworkElement)e.OriginalSource).DataContext is Target)
            {
                Target target = ((FrameworkElement)e.OriginalSource).DataContext as Target;

                // searchInit is updated before the event is raised, so handlers of TargetSelected
                // already see the new last-search values.
                if (this.searchInit != null)
                {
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
                // A null flag is handled like true here. A saved group ID that is not found falls
                // back to the first entry.
                TargetGroup leftSelect = GlobalMethod.SearchTargetData.GroupCollection.GetTargetGroupFromID(this.searchInit.LastSearchGroup);
                if (leftSelect != null)
                {
                    this.listBoxGroupSelector.SelectedItem = leftSelect;
                }
                else
                {
                    this.listBoxGroupSelector.SelectedIndex = 0;
                }
                // The package list is restored the same way, independently of the group result.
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
            // Setting the flag to false keeps a later Loaded event from overwriting selections the
            // user has made since.
            this.IsLoadLastSearchInit = false;

            // 表示用フィルター
            this.filterBookUpdate();
            this.filterCategoryUpdate();
            // Focus goes to the group list.
            this.listBoxGroupSelector.Focus();
        }

        /// <summary>
        /// 検索対象をカスタマイズ
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">イベント</param>
        private void buttonCustomizeSearchTarget_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits a separate SearchTarget whose custom group collection is newly
            // constructed from the library one; libraryData.CustomGroupCollection is replaced only
            // when the dialog returns true.
            SearchTarget libraryData = GlobalMethod.SearchTargetData;
            SearchTarget customCloneSearchTarget = new SearchTarget(libraryData);
            customCloneSearchTarget.CustomGroupCollection = new CustomizeSearchTarget.CustomTargetGroupCollection(libraryData.CustomGroupCollection);
            // AddTail is called on the new collection only when it has no custom groups, before
            // the dialog opens.
            if (customCloneSearchTarget.CustomGroupCollection.Count == 0)
            {
                customCloneSearchTarget.CustomGroupCollection.AddTail();
            }            

            CustomizeSearchTargetWindow customizeSearchTargetWindow = new CustomizeSearchTargetWindow();
            customizeSearchTargetWindow.Owner = Window.GetWindow(this);
            customizeSearchTargetWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            customizeSearchTargetWindow.ShowInTaskbar = false;
            customizeSearchTargetWindow.customSearchTarget.SearchTargetData = customCloneSearchTarget;

            // ShowDialog returns a nullable bool; false or null discards the edited copy.
            if (customizeSearchTargetWindow.ShowDialog() == true)
            {                
                // The old selection is read before libraryData is updated, because it decides
                // which index is selected afterwards.
                TargetGroup oldSelect = this.listBoxGroupSelector.SelectedValue as TargetGroup;
                bool isCustom = oldSelect != null && oldSelect.IsCustomized;
                int oldIndex = this.listBoxGroupSelector.SelectedIndex;
                // The edited collection is assigned first, then the search target is updated, then
                // it is saved.
                libraryData.CustomGroupCollection = customCloneSearchTarget.CustomGroupCollection;
                libraryData.UpdateSearchTarget();
                libraryData.SaveCustomGroupCollectionXml();
                // If a customized group was selected before, the same index is selected again;
                // otherwise the first group is. For example, with a custom group at index 3, index
                // 3 is selected; with a built-in group at index 1, index 0 is selected.
                this.listBoxGroupSelector.SelectedIndex = isCustom ? oldIndex : 0;
                this.listBoxPackageSelector.SelectedIndex = 0;
                this.textBoxFilterText.Text = string.Empty;
                this.filterBookUpdate();
            }
        }

        /// <summary>
        /// フィルタを適用する(detailsView)
        /// </summary>
        private void filterPackageUpdate()
        {
            // GetDefaultView returns null when ItemsSource is null, such as before DataContext is
            // set, so the refresh is skipped then.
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
            // The regular and the custom target lists are separate views, and both must be
            // refreshed so the text and package filters apply to each.
            System.ComponentModel.ICollectionView bookView = System.Windows.Data.CollectionViewSource.GetDefaultView(this.itemsControlBook.ItemsSource);
            if (bookView != null)
            {
                bookView.Refresh();
            }

            System.ComponentModel.ICollectionView customBookView = System.Windows.Data.CollectionViewSource.GetDefaultView(this.customItemsControlBook.ItemsSource);
            if (customBookView != null)
            {
                customBookView.Refresh();
            }
        }

        /// <summary>
        /// 区分フィルタを適用する(detailsView)
        /// </summary>
        private void filterCategoryUpdate()
        {
            // Refreshing reruns categoryCollectionViewSource_Filter against the current package
            // selection.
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
                return false;
            }

            // パッケージが選択されている場合は、選択されているパッケージに関連する対象以外はfalseを返す
            if (this.listBoxPackageSelector.ItemsSource != null)
            {
                TargetGroup selectedPackage = this.listBoxPackageSelector.SelectedItem as TargetGroup;
                if (selectedPackage != null)
                {
                    // A package with an empty ID acts as "all packages": the target is shown if it
                    // belongs to any package in ItemsSource. The loop walks the source collection
                    // rather than the filtered view, so packages hidden by the group filter still
                    // count. For example, with packages P1 and P2 in the source and target
                    // GroupIDs {"P2"}, the result is true.
                    if (selectedPackage.ID == String.Empty)
                    {
                        foreach (var package in this.listBoxPackageSelector.ItemsSource)
                        {
                            selectedPackage = package as TargetGroup;
                            if (selectedPackage.ID != null)
                            {
                                ObservableCollection<string> groupID = target.GroupIDs;
                                string matchedGroupID = groupID.FirstOrDefault(id => id == selectedPackage.ID);
                                if (matchedGroupID != null)
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                    else
                    {
                        // A specific package shows only targets whose GroupIDs contain that
                        // package's ID.
                        ObservableCollection<string> groupID = target.GroupIDs;
                        string matchedGroupID = groupID.FirstOrDefault(id => id == selectedPackage.ID);
                        if (matchedGroupID != null)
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

        /// <summary>
        /// Stores the current group ID, package ID and the given target's ID in searchInit; group
        /// and package become empty strings when there is no search data, no list source or no
        /// selection.
        /// </summary>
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

                // All three values are written together and only for a non-null target, so a null
                // target leaves the previous last-search values unchanged.
                this.searchInit.LastSearchGroup = groupID;
                this.searchInit.LastSearchPackage = packageID;
                this.searchInit.LastSearchTarget = target.ID;
            }
        }
    }
}
