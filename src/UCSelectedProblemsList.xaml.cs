/*
 * Shows an observable list of ProblemInfo items in a XamDataGrid and lets the user reorder them by
 * drag and drop. The owner supplies Problems and handles Delete, Preview and Move; the control
 * never reorders the collection itself, it only works out source and target indexes and raises
 * Move. A drag starts when a row is pressed and the mouse then moves with the left button down. It
 * runs inside a blocking DoDragDrop with a red insertion-marker adorner and ends in one of two
 * drop handlers. Hovering a record with no data item scrolls the grid up on a background loop
 * until the drag leaves or drops, and collection changes refresh counts kept in the grid's Tag.
 */
using Infragistics.Windows.DataPresenter;
using Dorlania.CYTETEC.PrintCreator.Search;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSelectedProblemsList.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSelectedProblemsList : UserControl
    {
        /// <summary>
        /// Set to true by the collection-change handler on every change; nothing in this control
        /// sets it back to false.
        /// </summary>
        public static readonly DependencyProperty IsProblemsChangedProperty
            = DependencyProperty.Register("IsProblemsChanged", typeof(bool), typeof(UCSelectedProblemsList)
            , new PropertyMetadata(false));

        /// <summary>
        /// Label text with a default value; the code here only exposes it as a property.
        /// </summary>
        public static readonly DependencyProperty SelectProblemCountNameProperty
            = DependencyProperty.Register("SelectProblemCountName", typeof(string), typeof(UCSelectedProblemsList)
            , new PropertyMetadata("選択問題数"));

        ObservableCollection<ProblemInfo> problems;
        /// <summary>
        /// This is the row pressed with the left button. It stays non-null from mouse down until
        /// the drag ends or a drop handler clears it, and the drop handlers read it as the source
        /// record.
        /// </summary>
        DataRecordPresenter dragDataRecordPresenter;
        /// <summary>
        /// Height of the pressed row. PreviewDragEnter compares it with the hovered row's height to
        /// place the insertion marker.
        /// </summary>
        double dragRecordHeight;

        public delegate void DeleteEventHandler();
        public event DeleteEventHandler Delete;

        public delegate void PreviewEventHandler();
        public event PreviewEventHandler Preview;


        public UCSelectedProblemsList()
        {
            InitializeComponent();

            // Goes through the setter, so the grid is bound and the change handler is attached
            // even if the owner never assigns its own collection.
            this.Problems = new ObservableCollection<ProblemInfo>();

        }

        public ObservableCollection<ProblemInfo> Problems 
        {
            get 
            {
                return this.problems;
            }
            set
            {
                this.problems = value;

                // A binding with only a Source binds DataSource to the collection object itself.
                Binding b = new Binding();
                b.Source = value;
                this.xamDataGrid1.SetBinding(DataPresenterBase.DataSourceProperty, b);

                // Tag is only computed here, so after a new collection is assigned it keeps its
                // old value until the first change. For example, five items where one is
                // ReplaceTarget and two of the other four have OldIndex -1 give Tag {4, 2}.
                problems.CollectionChanged += (c, d) =>
                {
                    //表示用のステータスを取得する                    
                    this.xamDataGrid1.Tag = new int[2]{
                            //セット数                            
                            Problems.Where(p => p.SimilarSearchStatus != ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget).Count()  
                            //新規配置数
                            , Problems.Where(p => p.SimilarSearchStatus != ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget && p.OldIndex != -1).Count() };
                    this.IsProblemsChanged = true;
                };
            }
        }

        public bool IsProblemsChanged 
        {
            get { return (bool)GetValue(IsProblemsChangedProperty); }
            set { SetValue(IsProblemsChangedProperty, value); }
        }

        public string SelectProblemCountName
        {
            get { return (string)GetValue(SelectProblemCountNameProperty); }
            set { SetValue(SelectProblemCountNameProperty, value); }
        }

        private void checkBoxDelete_Click(object sender, RoutedEventArgs e)
        {
            if (sender is DependencyObject)
            {                
                // Walks up from the clicked check box to its row presenter. Making that row
                // active, selected and focused ties the click to the record it belongs to.
                DataRecordPresenter p = GlobalMethod.FindVisualParent<DataRecordPresenter>(sender as DependencyObject);
                if (p != null)
                {
                    p.IsActive = true;
                    p.IsSelected = true;
                    p.Focus();
                }
            }       
        }

        /// <summary>
        /// セルのチェックを変更する
        /// </summary>
        /// <param name="sender"></param>
        private void changeCheckBoxState(object sender)
        {
            if (sender != null && sender is DataRecordPresenter)
            {
                DataRecord dr = (sender as DataRecordPresenter).DataRecord;
                if (dr != null)
                {
                    ProblemInfo problemInfo = dr.DataItem as ProblemInfo;
                    if (problemInfo != null)
                    {
                        // An indeterminate (null) state is always reset to false, even for
                        // disabled items. Otherwise the value flips only when IsEnabled is true,
                        // and disabled items keep their true or false value.
                        if (!problemInfo.IsChecked.HasValue)
                        {
                            problemInfo.IsChecked = false;
                        }
                        else
                        {
                            if (problemInfo.IsEnabled)
                            {
                                problemInfo.IsChecked = problemInfo.IsChecked.HasValue ? !problemInfo.IsChecked : null; // ユーザーが押したとみなして逆値にして渡す
                            }
                        }
                    }
                }
            }
        }

        private void buttonPreview_Click(object sender, RoutedEventArgs e)
        {
            // Preview and Delete are raised with no arguments, and with no subscriber the click
            // does nothing.
            if(this.Preview != null)
            {
                this.Preview();
            }
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.Delete != null)
            {
                this.Delete();
            }
        }

        private void xamDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           // Double-click and Space both toggle through changeCheckBoxState, which does nothing
           // unless sender is a DataRecordPresenter with a ProblemInfo item.
           changeCheckBoxState(sender);            
        }

        private void xamDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                changeCheckBoxState(sender);                
            }
        }

        #region ドラッグ＆ドロップによる問題アイテムの移動

        /// <summary>
        /// MoveRecord raises this with already clamped, distinct indexes; the handler is what
        /// actually reorders the items.
        /// </summary>
        public delegate void MoveEventHandler(int srcIndex, int dstIndex);
        public event MoveEventHandler Move;
        
        /// <summary>
        /// Both fields are null when no scroll loop is running. StartDataGridLineUp sets both, and
        /// CancelDataGridLineUp clears both.
        /// </summary>
        Task taskCancelLineUp;
        CancellationTokenSource cancelLineUp;

        DragGridMovePosAdorner dragGridMovePosAdorner;

        /// <summary>
        /// データグリッドの行を一行上にあげる要求を開始する (連続処理になる)
        /// </summary>
        private void StartDataGridLineUp()
        {
            // PreviewDragEnter can call this again for each empty record entered, so a loop that
            // is already running is left alone.
            if (taskCancelLineUp != null || cancelLineUp != null)
                return;

            cancelLineUp = new CancellationTokenSource();

            // The loop runs off the UI thread and only posts LineUp to the grid's dispatcher. As a
            // result, the grid scrolls about one line every 100 ms while the drag keeps running.
            taskCancelLineUp = Task.Factory.StartNew(() =>
            {
                while (!cancelLineUp.Token.IsCancellationRequested)
                {
                    xamDataGrid1.Dispatcher.BeginInvoke(new Action(() =>
                    {                        
                        xamDataGrid1.ScrollInfo.LineUp();
                    }));

                    System.Threading.Thread.Sleep(100);
                }
            }, cancelLineUp.Token);
        }

        /// <summary>
        /// データグリッドの行を一行上にあげる要求を終了する
        /// </summary>
        private void CancelDataGridLineUp()
        {
            if (taskCancelLineUp == null)
                return;

            try
            {
                cancelLineUp.Cancel();
                // Once Wait returns, the loop has stopped posting, though LineUp calls already
                // queued may still run. The catch absorbs the exception Wait raises when the task
                // ends as cancelled, for example when the token is cancelled before the task
                // starts.
                taskCancelLineUp.Wait();
            }
            catch (Exception)
            {

            }
            // Clearing both fields lets the next StartDataGridLineUp begin a new loop.
            cancelLineUp = null;
            taskCancelLineUp = null;
        }

        private void DataRecordPresenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataRecordPresenter currPresenter = sender as DataRecordPresenter;

            if (currPresenter == null)
                return;

            // This only records the candidate; the drag itself begins in
            // XamDataGrid_PreviewMouseMove.
            dragDataRecordPresenter = currPresenter;

            //マウス押下时の行高さを保留しておく
            dragRecordHeight = currPresenter.ActualHeight;
               
        }


        private void XamDataGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragDataRecordPresenter == null)
                return;

            // A non-null adorner means DoDragDrop is already running, so move events raised during
            // the drag are ignored.
            if (dragGridMovePosAdorner != null)
                return;

            // DoDragDrop blocks until the drop or cancel, and the drop handlers run inside it.
            // AllowDrop and the adorner exist only for that span.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                //ドラッグアンドを許可する                
                xamDataGrid1.AllowDrop = true;

                //見た目を変える
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this.xamDataGrid1);
                // The marker is built from the pressed row's size, so its horizontal line is drawn
                // one dragged-row height below its Top.
                dragGridMovePosAdorner = new DragGridMovePosAdorner(this.xamDataGrid1, this.dragDataRecordPresenter);
                adornerLayer.Add(dragGridMovePosAdorner);

                DragDrop.DoDragDrop(this.xamDataGrid1, this.dragDataRecordPresenter, DragDropEffects.Move);

                //見た目を復元さる
                adornerLayer.Remove(dragGridMovePosAdorner);

                //ドラッグアンドを不許可に戻す
                xamDataGrid1.AllowDrop = false;
            }

            // A move without the left button pressed also discards the candidate, so a new drag
            // needs a new mouse down.
            dragDataRecordPresenter = null;
            dragGridMovePosAdorner = null;
        }
               

        private void DataRecordPresenter_PreviewDragEnter(object sender, DragEventArgs e)
        {
            DataRecordPresenter curDataRecordPresenter = sender as DataRecordPresenter;
            if (curDataRecordPresenter == null)
                return;

            DataRecord dr = (sender as DataRecordPresenter).DataRecord;
            if (dr == null)
                return;

            // A record without a data item gives nothing to show, so it starts the scroll-up loop;
            // a record with data is scrolled into view instead.
            if (dr.DataItem == null)
            {
                //だめ上にスクロールして調査する
                this.StartDataGridLineUp();
            }
            else
            {
                //自分自身の矩形を取得し、データグリッドの表示範囲に可視化する
                System.Windows.Rect sizeBox = new System.Windows.Rect(new System.Windows.Size(curDataRecordPresenter.ActualWidth, curDataRecordPresenter.ActualHeight));
                xamDataGrid1.ScrollInfo.MakeVisible(curDataRecordPresenter, sizeBox);
            }

            //挿入位置線の表示位置を調整する
            if (dragGridMovePosAdorner != null)
            {
                //自分の行がデータグリッドコントロール上でどの位置にあるか取得する                
                Point currentP = this.xamDataGrid1.PointFromScreen(curDataRecordPresenter.PointToScreen(new System.Windows.Point(0, 0)));

                // The marker line is drawn dragRecordHeight below Top, so shifting by the height
                // difference puts it on the hovered row's bottom edge. For example, with the row
                // top at 100, a hovered height of 30 and a dragged height of 40, Top becomes 90
                // and the line is drawn at 90 + 40 = 130, the bottom of the hovered row.
                if (curDataRecordPresenter.ActualHeight < dragRecordHeight)
                {
                    //画面表示的に行の高さが短い場合、行の頭部にマウスだけ来ても(処理上は二行離れている)、(視認的に)上の行までドロップできてしまう
                    currentP.Y -= (dragRecordHeight - curDataRecordPresenter.ActualHeight);
                }
                else if (curDataRecordPresenter.ActualHeight > dragRecordHeight)
                {
                    //画面表示的に行の高さが長い場合、もともとの作りで下の行までドロップできてしまう
                    currentP.Y += (curDataRecordPresenter.ActualHeight - dragRecordHeight);
                }
                this.dragGridMovePosAdorner.Top = currentP.Y;
            }
        }
               
        /// <summary>
        /// 行からマウスが外れたとき(別行移動、空白領域へ移動)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataRecordPresenter_PreviewDragLeave(object sender, DragEventArgs e)
        {
            //移動要求をやめてよいはず。dropが発生しなければいけないので
            this.CancelDataGridLineUp();            
        }

        /// <summary>
        /// 行がドロップされたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataRecordPresenter_Drop(object sender, DragEventArgs e)
        {
            // Stops any scroll-up loop before the target index is read from the scroll position.
            this.CancelDataGridLineUp();

            if (dragDataRecordPresenter != null)            
            {
                DataRecordPresenter curDataRecordPresenter = sender as DataRecordPresenter;
                if (curDataRecordPresenter == null)
                    return;

                if (curDataRecordPresenter.DataRecord != null)
                {
                    // A row with data gives its own index. A row without data gives -1 if the grid
                    // is unscrolled, and otherwise the record just above the first visible one,
                    // with VerticalOffset used as a record index. For example, offset 4 gives 3,
                    // which MoveRecord raises to 4 when the dragged item comes from below.
                    int dstIndex = -1;
                    if (curDataRecordPresenter.DataRecord.DataItem != null)
                        dstIndex = curDataRecordPresenter.Record.Index;
                    else if (xamDataGrid1.ScrollInfo.VerticalOffset == 0)
                        dstIndex = -1; // データなし->対象はリスト先頭がドロップ先とみなす
                    else
                        dstIndex = (int)xamDataGrid1.ScrollInfo.VerticalOffset - 1;
                   

                    this.MoveRecord(dragDataRecordPresenter.Record.Index, dstIndex);
                }
            }

            // Cleared even when nothing moved, so the next drag needs a fresh mouse down.
            dragDataRecordPresenter = null;
        }

        /// <summary>
        /// データの何もないところにドロップされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XamDataGrid_Drop(object sender, DragEventArgs e)
        {
            this.CancelDataGridLineUp();

            if (dragDataRecordPresenter != null)
            {
                //a. スクロールの関係でデータの余白(下)にドロップされたとき
                int dstIndex = this.xamDataGrid1.Records.Count - 1;
                
               this.MoveRecord(dragDataRecordPresenter.Record.Index, dstIndex);               
            }
            dragDataRecordPresenter = null;
        }

        private void MoveRecord(int srcIndex, int dstIndex)
        {
            if(this.Move == null)
            {
                MessageBox.Show("移動イベント未実装");
                return;
            }

            // The target is the row dropped onto, with the marker at its bottom. A downward move
            // lands on that index and an upward move lands one below it. For example, from 5 onto
            // row 2 becomes Move(5, 3), and from 2 onto row 5 stays Move(2, 5). A target of -1
            // from an unscrolled top drop becomes 0.
            if(srcIndex > dstIndex) // 上方向ドロップの場合は、相殺する
            {
                dstIndex++;
            }

            // Clamping to 0..maxIndex keeps Records[dstIndex] below in range. If the clamped
            // indexes end up equal, no event is raised and scrolling is unchanged.
            int maxIndex = this.xamDataGrid1.Records.Count - 1;
            //丸め
            if (srcIndex < 0)
                srcIndex = 0;
            else if (srcIndex > maxIndex)
                srcIndex = maxIndex;

            if (dstIndex < 0)
                dstIndex = 0;
            else if(dstIndex > maxIndex)
                dstIndex = maxIndex;

            if (srcIndex == dstIndex)
                return;

            this.Move(srcIndex, dstIndex);
            // This reads the record at the new index, so the Move handler must have reordered the
            // data before it returns.
            this.xamDataGrid1.ActiveRecord = this.xamDataGrid1.Records[dstIndex];

            //1. 移動先が先頭行の場合は、先頭行まで無理やり戻す
            if (dstIndex == 0)
            {
                this.xamDataGrid1.ScrollInfo.SetVerticalOffset(0);
                return;
            }
            //2. 移動先が最後尾の場合は、最後尾まで無理やりなげる
            if (dstIndex == maxIndex)
            {
                this.xamDataGrid1.ScrollInfo.SetVerticalOffset(this.xamDataGrid1.Records.Count - 1);
                return;
            }
            //3. 表示中の行に上方向から移動した場合は、スクロールさせる
            if (this.xamDataGrid1.ScrollInfo.VerticalOffset > 0)
            {
                // Only a downward move onto the last visible row scrolls by one, keeping the moved
                // item in view; offset and viewport are treated as record counts. For example,
                // with offset 10 and viewport 8, moving from 3 to 17 scrolls to offset 11.
                if (srcIndex < dstIndex && dstIndex == xamDataGrid1.ScrollInfo.VerticalOffset + xamDataGrid1.ScrollInfo.ViewportHeight - 1)
                {
                    this.xamDataGrid1.ScrollInfo.SetVerticalOffset(this.xamDataGrid1.ScrollInfo.VerticalOffset + 1);
                }               
            }
        }

        /// <summary>
        /// ドラッグ挿入位置を視認するための装飾線画面を表示する
        /// </summary>
        private class DragGridMovePosAdorner : Adorner
        {
            /// <summary>
            /// The single visual child holding the marker lines; GetVisualChild returns it for any
            /// index.
            /// </summary>
            private Canvas adornerCanvas;
      
            public DragGridMovePosAdorner(XamDataGrid grid, DataRecordPresenter record)
                : base(grid)
            {
                this.adornerCanvas = new Canvas();
                this.adornerCanvas.Background = Brushes.Transparent;
                Canvas.SetTop(this.adornerCanvas, 0);
                Canvas.SetLeft(this.adornerCanvas, 0);
            
                Window w = Window.GetWindow(grid); // DhagdropSearchResultWindow               
                Rect baseShape = new Rect(0, 0 , record.RenderSize.Width , record.RenderSize.Height);

                // The three lines form a red marker at the bottom of a row-sized box. A horizontal
                // stroke ends 10 units short of the right edge, and two short strokes run from
                // that point to the right edge, 5 units above and 5 units below it.
                Line topLeft = new Line();
                Canvas.SetTop(topLeft, 0);
                Canvas.SetLeft(topLeft, 0);
                topLeft.X1 = baseShape.Left;
                topLeft.Y1 = baseShape.Bottom;
                topLeft.X2 = baseShape.Right - 10;
                topLeft.Y2 = baseShape.Bottom;
                topLeft.Stroke = new SolidColorBrush(Colors.Red);
                topLeft.StrokeThickness = 2;
                this.adornerCanvas.Children.Add(topLeft);

                Line topRight = new Line();
                Canvas.SetTop(topRight, 0);
                Canvas.SetLeft(topRight, 0);
                topRight.X1 = topLeft.X2;
                topRight.Y1 = topLeft.Y2;
                topRight.X2 = baseShape.Right;
                topRight.Y2 = baseShape.Bottom - 5;
                topRight.Stroke = new SolidColorBrush(Colors.Red);
                topRight.StrokeThickness = 2;
                this.adornerCanvas.Children.Add(topRight);

                Line bottomRight = new Line();
                Canvas.SetTop(bottomRight, 0);
                Canvas.SetLeft(bottomRight, 0);
                bottomRight.X1 = topLeft.X2;
                bottomRight.Y1 = topLeft.Y2;
                bottomRight.X2 = baseShape.Right;
                bottomRight.Y2 = baseShape.Bottom + 5;
                bottomRight.Stroke = new SolidColorBrush(Colors.Red);
                bottomRight.StrokeThickness = 2;
                this.adornerCanvas.Children.Add(bottomRight);
            }

            /// <summary>
            /// Left and Top move the marker without rebuilding it. Each setter stores the offset
            /// and asks the adorner layer to update, which applies GetDesiredTransform again.
            /// </summary>
            public double Left
            {
                set
                {
                    _Left = value;
                    UpdatePosition();
                }
                get
                {
                    return _Left;
                }
            }
            public double Top
            {
                set 
                { 
                    _Top = value;
                    UpdatePosition();
                }
                get 
                { 
                    return _Top; 
                }
            }

            private double _Left;
            private double _Top;

            private void UpdatePosition()
            {
                // Parent is null until the adorner is added to a layer; until then the offset is
                // only stored.
                AdornerLayer adnLayer = (this.Parent as AdornerLayer);
                if (adnLayer != null)               
                    adnLayer.Update(this.AdornedElement);
            }

            protected override Visual GetVisualChild(int index)
            {
                return adornerCanvas;
            }

            /// <summary>
            /// Must match GetVisualChild: there is exactly one child, the canvas.
            /// </summary>
            protected override int VisualChildrenCount
            {
                get
                {
                    return (1);
                }
            }
            protected override Size MeasureOverride(Size finalSize)
            {
                this.adornerCanvas.Measure(finalSize);
                return this.adornerCanvas.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                // The canvas fills the adorner's whole area, and the line coordinates are relative
                // to its top-left corner.
                this.adornerCanvas.Arrange(new Rect(finalSize));
                return finalSize;
            }
                        
            /// <summary>
            /// The layer's own transform comes first and the Left/Top offset second, so Top uses
            /// the grid coordinates computed in PreviewDragEnter.
            /// </summary>
            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                GeneralTransformGroup result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
                result.Children.Add(new TranslateTransform(_Left, _Top));
                return result;
            }
        }

        //マウスカーソル位置を取得する機能のクラス(たまたまやり方が見つかった(Web検索して)のでそのまま流用）
        public static class CursorInfo
        {
            [StructLayout(LayoutKind.Sequential)]
            private struct POINT
            {
                public int X;
                public int Y;
            }

            /// <summary>
            /// スクリーン座標でマウス位置を取得する
            /// </summary>
            /// <param name="pt"></param>
            [DllImport("user32.dll")]
            private static extern void GetCursorPos(out POINT pt);
            /// <summary>
            /// スクリーン座標をクライアント座標に変換する
            /// </summary>
            /// <param name="hwnd"></param>
            /// <param name="pt"></param>
            [DllImport("user32.dll")]
            private static extern int ScreenToClient(IntPtr hwnd, ref POINT pt);

            /// <summary>
            /// Reads the cursor in screen coordinates and converts it to client coordinates of the
            /// window hosting v. The result is returned in the Win32 calls' integer units, without
            /// conversion to WPF device-independent units.
            /// </summary>
            public static System.Windows.Point GetNowPosition(Visual v)
            {
                POINT p;
                GetCursorPos(out p);
                // If v has no HwndSource, presentationSource is null and reading Handle throws.
                HwndSource presentationSource =
                    PresentationSource.FromVisual(v) as HwndSource;

                IntPtr handle = presentationSource.Handle;
                ScreenToClient(handle, ref p);
                return new System.Windows.Point(p.X, p.Y);
            }
        }
        #endregion
    }

}
