
/*
 * A WPF user control that collects detailed search conditions on separate tabs for contents,
 * sources, components, options, targets and free words. Setting DataSourceDocument builds one
 * ItemTypeCollection per item class from the document root, makes each one the DataContext of its
 * tab, and hands the same document to the free-word control. SetConditionFromOriginalProblemInfo
 * and SetConditionFromProblemInfo later read problem-information XML and push matching item
 * elements into those same collections. Because each tab's DataContext is cast with "as", a tab
 * whose context is not an ItemTypeCollection is skipped. The source list is filtered through a
 * CollectionViewSource filter driven by textBoxFilter, and the remaining handlers switch tabs,
 * reset GridView column widths and bind the free-word summary text.
 */
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSearchDetailMain.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSearchDetailMain : UserControl
    {
        #region フィールド.
        /// <summary>
        /// Backing field for DataSourceDocument. While it is null, the setter returns before
        /// touching any tab.
        /// </summary>
        private XDocument datasourceDocument = null;
        #endregion

        #region プロパティ.
        /// <summary>
        /// 表示モードを設定します。
        /// </summary>
        public bool IsDisplaySearchMode
        {
            // The property is write-only. True switches the option type column, the option
            // information item template and its style to the variants that show the search type.
            // False collapses groupBoxSearchMode and switches the column and item template to the
            // plain variants. The true branch does not change groupBoxSearchMode visibility.
            set
            {
                if (value)// true の場合
                {
                    // The templates and the style are looked up in three different resource
                    // dictionaries: the control's own, stackPanelSettingCondition's and
                    // listBoxOptionInformation's.
                    this.gridViewColumnOptionType.CellTemplate = (DataTemplate)this.Resources["typeNameTemplateWithSearchType"];
                    this.listBoxOptionInformation.ItemTemplate = (DataTemplate)this.stackPanelSettingCondition.Resources["settingOptionConditionsInformationTemplate"];
                    this.listBoxOptionInformation.Style = (Style)this.listBoxOptionInformation.Resources["optionInformationStyle"];
                }else// false の場合
                {
                    //オプションの検索許容モードを非表示にする
                    this.groupBoxSearchMode.Visibility = Visibility.Collapsed;
                    this.gridViewColumnOptionType.CellTemplate = (DataTemplate)this.Resources["typeNameTemplate"];
                    this.listBoxOptionInformation.ItemTemplate = (DataTemplate)this.stackPanelSettingCondition.Resources["settingConditionsInformationTemplate"];
                }
            }
        }

        /// <summary>
        /// DataSourceDocument を取得または設定します。
        /// </summary>
        public XDocument DataSourceDocument
        {
            get { return datasourceDocument; }
            set
            {
                // The value is stored before the null check. Assigning null clears the stored
                // document but leaves every tab's DataContext and selection as they were.
                datasourceDocument = value;

                if (datasourceDocument == null) return;
                /////アイテム別にタブにデータを設定
                var contentsTypeData = ItemTypeCollection.CreateItemTypeCollection(datasourceDocument.Root, ItemTypeCollection.ItemsClassName.content);
                // The contents collection is built first so that its tab can be selected and its
                // type combo box and type list box restored before the other tabs are filled.
                this.tabItemExContents.DataContext = contentsTypeData;
                //最初のタブを選択
                this.tabItemExContents.IsSelected = true;
                //　既に選択しているタイプがあれば、そのタイプを選択状態にする 
                if (contentsTypeData.Types != null)
                {
                    //選択されているタイプインデックス
                    int typeIndex = GlobalMethod.GetSelectedIndex(contentsTypeData.Types);
                    //選択されているタイプを選択する
                    this.comboBoxContentsTypesSelector.SelectedIndex = typeIndex;

                    // The count check stops the inner list box from being driven by an index past
                    // the end. For example, with 3 types a typeIndex of 3 or more skips the call
                    // and leaves listBoxContentsTypeSelector unchanged. If the element found is
                    // not an IEnumerable<ItemType>, GetSelectedIndex receives null.
                    if (contentsTypeData.Types.Count() > typeIndex)
                    {
                        this.listBoxContentsTypeSelector.SelectedIndex = GlobalMethod.GetSelectedIndex(contentsTypeData.Types.ElementAtOrDefault(typeIndex) as IEnumerable<ItemType>);
                    }
                }

                // The source, component, option and target collections are only assigned to their
                // tabs; unlike the contents tab, no selection is restored for them.
                var sourcesTypeData = ItemTypeCollection.CreateItemTypeCollection(datasourceDocument.Root, ItemTypeCollection.ItemsClassName.source);
                this.tabItemExSources.DataContext = sourcesTypeData;
                var componentTypeData = ItemTypeCollection.CreateItemTypeCollection(datasourceDocument.Root, ItemTypeCollection.ItemsClassName.component);
                this.tabItemExComponents.DataContext = componentTypeData;
                var optionTypeData = ItemTypeCollection.CreateItemTypeCollection(datasourceDocument.Root, ItemTypeCollection.ItemsClassName.option);
                this.tabItemExOptions.DataContext = optionTypeData;
                //保存された検索許容モードを表示する（true = and = 許容する、false = or = 許容しない）
                this.radioButtonSerchModeTrue.IsChecked = optionTypeData.SearchType;
                // The two radio buttons are always set to opposite values from the same flag, so
                // exactly one of them reflects the saved search mode.
                this.radioButtonSerchModeFalse.IsChecked = !optionTypeData.SearchType;
                var targetTypeData = ItemTypeCollection.CreateItemTypeCollection(datasourceDocument.Root, ItemTypeCollection.ItemsClassName.target);
                this.tabItemExTargets.DataContext = targetTypeData;
                // The free-word control receives the same document only after all five tabs have
                // their data.
                this.ucSearchFromFreewordComboBox.DataSourceDocument = datasourceDocument;


            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// UCSearchDetailMain クラスの新しいインスタンスを初期化します。
        /// </summary>
        public UCSearchDetailMain()
        {
            InitializeComponent();
        }
        #endregion

        #region CollectionViewSource 用メソッド
        /// <summary>
        /// コレクションビューが情報源アイテムのフィルター処理を行います。
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト。</param>
        /// <param name="e">イベントに関して状況によって必要であれば処理後 true に設定します。</param>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // This is the filter callback for the source CollectionViewSource. Any item that is
            // not a SearchItem is rejected outright. For each SearchItem, IsFilter mirrors the
            // acceptance result so that bound templates can react to it.
            SearchItem item = e.Item as SearchItem;
            // フィルターリング実行
            if(item!=null)
            {
                string filterText = this.textBoxFilter.Text;
                if(!string.IsNullOrWhiteSpace(filterText))
                {
                    // An item with children is accepted when any child's Name contains the text,
                    // and its own Name is ignored. For example, filtering on "ab" with children
                    // "xab" and "y" accepts the parent at "xab". The children's IsFilter flags are
                    // not set here. Contains is case-sensitive.
                    if(item.Children!=null && item.Children.Count()>0)
                    {
                        bool isFilter = false;
                        foreach(var child in item.Children)
                        {
                            if(child.Name.Contains(filterText))
                            {
                                isFilter = true;
                                break;
                            }
                        }
                        item.IsFilter = e.Accepted = isFilter;
                    }
                    else
                    {
                        // An item with no children, or an empty Children sequence, is matched on
                        // its own Name.
                        item.IsFilter = e.Accepted = item.Name.Contains(filterText);
                    }
                    
                }
                else
                {
                    //表示するように設定 
                    item.IsFilter = e.Accepted = true;
                }
            }
            else
            {
                // 表示しないように設定
                e.Accepted = false;

            }
        }
        #endregion

        #region 情報源のフィルタリング用メソッド
        /// <summary>
        /// The button click and the Enter key in the text box both route to changeSourceFilter.
        /// </summary>
        private void buttonSourceFilter_Click(object sender, RoutedEventArgs e)
        {
            // フィルタリングを変更
            this.changeSourceFilter();
        }
        private void textBoxFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key== Key.Return)
            {
                // フィルタリングを変更
                this.changeSourceFilter();
                // Marked handled so that the Enter press is not routed further once filtering has
                // run. Other keys pass through untouched.
                e.Handled = true;
            }            
        }

        private void buttonFilterClear_Click(object sender, RoutedEventArgs e)
        {
            // An empty text makes the filter accept every SearchItem on the following refresh.
            this.textBoxFilter.Text = string.Empty;
            // フィルタリングを変更
            this.changeSourceFilter();
        }

        /// <summary>
        /// 情報源のフィルタリングを変更します。
        /// </summary>
        private void changeSourceFilter()
        {
            // Refresh re-runs CollectionViewSource_Filter on the default view over
            // itemsControlSources' ItemsSource. After the visible sources change, the selection
            // radio button is moved back to the no-selection choice.
            CollectionViewSource.GetDefaultView(this.itemsControlSources.ItemsSource).Refresh();
            // ラジオボタンの位置の変更
            this.radioButtonSourcesNoSelect.IsChecked = true;
        }
        #endregion

        #region 各々の検索条件をクリアするメソッド
        /// <summary>
        /// 各々の検索条件をクリアします。
        /// </summary>
        public void ClearSearchConditions()
        {
            //内容のクリアの場合
            GlobalMethod.ClearSearchConditions(this.comboBoxContentsTypesSelector.ItemsSource as ObservableCollection<ItemType>);
            //情報源のクリアの場合
            GlobalMethod.ClearSearchConditions(this.gridSources.DataContext as ObservableCollection<ItemType>);
            //構成要素のクリアの場合
            GlobalMethod.ClearSearchConditions(this.listViewComponents.ItemsSource as ObservableCollection<ItemType>);
            //オプションのクリアの場合
            GlobalMethod.ClearSearchConditions(this.listViewOptions.ItemsSource as ObservableCollection<ItemType>);
            //対象物のクリアの場合
            GlobalMethod.ClearSearchConditions(this.itemsControlTargets.ItemsSource as ObservableCollection<ItemType>);
            //フリーワードのクリアの場合
            this.ucSearchFromFreewordComboBox.ClearSelectedValue();
           

        }
        #endregion

        #region 内容のタイプ選択変更時のメソッド
        /// <summary>
        /// Keeps the IsSelected flag of each ItemType in step with the combo box. The selected item
        /// gets true and every other item gets false, so when SelectedItem is null all of them
        /// become false. Items are matched by reference.
        /// </summary>
        private void comboBoxContentsTypesSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var typesCollection = this.comboBoxContentsTypesSelector.ItemsSource as ObservableCollection<ItemType>;
            if(typesCollection!=null)
            {
                foreach(ItemType item in typesCollection)
                {
                    if(item==this.comboBoxContentsTypesSelector.SelectedItem)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }
            // The inner type list box returns to its first entry on every selection change, even
            // when ItemsSource is not an ObservableCollection<ItemType>.
            this.listBoxContentsTypeSelector.SelectedIndex = 0;
        }

        
        #endregion

        #region 「指定された検索範囲」部分がクリック又はダブルクリックされた場合、指定されている検索条件のタブを表示する
        /// <summary>
        /// Each summary group box selects its matching tab on left-button release. The Preview
        /// (tunneling) event is used, so it fires before child elements inside the group box can
        /// handle the click.
        /// </summary>
        private void groupBoxContentInformation_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //「内容」タブが選択された状態に変更
            this.tabItemExContents.IsSelected = true;

        }

        private void groupBoxSourceInformation_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //「情報源」タブが選択された状態に変更
            this.tabItemExSources.IsSelected = true;
        }

        private void groupBoxComponentInformation_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //「構成要素」タブが選択された状態に変更
            this.tabItemExComponents.IsSelected = true;
        }

        private void groupBoxOptionInformation_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //「オプション」タブが選択された状態に変更
            this.tabItemExOptions.IsSelected = true;
        }

        private void groupBoxTargetsInformation_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //「対象物」タブが選択された状態に変更
            this.tabItemExTargets.IsSelected = true;
        }

        private void groupBoxFreeWordInformation_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //「フリーワード」タブが選択された状態に変更
            this.tabItemExFreeWords.IsSelected = true;
        }
        #endregion

        #region 整理番号（元図面情報用)の列を指定された情報
        /// <summary>
        /// 整理番号（元図面情報用)の列を指定された情報であれば、指定された情報を設定
        /// </summary>
        /// <param name="problemInfoElement">問題情報XML</param>
        /// <param name="targetID">置換対象ID</param>
        public void SetConditionFromOriginalProblemInfo(XElement problemInfoElement, string targetID)
        {
            // A null element returns silently. The changer for targetID is looked up only after
            // this check and is shared by all five tabs.
            if (problemInfoElement == null) return;
            ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[targetID];

            //ルートを取得
            var items = problemInfoElement.Element("items");

            if (items!=null)
            {
                // Only the direct "item" children of the "items" element are used. Each tab
                // receives the items whose class attribute matches its own class name.
                var itemsElements = items.Elements("item");

                //内容
                var contentsTypeData = this.tabItemExContents.DataContext as ItemTypeCollection;
                if (contentsTypeData != null)
                {
                    // Casting a missing class attribute to string yields null, so an item without
                    // that attribute is sent to no tab. Here the class name is also passed as a
                    // third argument, whereas SetConditionFromProblemInfo does not pass it.
                    var contentItemElements = itemsElements.Where(i => (string)i.Attribute("class") == "content");
                    contentsTypeData.SetConditionToType(contentItemElements, changer, "content");
                }
                //情報源
                var sourcesTypeData = this.tabItemExSources.DataContext as ItemTypeCollection;
                if (sourcesTypeData != null)
                {
                    var sourcesItemElements = itemsElements.Where(i => (string)i.Attribute("class") == "source");
                    sourcesTypeData.SetConditionToType(sourcesItemElements, changer, "source");
                }
                //構成要素
                var componentTypeData = this.tabItemExComponents.DataContext as ItemTypeCollection;
                if (componentTypeData != null)
                {
                    var componentItemElements = itemsElements.Where(i => (string)i.Attribute("class") == "component");
                    componentTypeData.SetConditionToType(componentItemElements, changer, "component");
                }
                //オプション
                var optionTypeData = this.tabItemExOptions.DataContext as ItemTypeCollection;
                if (optionTypeData != null)
                {
                    var optionItemElements = itemsElements.Where(i => (string)i.Attribute("class") == "option");
                    optionTypeData.SetConditionToType(optionItemElements, changer, "option");
                }
                //対象物
                var targetTypeData = this.tabItemExTargets.DataContext as ItemTypeCollection;
                if (targetTypeData != null)
                {
                    var targetItemElements = itemsElements.Where(i => (string)i.Attribute("class") == "target");
                    targetTypeData.SetConditionToType(targetItemElements, changer, "target");
                }
               
            }
        }
        #endregion

        #region 問題情報
        /// <summary>
        /// 問題情報から指定された情報があれば、指定された情報を設定(新規で条件を追加する場合)
        /// </summary>
        /// <param name="problemInfoElement">問題情報XML</param>
        /// <param name="targetID">置換対象ID</param>
        public void SetConditionFromProblemInfo(XElement problemInfoElement,string targetID)
        {
            // Unlike SetConditionFromOriginalProblemInfo, a blank targetID also returns early,
            // before the changer lookup.
            if (problemInfoElement == null || string.IsNullOrWhiteSpace(targetID)) return;
            //問題情報はroot要素の子要素として存在する
            var informationResults = problemInfoElement.Elements("information");
            if (informationResults == null) return;
            // Takes the first "information" child whose id attribute equals targetID under the
            // default string.Compare, which is case-sensitive and culture-aware. An element with
            // no id attribute never matches a non-blank targetID.
            var informationResult = informationResults.Where(information => string.Compare((string)information.Attribute("id"), targetID) == 0).FirstOrDefault();
            if (informationResult == null) return;
            // The changer is looked up only after a matching information element is found.
            ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[targetID];
            var items = informationResult.Elements("items");
            if (items != null)
            {
                //内容
                var contentsTypeData = this.tabItemExContents.DataContext as ItemTypeCollection;
                if (contentsTypeData != null)
                {
                    // The items for each class come from GlobalMethod.GetItemsElement applied to
                    // the matched information element, rather than from filtering on a class
                    // attribute as the other method does.
                    var contentsItemElements = GlobalMethod.GetItemsElement(informationResult, "content");
                    contentsTypeData.SetConditionToType(contentsItemElements, changer);
                }
                //情報源
                var sourcesTypeData = this.tabItemExSources.DataContext as ItemTypeCollection;
                if (sourcesTypeData != null)
                {
                    var sourcesItemElements = GlobalMethod.GetItemsElement(informationResult, "source");
                    sourcesTypeData.SetConditionToType(sourcesItemElements, changer);
                }
                //構成要素
                var componentTypeData = this.tabItemExComponents.DataContext as ItemTypeCollection;
                if (componentTypeData != null)
                {
                    var componentItemElements = GlobalMethod.GetItemsElement(informationResult, "component");
                    componentTypeData.SetConditionToType(componentItemElements, changer);
                }
                //オプション
                var optionTypeData = this.tabItemExOptions.DataContext as ItemTypeCollection;
                if (optionTypeData != null)
                {
                    var optionItemElements = GlobalMethod.GetItemsElement(informationResult, "option");
                    optionTypeData.SetConditionToType(optionItemElements, changer);
                }
                //対象物
                var targetTypeData = this.tabItemExTargets.DataContext as ItemTypeCollection;
                if (targetTypeData != null)
                {
                    var targetItemElements = GlobalMethod.GetItemsElement(informationResult, "target");
                    targetTypeData.SetConditionToType(targetItemElements, changer);
                }

            }
          

        }
        #endregion

        #region ListView系の要素が表示された時に列幅をリセット
        /// <summary>
        /// Column widths are reset from three places: when a list is loaded, on the lists' Checked
        /// events, and when the control is resized. This keeps the GridView columns fitted after
        /// content or layout changes. A View that is not a GridView reaches ResetColumnWidths as
        /// null.
        /// </summary>
        private void listViewComponents_Loaded(object sender, RoutedEventArgs e)
        {
            //構成要素の列幅のリセット
            GlobalMethod.ResetColumnWidths(listViewComponents.View as GridView);
        }

        private void listViewOptions_Loaded(object sender, RoutedEventArgs e)
        {
            //オプションの列幅をリセット
            GlobalMethod.ResetColumnWidths(listViewOptions.View as GridView);
        }
        /// <summary>
        /// Runs the same reset as the Loaded handler, after a check inside the components list.
        /// </summary>
        private void listViewComponents_Checked(object sender, RoutedEventArgs e)
        {
            //構成要素の列幅のリセット
            GlobalMethod.ResetColumnWidths(listViewComponents.View as GridView);
        }

        /// <summary>
        /// Runs the same reset as the Loaded handler, after a check inside the options list.
        /// </summary>
        private void listViewOptions_Checked(object sender, RoutedEventArgs e)
        {
            //オプションの列幅をリセット
            GlobalMethod.ResetColumnWidths(listViewOptions.View as GridView);
        }
        #endregion

        #region ユーザーコントロール系のイベント
        /// <summary>
        /// A size change resets both lists, since either one may be visible.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //構成要素の列幅のリセット
            GlobalMethod.ResetColumnWidths(listViewComponents.View as GridView);
            //オプションの列幅をリセット
            GlobalMethod.ResetColumnWidths(listViewOptions.View as GridView);
        }

        /// <summary>
        /// ユーザーコントロール読み込み時に、検索条件文をバインドする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
            //「フリーワード」の検索条件文のうち「探す項目」部分をバインドする
            Binding targetItemBinding = new Binding("Text");
            // The bindings are created on Loaded and read the Text of the free-word control's
            // inner combo boxes directly. As a result, the summary text blocks follow whatever the
            // user types or selects there.
            targetItemBinding.Source = this.ucSearchFromFreewordComboBox.comboBoxInformationFreeword;
            this.textBlockInformationFreeword.SetBinding(TextBlock.TextProperty, targetItemBinding);
            //「フリーワード」の検索条件文のうちタイトル部分をバインドする
            Binding titleBinding = new Binding("Text");
            titleBinding.Source = this.ucSearchFromFreewordComboBox.comboBoxTitleFreeword;
            // The title summary follows comboBoxTitleFreeword in the same way.
            this.textBlockTitleFreeword.SetBinding(TextBlock.TextProperty, titleBinding);
            //「フリーワード」の検索条件文のうち探す文字列部分をバインドする
            Binding problemValueBinding = new Binding("Text");
            problemValueBinding.Source = this.ucSearchFromFreewordComboBox.comboBoxProblemValueFreeword;
            // The search string summary follows comboBoxProblemValueFreeword in the same way.
            this.textBlockProblemValueFreeword.SetBinding(TextBlock.TextProperty, problemValueBinding);
        }
        #endregion
    }
}
