/*
 * Shows a search-setting item with a condition tree whose visibility follows the item's check
 * state, and keeps a bool dependency property that tells whether the field display is enabled.
 * When the DataContext becomes an ItemType or a SearchItem, the control sets the tree visibility
 * and the enable flag straight away. It then subscribes to IsChecked changes on the item and on
 * its children so both are updated again. The two types use opposite visibility rules: an
 * unchecked ItemType shows the tree, while an unchecked SearchItem hides it.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// UCSettingSearchInformationSub.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSettingSearchInformationSub : UserControl
    {
        /// <summary>
        /// 分野表示制御フラグ
        /// </summary>
        public bool IsSearchTypeDisplay
        {
            get { return (bool)GetValue(IsSearchTypeDisplayProperty); }
            set { SetValue(IsSearchTypeDisplayProperty, value); }
        }

        /// <summary>
        /// 分野表示制御フラグ
        /// </summary>
        public static readonly DependencyProperty IsSearchTypeDisplayProperty = DependencyProperty.Register("IsSearchTypeDisplay", typeof(bool), typeof(UCSettingSearchInformationSub), null);

        /// <summary>
        /// 分野 有効/無効 制御フラグ
        /// </summary>
        public bool EnableSearchTypeDisplay
        {
            // Registered with null metadata, so its default is false until
            // setEnableSearchTypeDisplay writes it.
            get { return (bool)GetValue(EnableSearchTypeDisplayProperty); }
            set { SetValue(EnableSearchTypeDisplayProperty, value); }
        }

        /// <summary>
        /// 分野 有効/無効 制御フラグ
        /// </summary>
        public static readonly DependencyProperty EnableSearchTypeDisplayProperty = DependencyProperty.Register("EnableSearchTypeDisplay", typeof(bool), typeof(UCSettingSearchInformationSub), null);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCSettingSearchInformationSub()
        {
            InitializeComponent();
        }

        /// <summary>
        /// データコンテキスト変更時にチェック状態の監視を設定する
        /// </summary>
        /// <param name="sender">イベント元コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The two type checks are independent; any other DataContext type sets up nothing and
            // leaves the current state unchanged. The handlers stay on an earlier item, so each
            // acts only while its item is still this control's DataContext.
            if (DataContext is ItemType)
            {
                var itemType = DataContext as ItemType;

                // Always true after the is check; the as-cast only gives the typed reference used
                // by the lambdas.
                if (itemType != null)
                {
                    setVisibility(itemType);
                    // The lambda captures itemType, not DataContext, so the comparison inside can
                    // tell whether the item it belongs to is still the bound one.
                    itemType.PropertyChanged += (s, ev) =>
                    {
                        if (ev.PropertyName == "IsChecked" && DataContext == itemType)
                        {
                            setVisibility(itemType);
                        }
                    };
                    // Children are subscribed only as the collection stands now, so a child added
                    // later gets no handler of its own. A later recount still includes it, because
                    // the handler reads itemType.Children afresh.
                    if (itemType.Children != null)
                    {
                        foreach (var subType in itemType.Children)
                        {
                            subType.PropertyChanged += (s, ev) =>
                            {
                                if (ev.PropertyName == "IsChecked" && DataContext == itemType)
                                {
                                    // Any one child's change recounts the whole collection, not
                                    // just the child that changed.
                                    setEnableSearchTypeDisplay(itemType.Children);
                                }
                            };
                        }

                        // Initial evaluation. For example, children checked true, false, true give
                        // two non-false items, so EnableSearchTypeDisplay becomes true. If
                        // Children is null, the flag keeps its previous value.
                        setEnableSearchTypeDisplay(itemType.Children);
                    }
                }
            }
            
            if (DataContext is SearchItem)
            {
                var searchItem = DataContext as SearchItem;

                if (searchItem != null)
                {
                    // The SearchItem overload is chosen here by the static type, which gives the
                    // opposite visibility rule to the ItemType branch.
                    setVisibility(searchItem);

                    searchItem.PropertyChanged += (s, ev) =>
                    {
                        if (ev.PropertyName == "IsChecked" && DataContext == searchItem)
                        {
                            setVisibility(searchItem);
                        }
                    };
                    if (searchItem.Children != null)
                    {
                        foreach (var child in searchItem.Children)
                        {
                            child.PropertyChanged += (s, ev) =>
                            {
                                if (ev.PropertyName == "IsChecked" && DataContext == searchItem)
                                {
                                    setEnableSearchTypeDisplay(searchItem.Children);
                                }
                            };
                        }

                        setEnableSearchTypeDisplay(searchItem.Children);
                    }
                }
            }
        }

        /// <summary>
        /// 未チェックの場合は条件一覧を表示し、それ以外は非表示にする
        /// </summary>
        /// <param name="itemType">設定項目</param>
        private void setVisibility(ItemType itemType)
        {
            // Only false shows the list; any other value of IsChecked collapses it.
            if (itemType.IsChecked == false)
            {
                this.treeViewConditionList.Visibility = Visibility.Visible;
            }
            else
            {
                this.treeViewConditionList.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 未チェックの場合は条件一覧を非表示にし、それ以外は表示する
        /// </summary>
        /// <param name="searchItem">検索項目</param>
        private void setVisibility(SearchItem searchItem)
        {
            // Only false collapses the list; any other value shows it.
            if (searchItem.IsChecked == false)
            {
                this.treeViewConditionList.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.treeViewConditionList.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 未チェックでない子項目が複数ある場合に分野表示を有効にする
        /// </summary>
        /// <param name="searchItems">子の検索項目</param>
        private void setEnableSearchTypeDisplay(ObservableCollection<SearchItem> searchItems)
        {
            if (searchItems != null)
            {
                // Items whose IsChecked is anything but false count as selected.
                var visibleItems = searchItems.Where(item => item.IsChecked != false);
                // Exactly one or zero selected children disable the field display. For example,
                // true, false, false gives one match, so the flag is false.
                if (visibleItems.Count() > 1)
                {
                    this.EnableSearchTypeDisplay = true;
                }
                else
                {
                    this.EnableSearchTypeDisplay = false;
                }
            }
            else
            {
                // A null collection enables the display rather than disabling it.
                this.EnableSearchTypeDisplay = true;
            }
        }
    }
}
