/*
 * Draws a translucent copy of a dragged element in the adorner layer that callers can move. The
 * constructor fills a rectangle the size of the element's bounds with a VisualBrush and records
 * the drag start point. Setting LeftOffset or TopOffset stores the distance from that point and
 * asks the adorner layer to update. The layer then uses GetDesiredTransform to shift the copy by
 * those offsets.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// ドラッグ中の問題枠のUIデータ
	/// </summary>
	internal class DragAdorner : Adorner
	{
		private UIElement child;
		private double xCenter;
		private double yCenter;

		// マウスポインタからUIデータの相対座標
		private double leftOffset, topOffset;

		// =====================================================================

		public DragAdorner(UIElement owner)
			: base(owner)
		{
		}

		public DragAdorner(UIElement owner,
  							UIElement adornElement,
  							double opacity,
 							 Point dragPos)
		  : base(owner)
		{
			// 半透明なイメージブラシを作成
			VisualBrush brush = new VisualBrush(adornElement);
			brush.Opacity = opacity;

			// 問題枠領域を長方形で作成
			var bounds = VisualTreeHelper.GetDescendantBounds(adornElement);
			var r = new Rectangle
			{
		  		Width = bounds.Width,
		  		Height = bounds.Height
			};

			// dragPos is kept so that later offsets are measured from the grab point. For example,
			// setting LeftOffset to 250 with xCenter 40 stores 210, and the copy is translated 210
			// units.
			this.xCenter = dragPos.X;
			this.yCenter = dragPos.Y;

			// 長方形の塗りつぶしにプラシを設定し、子要素にする
			r.Fill = brush;
			this.child = r;
		}
		// =====================================================================

		#region プロパティ

		public double LeftOffset
		{
			get { return this.leftOffset; }
			set
			{
				this.leftOffset = value - this.xCenter;
				this.updatePosition();
			}
		}

		public double TopOffset
		{
			get { return this.topOffset; }
			set
			{
				this.topOffset = value - this.yCenter;
				this.updatePosition();
			}
		}

		#endregion

		#region publicメソッド

		private void updatePosition()
		{
			if (this.Parent is AdornerLayer adornerLayer)
			{
				adornerLayer.Update(this.AdornedElement);
			}
		}

		/// <summary>
		/// The rectangle is the only child, so the index is not checked.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			return this.child;
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			this.child.Measure(constraint);
			return this.child.DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			this.child.Arrange(new Rect(this.child.DesiredSize));
			return finalSize;
		}

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			var result = new GeneralTransformGroup();
			result.Children.Add(base.GetDesiredTransform(transform));
			result.Children.Add(new TranslateTransform(this.leftOffset, this.topOffset));

			return result;
		}

		#endregion
	}
}
