/*
 * Edits a SearchTarget bound as DataContext: a list of custom groups that can be added, deleted,
 * renamed in place and reordered by dragging, plus filtered views of custom targets. A press
 * records the item, and a move past the system drag threshold starts a blocking DoDragDrop. While
 * that drag runs, the enter, over and leave handlers move an insertion line and start or stop an
 * auto-scroll timer, and the Drop handler reorders the collection. Cleanup runs once DoDragDrop
 * returns. The drag handlers share the fields dragItem, dragGhost, dispatcherTimer, vscrollPos and
 * insertionAdorner. Checkbox changes refresh the selected-items view by hand, because a filter
 * only re-runs on Refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Media;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dorlania.CYTETEC.PrintCreator.Search{
	/// <summary>
	/// UCCustomizeSearchTarget.xaml の相互作用ロジック
	/// </summary>
	public partial class UCCustomizeSearchTarget : UserControl {
		private SearchTarget searchTargetData;
		ListBoxItem dragItem; // ドラッグ中の項目。
		Point dragStartPos; // ドラッグ開始位置。
		DragAdorner dragGhost; // ドラッグ中のゴースト。
		/// <summary>
		/// Auto-scroll timer; while it is non-null a scroll in one direction is in progress, and at
		/// most one exists at a time.
		/// </summary>
		DispatcherTimer dispatcherTimer;
		InsertionAdorner insertionAdorner;
		const double autoScrollInterval = 0.2; // ListBoxのスクロール間隔。
		const double autoScrollAreaHeight = 20; // ListBoxのスクロールを開始する上下の高さ。
		/// <summary>
		/// Scroll offset captured when a drag starts, stepped by one on each timer tick, and
		/// scrolled back to when the drag ends.
		/// </summary>
		double vscrollPos;

		public UCCustomizeSearchTarget() {
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(UCCustomizeSearchTarget_Loaded);
		}

		private void UCCustomizeSearchTarget_Loaded(object sender, RoutedEventArgs e) {
			// 親のウインドウのマウス操作を見る
			Window win = Window.GetWindow(this);
			if (win != null) {
				// Any mouse press in the parent window ends group-name editing; if the control is
				// not yet in a window, no handler is attached.
				// Loaded runs again each time the control is shown, so the handler is removed first to
				// keep a single one.
				win.MouseDown -= new MouseButtonEventHandler(window_MouseDown);
				win.MouseDown += new MouseButtonEventHandler(window_MouseDown);
			}
		}

		public SearchTarget SearchTargetData {
			get { return searchTargetData; }
			set {
				searchTargetData = value;
				// Assigning DataContext makes the XAML bindings and collection filters follow the
				// new object.
				this.DataContext = value;
			}
		}

		#region Filter
		/// <summary>
		/// Accepts a CustomTarget only when its TargetItem is in CategoryCollection; rejects every
		/// item while the data or that collection is null.
		/// </summary>
		private void customCategoriesCollectionViewSource_Filter(object sender, FilterEventArgs e) {
			CustomizeSearchTarget.CustomTarget customTarget = e.Item as CustomizeSearchTarget.CustomTarget;

			if (customTarget == null || SearchTargetData == null || SearchTargetData.CategoryCollection == null) {
				e.Accepted = false;
				return;
			}

			e.Accepted = SearchTargetData.CategoryCollection.Contains(customTarget.TargetItem);
		}

		/// <summary>
		/// The complement of the filter above, except that both reject everything when the data is
		/// null, so on null neither view shows items.
		/// </summary>
		private void customBooksCollectionViewSource_Filter(object sender, FilterEventArgs e) {
			CustomizeSearchTarget.CustomTarget customTarget = e.Item as CustomizeSearchTarget.CustomTarget;

			if (customTarget == null || SearchTargetData == null || SearchTargetData.CategoryCollection == null) {
				e.Accepted = false;
				return;
			}

			e.Accepted = !SearchTargetData.CategoryCollection.Contains(customTarget.TargetItem);
		}
		#endregion

		private void buttonAddGroup_Click(object sender, RoutedEventArgs e) {
			if (SearchTargetData == null || SearchTargetData.CustomGroupCollection == null) return;
			// The new group is appended, selected as the last index, and laid out, so that
			// startChangeGroupName can find its generated container; without UpdateLayout,
			// ContainerFromItem can return null and editing would not start.
			SearchTargetData.CustomGroupCollection.AddTail();
			if (SearchTargetData.CustomGroupCollection.Count > 0) {
				listBoxCustomGroup.SelectedIndex = SearchTargetData.CustomGroupCollection.Count - 1;
			}
			listBoxCustomGroup.UpdateLayout();
			startChangeGroupName();
		}

		private void buttonDeleteGroup_Click(object sender, RoutedEventArgs e) {
			int selectedIndex = listBoxCustomGroup.SelectedIndex;
			if (SearchTargetData == null || SearchTargetData.CustomGroupCollection == null || selectedIndex == -1) return;
			SearchTargetData.CustomGroupCollection.RemoveAt(selectedIndex);
			// Keeps the same index so the following group becomes selected; deleting the last one
			// steps back, e.g. with 3 groups, deleting index 2 leaves 2 groups and selects index
			// 1. Deleting the only group leaves the index at -1 and no selection is set.
			if (selectedIndex >= SearchTargetData.CustomGroupCollection.Count) selectedIndex--;
			if (selectedIndex >= 0) {
				listBoxCustomGroup.SelectedIndex = selectedIndex;
			}
			listBoxCustomGroup.ScrollIntoView(listBoxCustomGroup.SelectedItem);
		}

		private void buttonChangeGroupName_Click(object sender, RoutedEventArgs e) {
			startChangeGroupName();
		}

		/// <summary>
		/// Turns on in-place editing in the EditBox inside the selected item's container; it does
		/// nothing when nothing is selected or the container has not been generated.
		/// </summary>
		private void startChangeGroupName() {
			object selectedItem = listBoxCustomGroup.SelectedItem;
			if (selectedItem == null) return;
			DependencyObject container = listBoxCustomGroup.ItemContainerGenerator.ContainerFromItem(selectedItem);
			if (container == null) return;
			EditBox edit = getEditBox(container);
			if (edit != null) {
				edit.IsEditing = true;
			}
			listBoxCustomGroup.ScrollIntoView(listBoxCustomGroup.SelectedItem);
		}

		/// <summary>
		/// Mirror of startChangeGroupName, run on any mouse press in the parent window.
		/// </summary>
		private void endChangeGroupName() {
			object selectedItem = listBoxCustomGroup.SelectedItem;
			if (selectedItem == null) return;
			DependencyObject container = listBoxCustomGroup.ItemContainerGenerator.ContainerFromItem(selectedItem);
			if (container == null) return;
			EditBox edit = getEditBox(container);
			if (edit != null) {
				edit.IsEditing = false;
			}
		}

		/// <summary>
		/// Depth-first search of the visual tree that returns the first EditBox found, including
		/// the starting element itself.
		/// </summary>
		private EditBox getEditBox(DependencyObject item) {
			if (item == null) return null;

			EditBox edit = item as EditBox;
			if (edit != null) return edit;

			int children = VisualTreeHelper.GetChildrenCount(item);
			for (int i = 0; i < children; i++) {
				edit = getEditBox(VisualTreeHelper.GetChild(item, i));
				if (edit != null) return edit;
			}

			return null;
		}

		private void window_MouseDown(object sender, MouseButtonEventArgs e) {
			endChangeGroupName();
		}

		#region 項目のドラッグによる移動
		/// <summary>
		/// マウスが項目の上で押された瞬間の処理
		/// </summary>
		private void listBoxCustomGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			ListBoxItem item = sender as ListBoxItem; // 押されたマウスの下にある ListBoxItem を取る。
			if (item == null) return; // 全然違うものが押された時はドロップしない。
			dragItem = item; // ドラッグ元と項目をわかるようにフィールドに記録する。
			dragStartPos = e.GetPosition(dragItem); // ドラッグ開始位置をフィールドに記録する。
		}

		/// <summary>
		/// マウスが項目の上で離されたときの処理（動かさずに離したら次のドラッグの元にしない）
		/// </summary>
		private void listBoxCustomGroup_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			// Releasing the button clears the recorded item, so a later move with the button held
			// down cannot start a drag from a stale press.
			dragItem = null;
		}

		/// <summary>
		/// マウスが動いたときの処理
		/// </summary>
		private void listBoxCustomGroup_PreviewMouseMove(object sender, MouseEventArgs e) {
			// A drag starts only with the left button held, a recorded press, and no ghost,
			// because a non-null ghost means a drag is already running.
			if (e.LeftButton == MouseButtonState.Pressed && dragGhost == null && dragItem != null) {
				dragItem.IsSelected = true;
				Point pos = e.GetPosition(dragItem);
				// ドラッグ開始位置から押した項目の上下左右に最低移動量動いたら
				if (Math.Abs(pos.X - dragStartPos.X) > SystemParameters.MinimumHorizontalDragDistance
					|| Math.Abs(pos.Y - dragStartPos.Y) > SystemParameters.MinimumVerticalDragDistance) {
					// リストがドロップを受け入れるようにする。
					listBoxCustomGroup.AllowDrop = true;
					// ゴースト表示用に Adorner 作成を作成して VisualTree に加える
					AdornerLayer layer = AdornerLayer.GetAdornerLayer(listBoxCustomGroup);
					// The ghost is drawn over the list from the dragged item, positioned by the
					// offset at which the item was pressed.
					dragGhost = new DragAdorner(listBoxCustomGroup, dragItem, 0.5, dragStartPos);
					layer.Add(dragGhost);
					// ドラッグ開始前の状態を記録
					ScrollViewer scrollViewer = getListBoxCustomGroupScrollViewer();
					vscrollPos = scrollViewer == null ? 0 : scrollViewer.VerticalOffset;
					// Pinning the current height stops the list from resizing while the drag and
					// auto-scroll run.
					listBoxCustomGroup.MaxHeight = listBoxCustomGroup.ActualHeight;
					listBoxCustomGroup.MinHeight = listBoxCustomGroup.ActualHeight;
					// ドラッグ移動の開始
					DragDrop.DoDragDrop(dragItem, dragItem, DragDropEffects.Move);
					// ドラッグ移動の終了
					// A drag cancelled or dropped outside the list skips the Drop handler, so the
					// scroll timer is stopped here too.
					if (dispatcherTimer != null) {
						dispatcherTimer.Stop();
						dispatcherTimer = null;
					}
					// This code runs only after DoDragDrop returns, whether the drag was dropped
					// or cancelled. The height limits are released and the list returns to
					// vscrollPos, which is wherever auto-scrolling left it. The ghost is removed
					// and drops are disabled again.
					listBoxCustomGroup.MaxHeight = double.PositiveInfinity;
					listBoxCustomGroup.MinHeight = 0;
					if (scrollViewer != null) scrollViewer.ScrollToVerticalOffset(vscrollPos);
					layer.Remove(dragGhost);
					dragGhost = null;
					dragItem = null;
					listBoxCustomGroup.AllowDrop = false;
				}
			}
		}

		/// <summary>
		/// ドラッグ中のマウス移動の処理。
		/// </summary>
		private void listBoxCustomGroup_QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
			if (dragGhost != null) {
				// QueryContinueDrag fires repeatedly on the source during the drag. The ghost
				// offset is the cursor minus the list origin, with both points expressed in this
				// control's coordinates.
				Point cursorPos = CursorInfo.GetNowPosition(this);
				Point listPos = this.PointFromScreen(listBoxCustomGroup.PointToScreen(new Point(0, 0)));
				dragGhost.LeftOffset = cursorPos.X - listPos.X;
				dragGhost.TopOffset = cursorPos.Y - listPos.Y;
			}
		}

		/// <summary>
		/// ドラッグしている時、項目が行き来した時の処理。
		/// </summary>
		private void listBoxCustomGroup_PreviewDragEnter(object sender, DragEventArgs e) {
			listBoxCustomGroup_UpdateInsertionPosition(sender, e);
			listBoxCustomGroup_UpdateScroll(sender, e);
		}

		/// <summary>
		/// ドラッグ中の動作。
		/// </summary>
		private void listBoxCustomGroup_PreviewDragOver(object sender, DragEventArgs e) {
			listBoxCustomGroup_UpdateInsertionPosition(sender, e);
			listBoxCustomGroup_UpdateScroll(sender, e);
		}

		private void listBoxCustomGroup_UpdateInsertionPosition(object sender, DragEventArgs e) {
			Point mouse = e.GetPosition(listBoxCustomGroup);
			ListBoxItem item = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
			// Only a dragged ListBoxItem whose DataContext is a CustomTargetGroup gets an
			// insertion line; any other data removes it.
			CustomizeSearchTarget.CustomTargetGroup customTargetGroup = item == null ? null : item.DataContext as CustomizeSearchTarget.CustomTargetGroup;
			if (item == null || customTargetGroup == null) {
				removeInsertionAdorner();
				return;
			}
			double siteWidth = listBoxCustomGroup.ActualWidth;
			ScrollViewer scrollViewer = getListBoxCustomGroupScrollViewer();
			if (scrollViewer != null && scrollViewer.ScrollableHeight > 0) {
				// When the list can scroll, the line is shortened by the scroll bar width so it
				// does not cover the bar.
				siteWidth -= SystemParameters.ScrollWidth;
			}
			// ドロップ先になる項目をリストを走査して上半分の範囲かを判定する
			for (int i = 0; i < SearchTargetData.CustomGroupCollection.Count; i++) {
				ListBoxItem listBoxItem = listBoxCustomGroup.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
				if (listBoxItem == null) continue; // 仮想化されて表示外の項目にはコンテナがない。
				Point location = listBoxCustomGroup.PointFromScreen(listBoxItem.PointToScreen(new Point(0, listBoxItem.ActualHeight / 2)));
				if (mouse.Y < location.Y) {
					createInsertionAdorner(listBoxCustomGroup, 0, location.Y - listBoxItem.ActualHeight / 2, siteWidth);
					return;
				}
			}
			// どの項目でもないときはリストの下半分に置く（最終項目の下に描く）。
			int index = SearchTargetData.CustomGroupCollection.Count - 1;
			if (index >= 0) {
				ListBoxItem last = listBoxCustomGroup.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
				if (last == null) { removeInsertionAdorner(); return; }
				Point location = listBoxCustomGroup.PointFromScreen(last.PointToScreen(new Point(0, last.ActualHeight)));
				createInsertionAdorner(listBoxCustomGroup, 0, location.Y, siteWidth);
			}
		}

		/// <summary>
		/// ドラッグ中にマウスがリストの上下に行ったときにオートスクロールする。
		/// </summary>
		private void listBoxCustomGroup_UpdateScroll(object sender, DragEventArgs e) {
			// マウスがリスト内の上にある時は上スクロールするタイマーを開始します。
			Point cursorPos = CursorInfo.GetNowPosition(this);
			Point listPos = this.PointFromScreen(listBoxCustomGroup.PointToScreen(new Point(0, 0)));
			// mouseUp is the distance below the list top; mouseDown is the distance below the list
			// bottom and is negative inside the list. For example, with a list height of 200 and
			// the cursor 190 below the top, mouseDown is -10, which is greater than -20, so
			// scrolling goes down.
			double mouseUp = cursorPos.Y - listPos.Y;
			double mouseDown = cursorPos.Y - (listPos.Y + listBoxCustomGroup.ActualHeight);

			if (mouseUp < autoScrollAreaHeight) {
				// A running timer is left in place regardless of the direction it scrolls; a new
				// one is created only when none exists.
				if (dispatcherTimer == null) {
					// スクロール用のタイマーをつくります。
					dispatcherTimer = new DispatcherTimer();
					dispatcherTimer.Interval = TimeSpan.FromSeconds(autoScrollInterval);
					// 一定時間ごとのイベントメソッドを登録する
					dispatcherTimer.Tick += new EventHandler(dispatcherTimer_TickUp);
					// 一定時間ごとのタイマーを開始する
					dispatcherTimer.Start();
				}
				return;
			} else if (mouseDown > -autoScrollAreaHeight) {
				if (dispatcherTimer == null) {
					// スクロール用のタイマーをつくります。
					dispatcherTimer = new DispatcherTimer();
					dispatcherTimer.Interval = TimeSpan.FromSeconds(autoScrollInterval);
					// 一定時間ごとのイベントメソッドを登録する
					dispatcherTimer.Tick += new EventHandler(dispatcherTimer_TickDown);
					// 一定時間ごとのタイマーを開始する
					dispatcherTimer.Start();
				}
				return;
			} else {
				if (dispatcherTimer != null) {
					// スクロール用のタイマーをとめます
					dispatcherTimer.Stop();
					dispatcherTimer = null;
				}
			}
		}

		/// <summary>
		/// 上スクロールを実行する。
		/// </summary>
		private void dispatcherTimer_TickUp(object sender, EventArgs e) {
			// リストからスクロールビューアを取る
			ScrollViewer scrollViewer = getListBoxCustomGroupScrollViewer();
			// Each 0.2 s tick moves one unit up from vscrollPos and stops the timer at offset 0.
			if (scrollViewer == null) return;
			// もう上限ならとめます
			if (vscrollPos <= 0) {
				// スクロール用のタイマーをとめます
				dispatcherTimer.Stop();
				dispatcherTimer = null;
			} else {
				vscrollPos--;
				scrollViewer.ScrollToVerticalOffset(vscrollPos);
			}
		}

		/// <summary>
		/// 下スクロールを実行する。
		/// </summary>
		private void dispatcherTimer_TickDown(object sender, EventArgs e) {
			// リストからスクロールビューアを取る
			ScrollViewer scrollViewer = getListBoxCustomGroupScrollViewer();
			// Each tick moves one unit down and stops the timer once VerticalOffset reaches
			// ScrollableHeight.
			if (scrollViewer == null) return;
			// もう下限ならとめます
			if (scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight) {
				// スクロール用のタイマーをとめます
				dispatcherTimer.Stop();
				dispatcherTimer = null;
			} else {
				vscrollPos++;
				scrollViewer.ScrollToVerticalOffset(vscrollPos);
			}
		}

		/// <summary>
		/// 大項目リストのスクロールビューワを返す
		/// </summary>
		/// <returns></returns>
		private ScrollViewer getListBoxCustomGroupScrollViewer() {
			// Expects the list template's first visual child to be a Border wrapping a
			// ScrollViewer; otherwise it returns null and callers skip scrolling.
			Border border = VisualTreeHelper.GetChild(listBoxCustomGroup, 0) as Border;
			if (border == null) return null;
			return border.Child as ScrollViewer;
		}

		private void listBoxCustomGroup_PreviewDragLeave(object sender, DragEventArgs e) {
			removeInsertionAdorner();
		}

		private void createInsertionAdorner(UIElement adornedElement, double left, double top, double width) {
			// The adorner is created once per drag and then only moved, so repeated DragOver
			// events do not stack lines.
			if (insertionAdorner == null) {
				insertionAdorner = new InsertionAdorner(adornedElement);
				AdornerLayer layer = AdornerLayer.GetAdornerLayer(adornedElement);
				layer.Add(insertionAdorner);
			}
			insertionAdorner.Left = left;
			insertionAdorner.Top = top;
			insertionAdorner.Width = width;
		}

		private void removeInsertionAdorner() {
			// A null field means no line is shown, so calling this repeatedly is harmless.
			if (insertionAdorner == null) return;
			AdornerLayer layer = AdornerLayer.GetAdornerLayer(insertionAdorner.AdornedElement);
			layer.Remove(insertionAdorner);
			insertionAdorner = null;
		}


		/// <summary>
		/// ドロップ
		/// </summary>
		private void listBoxCustomGroup_Drop(object sender, DragEventArgs e) {
			// The drop stops auto-scroll, removes the line, and then applies the same midpoint
			// rule as the insertion line to choose the target.
			if (dispatcherTimer != null) {
				// スクロール用のタイマーをとめます
				dispatcherTimer.Stop();
				dispatcherTimer = null;
			}
			removeInsertionAdorner();
			Point mouse = e.GetPosition(listBoxCustomGroup);
			ListBoxItem item = e.Data.GetData(typeof(ListBoxItem)) as ListBoxItem;
			CustomizeSearchTarget.CustomTargetGroup customTargetGroup = item == null ? null : item.DataContext as CustomizeSearchTarget.CustomTargetGroup;
			if (item == null || customTargetGroup == null) {
				return;
			}
			CustomizeSearchTarget.CustomTargetGroupCollection collection = SearchTargetData.CustomGroupCollection;
			// ドラッグ中の項目の位置を取る
			int droppedIndex = collection.IndexOf(customTargetGroup);
			// ドロップ先になる項目をリストを走査して上半分の範囲かを判定して
			// 適切な前方の項目にドラッグしてきたものを移動する
			for (int i = 0; i < collection.Count; i++) {
				ListBoxItem listBoxItem = listBoxCustomGroup.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
				if (listBoxItem == null) continue; // 仮想化されて表示外の項目にはコンテナがない。
				Point location = listBoxCustomGroup.PointFromScreen(listBoxItem.PointToScreen(new Point(0, listBoxItem.ActualHeight / 2)));
				if (mouse.Y < location.Y) {
					// Moving down subtracts one because removing the source shifts later items up.
					// For example, dragging index 0 above item 3 calls Move(0, 2), leaving it just
					// before the former item 3, while index 4 onto item 1 calls Move(4, 1).
					collection.Move(droppedIndex, droppedIndex < i ? i - 1 : i);
					// ドラッグ中に選択中の項目の解除でリストの選択項目が変わるので再度選択します
					item.IsSelected = true;
					// ドラッグ前の状態に戻します
					listBoxCustomGroup.MaxHeight = Double.PositiveInfinity;
					listBoxCustomGroup.MinHeight = 0;
					return;
				}
			}
			// どの項目の範囲にもなかった場合リストの後方かを判定してドラッグしてきたものを
			// 最後に移動する
			int lastIndex = collection.Count - 1;
			// With no midpoint below the mouse, the group goes to the end.
			collection.Move(droppedIndex, lastIndex);
			// ドラッグ中に選択中の項目の解除でリストの選択項目が変わるので再度選択します
			item.IsSelected = true;
		}
		#endregion

		#region checkボックスの一括チェックオンオフ
		private void buttonSelectAll_Click(object sender, RoutedEventArgs e) {
			selectAll(true);
		}
		private void buttonDeselectAll_Click(object sender, RoutedEventArgs e) {
			selectAll(false);
		}
		/// <summary>
		/// Sets IsSelected on every non-null target of the selected group, then refreshes the
		/// selected-items view so its filter sees the new values.
		/// </summary>
		private void selectAll(bool selection) {
			CustomizeSearchTarget.CustomTargetGroup customTargetGroup = listBoxCustomGroup.SelectedItem as CustomizeSearchTarget.CustomTargetGroup;
			if (customTargetGroup == null || customTargetGroup.Items == null) return;
			foreach (CustomizeSearchTarget.CustomTarget customTarget in customTargetGroup.Items) {
				if (customTarget != null) {
					customTarget.IsSelected = selection;
				}
			}
			updateSelectedCustomItems();
		}
		#endregion

		#region 選択アイテムの（再）表示
		private void selectedCustomItemsCollectionViewSource_Filter(object sender, FilterEventArgs e) {
			CustomizeSearchTarget.CustomTarget customTarget = e.Item as CustomizeSearchTarget.CustomTarget;
			if (customTarget == null) {
				e.Accepted = false;
				return;
			}

			// The selected-items view lists exactly the targets whose IsSelected is true at the
			// last Refresh.
			e.Accepted = customTarget.IsSelected;
		}

		private void targetButton_Checked(object sender, RoutedEventArgs e) {
			updateSelectedCustomItems();
		}

		private void targetButton_UnChecked(object sender, RoutedEventArgs e) {
			updateSelectedCustomItems();
		}

		private void updateSelectedCustomItems() {
			// The default view of the ItemsSource is what the filter runs on, so refreshing it
			// re-evaluates every item.
			System.ComponentModel.ICollectionView collectionView = CollectionViewSource.GetDefaultView(listBoxSelectedCustomItems.ItemsSource);

			if (collectionView != null) {
				collectionView.Refresh();
			}
		}
		#endregion

		private void listBoxCustomGroup_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// 常に項目を選択状態に保つ。
			if (e.AddedItems == null || e.AddedItems.Count == 0) {
				if (e.RemovedItems != null && e.RemovedItems.Count > 0) {
					listBoxCustomGroup.SelectedValue = e.RemovedItems[0];
				}
			}
		}
	}
}
