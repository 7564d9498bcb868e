/*
 * User control with two display flags. IsSearchTypeDisplay is a dependency property, so it can be
 * a binding target. IsTypeNameDisplay is a plain property whose setter directly shows or hides
 * textBlockTypeName.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.PrintCreator.Search {
    public partial class UCSettingSearchInformation : UserControl
    {
        /// <summary>
        /// Passing null metadata gives a default of false and no change callback.
        /// </summary>
        public static readonly DependencyProperty IsSearchTypeDisplayProperty = DependencyProperty.Register("IsSearchTypeDisplay", typeof(bool), typeof(UCSettingSearchInformation), null);

        public bool IsSearchTypeDisplay
        {
            get { return (bool)GetValue(IsSearchTypeDisplayProperty); }
            set
            {
                // WPF bindings call SetValue directly, so any logic added to this wrapper would be
                // skipped by them.
                SetValue(IsSearchTypeDisplayProperty, value);
            }
        }

        private bool isTypeNameDisplay;

        public bool IsTypeNameDisplay
        {
            get
            {
                return isTypeNameDisplay;
            }
            set
            {
                // Collapsed also removes the text block from layout, unlike Hidden.
                isTypeNameDisplay = value;
                if (value == true)
                {
                    this.textBlockTypeName.Visibility = Visibility.Visible;
                }
                else
                {
                    this.textBlockTypeName.Visibility = Visibility.Collapsed;
                }
            }
        }

        public UCSettingSearchInformation()
        {
            InitializeComponent();
        }
    }
}
