/*
 * Hosts the detailed search panel and starts a search from it. The search button first writes the
 * and/or mode for the option items element from the mode radio buttons. It then writes each option
 * type's mode from its own SearchType flag and saves the free words into the document root. Only
 * then does it raise StartSearch, so handlers see a fully updated document. DataSourceDocument is
 * read from and written to the inner ucSearchDetailMain control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// Interaction logic for UCSetSearchDetail.xaml
    /// </summary>
    public partial class UCSetSearchDetail : UserControl
    {
        public delegate void EventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised by the search button after the document has been updated.
        /// </summary>
        public event EventHandler StartSearch;

        public XDocument DataSourceDocument 
        {
            get => ucSearchDetailMain.DataSourceDocument;
            set => ucSearchDetailMain.DataSourceDocument = value;
        }

        public UCSetSearchDetail()
        {
            InitializeComponent();
        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            var datasource = DataSourceDocument;
            // Without a document or root there is nothing to write the conditions into, so no
            // search is raised.
            if (datasource == null) return;
            var root = datasource.Root;
            if (root == null) return;
            var searchConditionsElement = GlobalMethod.GetItemsElement(root, "option");
            if (searchConditionsElement != null)
            {
                // A checked false-mode radio button means "or"; any other state, including
                // unchecked or null, means "and".
                if (ucSearchDetailMain.radioButtonSerchModeFalse.IsChecked.GetValueOrDefault())
                {
                    searchConditionsElement.SetAttributeValue("searchtype", "or");
                }
                else
                {
                    searchConditionsElement.SetAttributeValue("searchtype", "and");
                }
            }
            // Per-type modes are written only when the options tab is bound to an
            // ItemTypeCollection, and types without an element are skipped. SearchType true means
            // "and".
            if (ucSearchDetailMain.tabItemExOptions.DataContext != null &&
                ucSearchDetailMain.tabItemExOptions.DataContext is ItemTypeCollection)
            {
                var itemTypeCollection = ucSearchDetailMain.tabItemExOptions.DataContext as ItemTypeCollection;
                if (itemTypeCollection != null && itemTypeCollection.Types != null)
                {
                    foreach (var type in itemTypeCollection.Types)
                    {
                        if (type.Element != null)
                        {
                            if (type.SearchType)
                            {
                                type.Element.SetAttributeValue("searchtype", "and");
                            }
                            else
                            {
                                type.Element.SetAttributeValue("searchtype", "or");
                            }
                        }
                    }
                }
            }

            // Replaces the root's freewords child with the current box texts and also updates the
            // shared history.
            ucSearchDetailMain.ucSearchFromFreewordComboBox.SaveFreeword(root);

            // サーチ開始
            StartSearch(this, EventArgs.Empty);
        }

        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            ucSearchDetailMain.ClearSearchConditions();
        }

        private void buttonDispSettingInformation_Click(object sender, RoutedEventArgs e)
        {
            // The dialog belongs to ucSearchDetailMain; this button changes only its window state,
            // not its content.
            ucSearchDetailMain.dialogWindowSettingInformation.WindowState = Infragistics.Controls.Interactions.WindowState.Normal;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            buttonSearch.Focus();
        }

    }
}
