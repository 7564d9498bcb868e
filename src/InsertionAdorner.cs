/*
 * Draws an insertion cursor over an adorned element, using a UCInsertionCursor as the adorner's
 * single visual child. Setting Left or Top asks the parent AdornerLayer to update, which
 * re-arranges the cursor at the new point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>挿入位置を表します</summary>
    internal class InsertionAdorner : Adorner
    {
        private UIElement child;
        private double left;
        private double top;

        public InsertionAdorner(UIElement adornedElement) : base(adornedElement)
        {
            this.child = new UCInsertionCursor();
        }

        public double Left
        {
            get { return this.left; }
            set
            { this.left = value; this.updatePosition(); }
        }

        public double Top
        {
            get { return this.top; }
            set
            { this.top = value; this.updatePosition(); }
        }

        private void updatePosition()
        {
            // Parent is null until the adorner is added to a layer; before that a new position is
            // only stored.
            var layer = this.Parent as AdornerLayer;
            if (layer != null)
            { layer.Update(this.AdornedElement); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this.AdornedElement.Measure(constraint);
            // The cursor is measured against the adorned element's desired size.
            this.child.Measure(this.AdornedElement.DesiredSize);
            return constraint;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The cursor is centered on Top and spans the adorner's Width: with Top 40 and a
            // cursor height of 6 it covers y 37 to 43.
            this.child.Arrange(new Rect(this.Left, this.Top - this.child.DesiredSize.Height / 2,
                this.Width, this.child.DesiredSize.Height));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
    }
}
