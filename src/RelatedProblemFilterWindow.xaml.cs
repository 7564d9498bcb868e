/*
 * Edits a filter XML element in place for a dialog. Setting FilterElement binds the window to that
 * element and gives each descendant series without a select attribute the value "true", so every
 * series has a value for the bindings to show. The select-all and clear-all buttons then rewrite
 * that attribute on all descendant series. Because the element is changed directly, the caller
 * sees any edits even when the dialog is closed without OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Xml.Linq;


namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// RelatedProblemFilterWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RelatedProblemFilterWindow : WindowBase
    {
        XElement filterXml = null;

        public RelatedProblemFilterWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// フィルタ要素データ
        /// </summary>
        public XElement FilterElement
        {
            get
            {
                return this.filterXml;
            }
            set
            {
                this.filterXml = value;
                // This is set before the null check, so assigning null also clears the bound data
                // context.
                this.DataContext = this.filterXml;

                if (this.filterXml == null)
                    return;

                //select属性の補完処理
                foreach (XElement xel in this.filterXml.Descendants("series"))
                {
                    if (xel.Attribute("select") == null)
                        xel.SetAttributeValue("select", "true");
                }
            }
        }

        private void buttonAllSelect_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons act on all descendant series, the ones the list shows under their
            // categories.
            if (this.DataContext != null && this.DataContext is XElement)
            {
                foreach(XElement xel in (this.DataContext as XElement).Descendants("series"))
                {
                    xel.SetAttributeValue("select", "true");
                }
            }
        }

        private void buttonAllClear_Click(object sender, RoutedEventArgs e)
        {
            // Like select-all, this does nothing until an element has been assigned through
            // FilterElement.
            if (this.DataContext != null && this.DataContext is XElement)
            {
                foreach (XElement xel in (this.DataContext as XElement).Descendants("series"))
                {
                    xel.SetAttributeValue("select", "false");
                }
            }
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help file at a fixed topic, with no owner control passed.
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0710");
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // When the window was shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;            
        }
    }
}
