/*
 * Shows details of a related problem. Assigning Problem sets DataContext and fills the
 * ucSelectProblemInformations control, whose inner preview reads images from the related-problem
 * path. Cancel and Escape only hide the window. The inner preview is disposed when the window is
 * closed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// RelatedProblemPreviewWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RelatedProblemPreviewWindow : WindowBase
    {
        private ProblemInfo problem;

        public ProblemInfo Problem
        {
            // The setter both rebinds DataContext and redraws the information panel with the new
            // value.
            set
            {
                problem = value;
                DataContext = problem;
                this.ucSelectProblemInformations.DisplaySelectedProblemInformations(this.problem);
            }
            get
            {
                return problem;
            }
        }

        public RelatedProblemPreviewWindow()
        {
            InitializeComponent();
            this.ucSelectProblemInformations.ucProblemPreview.ImageDirectory = GlobalMethod.CYTETECPreviewImageForRelatedPath;
            this.MouseLeftButtonDown += (c, d) => { DragMove(); };
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.ucSelectProblemInformations.ucProblemPreview.Dispose();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Hide();
            }
            // Every key press is marked handled, whatever the key, not only Escape.
            e.Handled = true;
        }
    }
}
