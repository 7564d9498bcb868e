// Stand-in for the Infragistics data grid, written for this project on plain WPF: a ListView whose
// GridView columns come from the chosen field layout. Each row (DataRecordPresenter) holds a
// DataRecord as its content, so cell templates bind to "DataItem.<property>".
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// データグリッドの本体 (ListView、行はデータソースの既定のビューの順)
    /// </summary>
    public class DataPresenterBase : ListView
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(IEnumerable), typeof(DataPresenterBase), new PropertyMetadata(null, onDataSourceChanged));

        private DataRecord activeRecord;
        private FieldLayoutSettings fieldLayoutSettings;

        public DataPresenterBase()
        {
            View = new GridView();
            IsSynchronizedWithCurrentItem = false;
            Records = new RecordCollection(this, Items);
            SelectedItems = new SelectedItemHolder(new SelectedRecordCollection(this, base.SelectedItems));
            Loaded += (s, e) => assignFieldLayout();
        }

        /// <summary>
        /// 選択が変わったとき (アクティブなレコードを更新した後に発生する)
        /// </summary>
        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;

        /// <summary>
        /// 使うフィールドレイアウトを決めるとき (FieldLayout に最初のレイアウトが入っている)
        /// </summary>
        public event EventHandler<AssigningFieldLayoutToItemEventArgs> AssigningFieldLayoutToItem;

        /// <summary>
        /// 表示するデータ
        /// </summary>
        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// フィールドレイアウト (XAML の順)
        /// </summary>
        public List<FieldLayout> FieldLayouts { get; } = new List<FieldLayout>();

        /// <summary>
        /// フィールドレイアウトの設定
        /// </summary>
        public FieldLayoutSettings FieldLayoutSettings
        {
            get { return fieldLayoutSettings; }
            set
            {
                fieldLayoutSettings = value;
                ItemContainerStyle = value?.DataRecordPresenterStyle;
            }
        }

        /// <summary>
        /// 表示されている順のレコード
        /// </summary>
        public RecordCollection Records { get; }

        /// <summary>
        /// 選択されているレコード
        /// </summary>
        public new SelectedItemHolder SelectedItems { get; }

        /// <summary>
        /// アクティブなレコード (設定すると表示位置までスクロールする。選択は変えない)
        /// </summary>
        public DataRecord ActiveRecord
        {
            get { return activeRecord; }
            set
            {
                activeRecord = value;
                if (value != null)
                    ScrollIntoView(value.DataItem);
            }
        }

        /// <summary>
        /// アクティブなレコードのデータ
        /// </summary>
        public object ActiveDataItem
        {
            get { return activeRecord?.DataItem; }
        }

        /// <summary>
        /// 行を並べるパネルのスクロール (行単位。テンプレート適用前は null)
        /// </summary>
        public IScrollInfo ScrollInfo
        {
            get { return findItemsHost(this); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRecordPresenter();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((DataRecordPresenter)element).Content = new DataRecord(this, item);
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (activeRecord != null && !Items.Contains(activeRecord.DataItem))
                activeRecord = null;
            base.OnItemsChanged(e);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (e.AddedItems.Count > 0)
                activeRecord = new DataRecord(this, e.AddedItems[e.AddedItems.Count - 1]);
            SelectedItemsChanged?.Invoke(this, new SelectedItemsChangedEventArgs());
        }

        private static void onDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataPresenterBase)d;
            grid.activeRecord = null;
            grid.ItemsSource = (IEnumerable)e.NewValue;
            // The layout is chosen later, so that settings made right after the data (the layout
            // type of the list) are seen.
            grid.Dispatcher.BeginInvoke(new Action(grid.assignFieldLayout));
        }

        /// <summary>
        /// フィールドレイアウトを決め、その列 (先頭は HeaderPrefixArea の列) を作る
        /// </summary>
        private void assignFieldLayout()
        {
            var args = new AssigningFieldLayoutToItemEventArgs(FieldLayouts.FirstOrDefault());
            // The event is raised once each time the columns are built, and its single chosen
            // layout applies to every row, unlike Infragistics, which raises it for each data item
            // so that different rows can get different layouts.
            AssigningFieldLayoutToItem?.Invoke(this, args);

            var fields = args.FieldLayout?.Fields.ToList() ?? new List<Field>();
            if (FieldLayoutSettings?.AutoGenerateFields != false)
            {
                // Fields left to auto-generation show the item's simple-typed properties.
                fields.AddRange(((IItemProperties)Items).ItemProperties?
                    .Where(p => isSimpleType(p.PropertyType as Type) && !fields.Any(f => f.Name == p.Name))
                    .Select(p => new Field { Name = p.Name }) ?? Enumerable.Empty<Field>());
            }

            var columns = ((GridView)View).Columns;
            columns.Clear();
            columns.Add(new GridViewColumn { Header = new HeaderPrefixArea(), CellTemplate = new DataTemplate() });
            foreach (var field in fields)
            {
                var cell = new FrameworkElementFactory(typeof(CellValuePresenter));
                if (field.Settings?.CellValuePresenterStyle != null)
                    cell.SetValue(StyleProperty, field.Settings.CellValuePresenterStyle);
                if (!(field is UnboundField))
                    cell.SetBinding(ContentControl.ContentProperty, new Binding("DataItem." + field.Name));
                columns.Add(new GridViewColumn { Header = field.Label ?? field.Name, CellTemplate = new DataTemplate { VisualTree = cell } });
            }
        }

        private static bool isSimpleType(Type type)
        {
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            return type != null
                && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime));
        }

        private VirtualizingStackPanel findItemsHost(DependencyObject parent)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var host = child as VirtualizingStackPanel;
                if (host == null || ItemsControl.GetItemsOwner(host) != this)
                    host = findItemsHost(child);
                if (host != null)
                    return host;
            }
            return null;
        }
    }

    /// <summary>
    /// データグリッド
    /// </summary>
    public class XamDataGrid : DataPresenterBase
    {
    }

    /// <summary>
    /// 行 (ListViewItem、内容は DataRecord)
    /// </summary>
    public class DataRecordPresenter : ListViewItem
    {
        /// <summary>行のレコード</summary>
        public DataRecord Record
        {
            get { return Content as DataRecord; }
        }

        /// <summary>行のレコード</summary>
        public DataRecord DataRecord
        {
            get { return Record; }
        }

        /// <summary>
        /// 行のレコードがアクティブか
        /// </summary>
        public bool IsActive
        {
            get { return Record != null && Record.DataPresenter.ActiveRecord?.DataItem == Record.DataItem; }
            set
            {
                if (value)
                    Record.DataPresenter.ActiveRecord = Record;
                else if (IsActive)
                    Record.DataPresenter.ActiveRecord = null;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // ListBoxItem marks the press handled; the row's own MouseLeftButtonDown handlers
            // (drag to reorder) must still run.
            base.OnMouseLeftButtonDown(e);
            e.Handled = false;
        }
    }

    /// <summary>
    /// セル (データコンテキストは行の DataRecord)
    /// </summary>
    public class CellValuePresenter : ContentControl
    {
    }

    /// <summary>
    /// 見出し行の先頭の領域 (既定では何も表示しない。テンプレートはスタイルで与える)
    /// </summary>
    public class HeaderPrefixArea : Control
    {
    }

    /// <summary>
    /// データの 1 件を表すレコード
    /// </summary>
    public class DataRecord
    {
        internal DataRecord(DataPresenterBase dataPresenter, object dataItem)
        {
            DataPresenter = dataPresenter;
            DataItem = dataItem;
        }

        /// <summary>レコードを表示しているグリッド</summary>
        public DataPresenterBase DataPresenter { get; }

        /// <summary>データ</summary>
        public object DataItem { get; }

        /// <summary>表示されている順の位置</summary>
        public int Index
        {
            get { return DataPresenter.Items.IndexOf(DataItem); }
        }

        /// <summary>
        /// 選択されているか
        /// </summary>
        public bool IsSelected
        {
            // Only the grid's single SelectedItem is compared, so when several rows are selected
            // only one of them reports true, unlike Infragistics, where each selected record
            // reports IsSelected as true.
            get { return DataPresenter.SelectedItem == DataItem; }
            set
            {
                if (value)
                    DataPresenter.SelectedItem = DataItem;
                else if (IsSelected)
                    DataPresenter.SelectedItem = null;
            }
        }
    }

    /// <summary>
    /// レコードの一覧 (元の一覧の変化をそのまま映す)
    /// </summary>
    public class RecordCollection : IEnumerable<DataRecord>
    {
        private readonly IList items;

        internal RecordCollection(DataPresenterBase dataPresenter, IList items)
        {
            DataPresenter = dataPresenter;
            this.items = items;
        }

        protected DataPresenterBase DataPresenter { get; }

        public int Count
        {
            get { return items.Count; }
        }

        public DataRecord this[int index]
        {
            // Each read wraps the item in a new DataRecord, so two reads of the same row give
            // different objects and comparing records by reference fails, unlike Infragistics,
            // whose record collections return the same record object for a row; compare DataItem
            // instead.
            get { return new DataRecord(DataPresenter, items[index]); }
        }

        public IEnumerator<DataRecord> GetEnumerator()
        {
            return items.Cast<object>().Select(item => new DataRecord(DataPresenter, item)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 選択されているレコードの一覧
    /// </summary>
    public class SelectedRecordCollection : RecordCollection
    {
        internal SelectedRecordCollection(DataPresenterBase dataPresenter, IList selectedItems)
            : base(dataPresenter, selectedItems)
        {
        }

        /// <summary>選択をすべて解除する</summary>
        public void Clear()
        {
            DataPresenter.UnselectAll();
        }
    }

    /// <summary>
    /// 選択されているものの一覧
    /// </summary>
    public class SelectedItemHolder
    {
        internal SelectedItemHolder(SelectedRecordCollection records)
        {
            Records = records;
        }

        /// <summary>選択されているレコード</summary>
        public SelectedRecordCollection Records { get; }
    }

    /// <summary>
    /// フィールドレイアウト (列の並び)
    /// </summary>
    public class FieldLayout
    {
        public object Key { get; set; }

        public List<Field> Fields { get; } = new List<Field>();
    }

    /// <summary>
    /// データのプロパティを表示する列
    /// </summary>
    public class Field
    {
        /// <summary>プロパティ名</summary>
        public string Name { get; set; }

        /// <summary>見出し</summary>
        public object Label { get; set; }

        public FieldSettings Settings { get; set; }
    }

    /// <summary>
    /// データのプロパティを持たない列 (セルのテンプレートだけを表示する)
    /// </summary>
    public class UnboundField : Field
    {
    }

    /// <summary>
    /// 列の設定
    /// </summary>
    public class FieldSettings
    {
        /// <summary>セルのスタイル</summary>
        public Style CellValuePresenterStyle { get; set; }
    }

    /// <summary>
    /// フィールドレイアウトの設定
    /// </summary>
    public class FieldLayoutSettings
    {
        /// <summary>レイアウトにない単純な型のプロパティも列にするか</summary>
        public bool AutoGenerateFields { get; set; } = true;

        /// <summary>行のスタイル</summary>
        public Style DataRecordPresenterStyle { get; set; }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    /// <summary>
    /// 選択変更のイベントの引数
    /// </summary>
    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>
    /// フィールドレイアウト決定のイベントの引数
    /// </summary>
    public class AssigningFieldLayoutToItemEventArgs : EventArgs
    {
        public AssigningFieldLayoutToItemEventArgs(FieldLayout fieldLayout)
        {
            FieldLayout = fieldLayout;
        }

        /// <summary>使うフィールドレイアウト</summary>
        public FieldLayout FieldLayout { get; set; }

        /// <summary>処理済みか (ルーティングしないイベントなので RoutedEventArgs.Handled は使えない)</summary>
        public bool Handled { get; set; }
    }
}
