/*
 * Shows a preview of a selected problem and its information tabs in two grid rows separated by a
 * splitter. DisplaySelectedProblemInformations feeds the problem to the preview control and binds
 * its Informations to the tab control, hiding the tabs when there are none. A preview height set
 * before loading is applied once on Loaded as a star ratio between the two rows. CollapsedPreview
 * removes the preview row and the splitter entirely.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSelectProblemInformations.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSelectProblemInformations : UserControl
    {
        public double PreviewPaneHeight
        {
            // The getter returns the row's current rendered height, not the stored value, so the
            // property does not read back what was set. Setting it only matters before Loaded.
            get { return this.previewRow.ActualHeight ; }
            set { this.previewPaneHeight = value; }
        }
        private double previewPaneHeight;

        public UCSelectProblemInformations()
        {
            InitializeComponent();
            // Zero means no requested height, and initSize then keeps the row sizes from the XAML.
            this.previewPaneHeight = 0.0;
        }

        public void DisplaySelectedProblemInformations(ProblemInfo selectedProblem)
        {
            // The preview is updated even when the problem is null.
            this.ucProblemPreview.OnPreviewImageChanged(selectedProblem);

            if (selectedProblem != null)
            {
                this.problemInformationTabControl.ItemsSource = selectedProblem.Informations;
            }
            else
            {
                this.problemInformationTabControl.ItemsSource = null;
            }

            // A non-null problem whose Informations is null also collapses the tabs.
            if (this.problemInformationTabControl.ItemsSource != null)
            {
                this.problemInformationTabControl.Visibility = System.Windows.Visibility.Visible;
                // The first tab is selected each time a problem is shown.
                this.problemInformationTabControl.SelectedIndex = 0;
            }
            else
            {
                this.problemInformationTabControl.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.initSize();
        }

        private void initSize()
        {
            if (this.previewPaneHeight == 0.0)
            {
                return;
            }

            // The usable height excludes the splitter row.
            double useableHeight = this.gridRoot.ActualHeight - this.gridSplitterRow.ActualHeight;
            double targetHeight = this.previewPaneHeight;
            double restricedHeight = useableHeight - targetHeight;
            // The information row is kept at its minimum height and the preview takes whatever
            // space remains.
            if (restricedHeight < this.informationRow.MinHeight)
            {
                restricedHeight = this.informationRow.MinHeight;
                targetHeight = useableHeight - restricedHeight;
            }
            if (targetHeight >= this.previewRow.MinHeight)
            {
                // Star sizing keeps the requested proportion. For example, with 600 total and a 5
                // splitter, 595 is usable. A request of 400 leaves 195, which is raised to an
                // information minimum of 250, so the preview gets 345 and the rows become 1.38*
                // and 1*. If the preview would fall below its own minimum, the rows are left as
                // they are.
                this.previewRow.Height = new GridLength(targetHeight / restricedHeight, GridUnitType.Star);
                this.informationRow.Height = new GridLength(1.0, GridUnitType.Star);
            }
        }

        public void CollapsedPreview()
        {
            this.borderPreview.Visibility = System.Windows.Visibility.Collapsed;
            // MinHeight is cleared first because a row's MinHeight would otherwise stop the zero
            // height from taking effect.
            this.previewRow.MinHeight = 0;
            this.previewRow.Height = new System.Windows.GridLength(0.0);
            this.gridSplitter.Visibility = System.Windows.Visibility.Collapsed;
            this.borderInformation.BorderBrush = System.Windows.Media.Brushes.Transparent;
            this.borderInformationHeader.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void SetLayoutPattern(Nullable<bool> question, Nullable<bool> answer, Nullable<bool> explanation)
        {
            // Passes the three nullable flags straight to the preview control.
            this.ucProblemPreview.SetLayoutPattern(question, answer, explanation);
        }

    }
}
