/*
 * Shows a preview of the ProblemInfo held in DataContext through the embedded ucProblemPreview
 * control, which reads images from the selected-problem preview path. Closing only hides the
 * window, so one instance is reused. The preview is redrawn when the window becomes visible, and
 * when DataContext changes while it is visible.
 */
using System.Windows;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// PreviewWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PreviewWindow : WindowBase
    {
        public PreviewWindow()
        {
            InitializeComponent();
            this.ucProblemPreview.ImageDirectory = GlobalMethod.CYTETECPreviewImageForSelectedProblemPath;
            this.MouseLeftButtonDown += (c, d) => { DragMove(); };
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling every close keeps the window alive for reuse.
            e.Cancel = true;
            Hide();
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            this.ucProblemPreview.Dispose();
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                // The as cast gives null when DataContext is not a ProblemInfo, and that null is
                // passed on.
                this.ucProblemPreview.OnPreviewImageChanged(this.DataContext as ProblemInfo);
            }
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
 		        this.ucProblemPreview.OnPreviewImageChanged(this.DataContext as ProblemInfo);       
            }
        }
    }
}
