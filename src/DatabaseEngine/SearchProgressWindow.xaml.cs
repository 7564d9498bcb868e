/*
 * Progress window whose Persentage setter limits how often the bar is updated.
 */
using System.Windows;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    public partial class SearchProgressWindow : Window
    {
        public SearchProgressWindow()
        {
            InitializeComponent();
        }

        public double Persentage
        {
            get
            {
                return progressBar.Value;
            }
            set
            {
                if (100 - value <= 0.000001)
                {
                    progressBar.Value = 100;
                    return;
                }

                // Updates only when the increase covers at least one pixel, treating the value as
                // a percentage of the width: with a 300-pixel bar at 10, the new value must be
                // 10.34 or more. Decreases are never applied.
                if ((value - progressBar.Value) * progressBar.ActualWidth >= 100)
                {
                    progressBar.Value = value;
                }
            }
        }
    }
}
