/*
 * Lets the user set the conditions for a similar-problem search, then closes the dialog with a
 * choice to replace the target problem or add to it. The conditions live in one XML element on the
 * manager, SearchCondition, and that element is the state shared by everything here. Assigning
 * SearchManager binds it as the DataContext and restores each combo box's selection from "select"
 * attributes. ComboBox_SelectionChanged writes the user's choice back into those same attributes.
 * The replace and add buttons record the choice on the manager and then set DialogResult to true,
 * which closes the window when it was shown with ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// SimilarProblemSearchWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimilarProblemSearchWindow : WindowBase
    {
        public SimilarProblemSearchWindow()
        {
            InitializeComponent();
        }

        private SimilarProblemSearchManager searchManager = null;
        /// <summary>
        /// Assign this before the window is used. A null value clears the field but leaves the
        /// previous DataContext and combo selections as they were.
        /// </summary>
        public SimilarProblemSearchManager SearchManager
        {
            get { return this.searchManager; }
            set
            {
                this.searchManager = value;
                if (this.searchManager != null)
                {
                    // The DataContext is set first, then the combo selections are restored from
                    // that same XML element.
                    this.DataContext = this.searchManager.SearchCondition;
                    this.initComboBoxSelection();
                }
            }
        }

        private void replaceProblemButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.SearchManager != null)
            {
                // Without a manager the dialog still closes with true, but no replace or add
                // status is recorded anywhere.
                this.SearchManager.SimilarSearchStatus = ProblemInfo.SimilarProblemSearchStatus.ReplaceTarget;
            }
            this.DialogResult = true;
        }

        private void addProblemButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.SearchManager != null)
            {
                this.SearchManager.SimilarSearchStatus = ProblemInfo.SimilarProblemSearchStatus.AddTarget;
            }
            this.DialogResult = true;
        }

        private void gotFocus_UCCheckTreeView(object sender, RoutedEventArgs e)
        {
            // Putting focus on the tree view checks the same-theme-all radio button, so using the
            // tree always applies to that option.
            this.radioButtonSameThemeAll.IsChecked = true;
        }

        private void buttonTheme_Click(object sender, RoutedEventArgs e)
        {
            ProblemInformationWindow informationWindow = new ProblemInformationWindow(false);
            // SearchManager is used without a check here, so it must already be assigned before
            // this button is clicked.
            informationWindow.SetProblem(this.SearchManager.Problem);
            informationWindow.Owner = this;
            informationWindow.ShowDialog();
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the application's help file at a fixed topic ID.
            System.Windows.Forms.Help.ShowHelp(null, GlobalMethod.CYTETECHelpPath, System.Windows.Forms.HelpNavigator.TopicId, "0067");
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb == null)
            {
                return;
            }

            // ドロップダウンで選択状態になったXElementの属性selectを true に、
            // それ以外の要素のselect属性を false にする。
            foreach (Object item in cmb.ItemsSource)
            {
                XElement element = item as XElement;
                if (element != null)
                {
                    // Items are compared by reference, so two elements with identical content are
                    // still told apart. For example, with three items where the second is chosen,
                    // the second gets select="true" and the other two get "false".
                    // SetAttributeValue adds the attribute when it is missing, and items that are
                    // not XElement are skipped.
                    if (object.ReferenceEquals(element, cmb.SelectedItem))
                    {
                        element.SetAttributeValue("select", "true");
                    }
                    else
                    {
                        element.SetAttributeValue("select", "false");
                    }
                }
            }
        }

        /// <summary>
        /// 類問抽出条件のコンボボックスの選択状態をXMLから設定する。
        /// </summary>
        private void initComboBoxSelection()
        {
            // Each combo box matches a child element of SearchCondition with the given name.
            initComboBoxSelectionCore(this.sameThemeNormalComboBox, "samethemenormal");
            initComboBoxSelectionCore(this.sameThemeAllComboBox, "samethemeall");
        }

        /// <summary>
        /// 類問抽出条件のコンボボックスの選択状態をXMLから設定する。
        /// </summary>
        /// <param name="comboBox">対象とするConboBox</param>
        /// <param name="xmlElementName">ApplicationX.propertiesファイルの拡張領域に定義した
        ///   XML文書の要素名</param>
        private void initComboBoxSelectionCore(ComboBox comboBox, string xmlElementName)
        {
            // Any missing input, manager, condition element or named child ends the method quietly
            // and leaves the combo box unselected.
            if (comboBox == null || xmlElementName == null)
            {
                return;
            }
            if (this.SearchManager == null)
            {
                return;
            }
            XElement element = this.searchManager.SearchCondition;
            if (element == null)
            {
                return;
            }
            XElement sameThemeElement = element.Element(xmlElementName);
            if (sameThemeElement == null)
            {
                return;
            }
            IEnumerable<XElement> subElements = sameThemeElement.Elements();
            foreach (XElement subElement in subElements)
            {
                // The string cast yields null when the attribute is missing, so such children
                // never match.
                string attribute = (string)subElement.Attribute("select");
                if (string.Equals(attribute, "true"))
                {
                    // The element itself is used as the value, and the first child marked "true"
                    // wins. With children A="false", B="true" and C="true", B is selected and C is
                    // ignored.
                    comboBox.SelectedValue = subElement;
                    return;
                }
            }
        }
    }

}
