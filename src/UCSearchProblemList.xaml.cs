/*
 * Wraps a XamDataGrid listing ProblemInfo items and reports the active item through
 * ActivateProblem. NowFieldLayoutType picks the grid's field layout for each item by its enum
 * index. It also decides whether loading selects the first record, and whether a double click or
 * Space toggles an item's check state. A button or check box inside a row first makes that row
 * active and selected, so later handlers see the right item. Handlers for the other grids, the
 * history cells and the history popup only mark their events handled.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSearchProblemList.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSearchProblemList : UserControl
    {
        /// <summary>
        /// Receives null whenever no ProblemInfo is active.
        /// </summary>
        public delegate void ActivateProblemEventHandler(ProblemInfo selectedItem);
        public event ActivateProblemEventHandler ActivateProblem;
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
        /// <summary>
        /// Raised by the change button after its row has been made active.
        /// </summary>
        public event ClickEventHandler Change;

        /// <summary>
        /// Member order matters: the numeric value indexes FieldLayouts, so Normal takes the first
        /// layout, ForRelated the second and ForUDBEdit the third.
        /// </summary>
        public enum FieldLayoutType
        {
            Normal,
            ForRelated,
            ForUDBEdit
        }
        public FieldLayoutType NowFieldLayoutType { get; set; }

        /// <summary>
        /// DataContext is set to null first so the bindings refresh even when the same collection
        /// instance is assigned again.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ProblemInfo> Problems
        {
            get { return problems; }
            set
            {
                problems = value;
                this.DataContext = null;
                this.DataContext = value;
            }
        }
        /// <summary>
        /// Null when no record is active or the active item is not a ProblemInfo.
        /// </summary>
        public ProblemInfo SelectedItem
        {
            get { return xamDataGrid1.ActiveDataItem as ProblemInfo; }
        }
        private System.Collections.ObjectModel.ObservableCollection<ProblemInfo> problems;

        public UCSearchProblemList()
        {
            InitializeComponent();
            NowFieldLayoutType = FieldLayoutType.Normal;
        }

        private void xamDataGrid1_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            selectProblem();
        }

        private void xamDataGrid1_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // ElementAtOrDefault gives null instead of throwing when the grid has fewer layouts
            // than the index, for example ForUDBEdit (2) with only two layouts.
            e.FieldLayout = (sender as XamDataGrid).FieldLayouts.ElementAtOrDefault((int)NowFieldLayoutType);
        }

        private void xamDataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            // Related lists open with nothing selected; every other layout selects and focuses the
            // first record.
            switch (NowFieldLayoutType)
            {
                case FieldLayoutType.ForRelated:
                    break;
                default:
                    SelectFirstRecord();
                    break;
            }
        }

        private void xamDataGrid2_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            e.Handled = true;
        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            selectRecord(sender);
        }

        /// <summary>
        /// The row is activated before Change fires, so a handler reading SelectedItem gets this
        /// row.
        /// </summary>
        private void buttonChange_Click(object sender, RoutedEventArgs e)
        {
            selectRecord(sender);
            if (Change != null)
                Change(sender, e);
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            selectRecord(sender);
        }

        private void xamDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // UDB edit lists never toggle check state by double click.
            switch (NowFieldLayoutType)
            {
                case FieldLayoutType.ForUDBEdit:
                    break;
                default:
                    changeCheckBoxState(sender);
                    break;
            }
        }

        private void xamDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            switch (NowFieldLayoutType)
            {
                case FieldLayoutType.ForUDBEdit:
                    break;
                default:
                    // Only Space toggles, and only on key release.
                    if (e.Key == Key.Space)
                        changeCheckBoxState(sender);
                    break;
            }
        }

        /// <summary>
        /// Marks the tunnelling double click handled, so handlers that skip handled events ignore
        /// clicks in history cells.
        /// </summary>
        private void historyCell_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void historyCell_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Does nothing without subscribers; otherwise it passes the active item as a ProblemInfo,
        /// or null for anything else.
        /// </summary>
        private void selectProblem()
        {
            if (ActivateProblem != null)
            {
                var selectedItem = xamDataGrid1.ActiveDataItem;
                if (selectedItem != null && selectedItem is ProblemInfo)
                {
                    ActivateProblem(selectedItem as ProblemInfo);
                }
                else
                {
                    ActivateProblem(null);
                }
            }
        }

        /// <summary>
        /// Walks up from the clicked control to its row presenter; a control outside any row
        /// changes nothing.
        /// </summary>
        private void selectRecord(object sender)
        {
            if (sender is DependencyObject)
            {
                var dataRecordPresenter
                    = GlobalMethod.FindVisualParent<DataRecordPresenter>(sender as DependencyObject);
                if (dataRecordPresenter != null)
                {
                    dataRecordPresenter.IsActive = true;
                    dataRecordPresenter.IsSelected = true;
                    dataRecordPresenter.Focus();
                }
            }
        }

        /// <summary>
        /// Clearing first reports null through ActivateProblem, so with an empty grid that null
        /// report stands; otherwise the first record becomes active and selected.
        /// </summary>
        public void SelectFirstRecord()
        {
            ClearRecordSelect();
            if (xamDataGrid1 != null && xamDataGrid1.Records != null)
            {
                var selectedRecord = xamDataGrid1.Records.FirstOrDefault();
                if (selectedRecord != null)
                {
                    xamDataGrid1.ActiveRecord = selectedRecord;
                    selectedRecord.IsSelected = true;
                    selectedRecord.DataPresenter.Focus();
                }
            }
        }

        public void ClearRecordSelect()
        {
            if (xamDataGrid1 != null)
            {
                if (xamDataGrid1.ActiveRecord != null)
                {
                    // Focus is moved off the grid's current element before the active record is
                    // dropped.
                    xamDataGrid1.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    xamDataGrid1.ActiveRecord = null;
                }
                if (xamDataGrid1.SelectedItems != null)
                {
                    xamDataGrid1.SelectedItems.Records.Clear();
                }
            }
            // Reports null every time, even when nothing had been selected.
            if (ActivateProblem != null)
            {
                ActivateProblem(null);
            }
        }

        /// <summary>
        /// Only enabled items change: null becomes false, and true and false swap. Disabled items
        /// keep their state whatever it is.
        /// </summary>
        private void changeCheckBoxState(object sender)
        {
            if (sender != null && sender is DataRecordPresenter)
            {
                var record = (sender as DataRecordPresenter).DataRecord;
                if (record != null)
                {
                    var problemInfo = record.DataItem as ProblemInfo;
                    if (problemInfo != null)
                    {
                        if (problemInfo.IsChecked == null && problemInfo.IsEnabled)
                            problemInfo.IsChecked = false;
                        else
                            if (problemInfo.IsEnabled)
                            problemInfo.IsChecked = !problemInfo.IsChecked;
                    }
                }
            }
        }

        private void buttonHistory_Click(object sender, RoutedEventArgs e)
        {
            selectRecord(sender);
        }

        /// <summary>
        /// Marks left clicks in the history popup handled, so outer handlers that skip handled
        /// events ignore them.
        /// </summary>
        private void popupHistory_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void xamDataGrid3_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            e.Handled = true;
        }

        private void xamDataGrid4_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            e.Handled = true;
        }
    }
}
