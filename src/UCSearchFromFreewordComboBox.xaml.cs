/*
 * Keeps three free-word combo boxes (information, title and problem text) and a history of the
 * words searched. The history lives in GlobalSearchInit.FreeWordsElement, which is also the
 * control's DataContext. SaveFreeword moves or adds each non-blank box text to the front of its
 * section there, capped at twenty entries, and can also write the chosen words into a search
 * document's "freewords" element. Assigning DataSourceDocument clears the boxes and refills them
 * from the first saved word of each section, so saving and reloading a document restores the
 * texts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// Interaction logic for UCSearchFromFreewordComboBox.xaml
    /// </summary>
    public partial class UCSearchFromFreewordComboBox : UserControl
    {
        private XDocument datasourceDocument;

        /// <summary>
        /// History length per section; when a new word goes into a full section, the last node is
        /// dropped first.
        /// </summary>
        private const int MaxFreewordHistoryCount = 20;

        public XDocument DataSourceDocument
        {
            get => datasourceDocument;
            set
            {
                datasourceDocument = value;
                // Clearing first means a section missing from the new document leaves its box
                // empty instead of keeping the old text.
                ClearSelectedValue();
                if (datasourceDocument != null)
                {
                    var freewordsElement = datasourceDocument.Root.Element("freewords");
                    if (freewordsElement != null)
                    {
                        var informationElement = freewordsElement.Element("information");
                        if (informationElement != null)
                        {
                            // An explicit string cast of a missing freeword element gives null,
                            // which leaves the box empty.
                            comboBoxInformationFreeword.Text = (string)informationElement.Element("freeword");
                        }
                        var titleElement = freewordsElement.Element("title");
                        if (titleElement != null)
                        {
                            comboBoxTitleFreeword.Text = (string)titleElement.Element("freeword");
                        }
                        var problemElement = freewordsElement.Element("problem");
                        if (problemElement != null)
                        {
                            comboBoxProblemValueFreeword.Text = (string)problemElement.Element("freeword");
                        }
                    }
                }
            }
        }

        public UCSearchFromFreewordComboBox()
        {
            InitializeComponent();

            // A binding with only a Source makes the DataContext the shared history element
            // itself.
            var binding = new System.Windows.Data.Binding();
            binding.Source = GlobalSearchInit.FreeWordsElement;
            this.SetBinding(UCSearchFromFreewordComboBox.DataContextProperty, binding);
        }

        public void ClearSelectedValue()
        {
            comboBoxInformationFreeword.Text = string.Empty;
            comboBoxTitleFreeword.Text = string.Empty;
            comboBoxProblemValueFreeword.Text = string.Empty;
        }

        /// <summary>
        /// Without saveData, only the history is updated. With it, the "freewords" child is created
        /// if needed and emptied, attributes included, so it holds only the words of this save.
        /// </summary>
        public void SaveFreeword(XElement saveData = null)
        {
            XElement saveElement = null;
            if (saveData != null)
            {
                saveElement = saveData.Element("freewords");
                if (saveElement == null)
                {
                    saveElement = new XElement("freewords");
                    saveData.Add(saveElement);
                }
                saveElement.RemoveAll();
            }
            // The order of these calls is the order of the child elements written into
            // saveElement.
            saveFreewordMain("information", comboBoxInformationFreeword, GlobalSearchInit.FreeWordsElement, saveElement);
            saveFreewordMain("title", comboBoxTitleFreeword, GlobalSearchInit.FreeWordsElement, saveElement);
            saveFreewordMain("problem", comboBoxProblemValueFreeword, GlobalSearchInit.FreeWordsElement, saveElement);
        }

        private void saveFreewordMain(string tagName, ComboBox comboBox, XElement searchInitElemenet, XElement searchConditionElement)
        {
            if (comboBox == null) return;
            string text = comboBox.Text;
            // Blank text is skipped entirely, so it enters neither the history nor the search
            // condition.
            if (string.IsNullOrWhiteSpace(text)) return;
            var findTagElement = searchInitElemenet.Element(tagName);
            if (findTagElement == null)
            {
                findTagElement = new XElement(tagName);
                searchInitElemenet.Add(findTagElement);
            }
            if (tagName == "problem")
            {
                // Only the problem section carries the question and explanation check box states.
                // They are stored on the history element, so the copy into the search condition
                // picks them up; an unchecked or indeterminate box is written as "false".
                findTagElement.SetAttributeValue("isquestion", CheckBoxQuestion.IsChecked.GetValueOrDefault() ? "true" : "false");
                findTagElement.SetAttributeValue("isexplanation", CheckBoxExplanation.IsChecked.GetValueOrDefault() ? "true" : "false");
            }
            // ToList takes a snapshot of the children because a matching entry is removed and
            // re-inserted during the loop.
            foreach (var freeWordElement in findTagElement.Elements("freeword").ToList())
            {
                // The comparison is exact and case-sensitive with no trimming, so "abc" and "abc "
                // are separate entries. A matching entry is moved to the front and selected rather
                // than duplicated.
                if (freeWordElement.Value.Equals(text))
                {
                    freeWordElement.Remove();
                    findTagElement.AddFirst(freeWordElement);
                    comboBox.SelectedItem = freeWordElement;
                    if (searchConditionElement != null)
                    {
                        searchConditionElement.Add(new XElement(tagName,
                                                                findTagElement.Attributes(),
                                                                new XElement(freeWordElement)));
                    }
                    return;
                }
            }
            // Example: with 20 entries, the last node is removed, leaving 19, and the new word
            // brings the count back to 20.
            if (findTagElement.Elements("freeword").Count() >= MaxFreewordHistoryCount)
            {
                findTagElement.LastNode.Remove();
            }
            var newFreeWordElement = new XElement("freeword");
            newFreeWordElement.SetValue(text);
            findTagElement.AddFirst(newFreeWordElement);
            if (searchConditionElement != null)
            {
                // The condition gets a copy of the history element's attributes and word, so later
                // history changes do not alter the saved condition.
                searchConditionElement.Add(new XElement(tagName,
                                                        findTagElement.Attributes(),
                                                        new XElement(newFreeWordElement)));
            }
        }
    }
}
