/*
 * Shows the parts of an information XML element in a set of item lists. Setting the
 * InformationElement dependency property runs a static callback that forwards to the instance. The
 * instance scrolls back to the top and rebinds every list. Five lists get the "type" children of
 * those "items" elements whose class attribute names the list, and the remarks and files lists get
 * the element's own "remarks" and "files" children, while a null element clears all lists. Two
 * private helpers merge one problem element into another: they match "items" by class and "type"
 * and "item" by id, and append unmatched children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// Interaction logic for UCInformationListView.xaml
    /// </summary>
    public partial class UCInformationListView : UserControl
    {
        /// <summary>
        /// Registered with a change callback so that both bindings and direct assignments refresh
        /// the lists.
        /// </summary>
        public static readonly System.Windows.DependencyProperty InformationElementProperty = System.Windows.DependencyProperty.Register(
            "InformationElement",
            typeof(XElement),
            typeof(UCInformationListView),
            new System.Windows.PropertyMetadata(new System.Windows.PropertyChangedCallback(OnInformationElementPropertyChangedCallBack)));

        public UCInformationListView()
        {
            InitializeComponent();
        }

        public XElement InformationElement
        {
            get { return (XElement)GetValue(InformationElementProperty); }
            set { SetValue(InformationElementProperty, value); }
        }

        public static void OnInformationElementPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so it recovers the owning control from the sender and
            // ignores any other object.
            UCInformationListView ucInformationListView = d as UCInformationListView;
            if (ucInformationListView == null) return;

            ucInformationListView.OnInformationElementPropertyChanged();
        }

        public void OnInformationElementPropertyChanged()
        {
            // Scrolls first so that a newly shown element starts at the top rather than at the
            // previous element's scroll offset.
            scrollViewerInformation.ScrollToHome();

            updateControls(InformationElement, "content", itemsControlContents);
            updateControls(InformationElement, "source", itemsControlSources);
            updateControls(InformationElement, "component", itemsControlComponents);
            updateControls(InformationElement, "option", itemsControlOptions);
            updateControls(InformationElement, "target", itemsControlTargets);
            updateRemarkControls(InformationElement, "remarks", itemsControlRemarks);
            updateFileControls(InformationElement, "files", itemsControlFile);
        }

        /// <summary>
        /// Example: with attributeName "source", &lt;items
        /// class="source"&gt;&lt;type/&gt;&lt;type/&gt;&lt;/items&gt; shows both type elements.
        /// Types from several matching items elements are flattened into one list, and an items
        /// element without a class attribute never matches.
        /// </summary>
        private void updateControls(XElement informationElement, string attributeName, ItemsControl control)
        {
            if (control == null) return;

            if (informationElement != null)
            {
                control.ItemsSource = informationElement.Elements("items")
                                                        .Where(c => (string)c.Attribute("class") == attributeName)
                                                        .Elements("type");
            }
            else
            {
                control.ItemsSource = null;
            }
        }

        /// <summary>
        /// Unlike updateControls, this binds the direct children with the given name without any
        /// class filter; updateFileControls below does the same for the files list.
        /// </summary>
        private void updateRemarkControls(XElement informationElement, string elementName, ItemsControl control)
        {
            if (control == null) return;

            if (informationElement != null)
            {
                control.ItemsSource = informationElement.Elements(elementName);
            }
            else
            {
                control.ItemsSource = null;
            }
        }

        private void updateFileControls(XElement informationElement, string elementName, ItemsControl control)
        {
            if (control == null) return;

            if (informationElement != null)
            {
                control.ItemsSource = informationElement.Elements(elementName);
            }
            else
            {
                control.ItemsSource = null;
            }
        }

        /// <summary>
        /// Merges smallProblem into bigProblem. An items element whose class already exists in
        /// bigProblem has its types merged by id; otherwise the whole items element is added.
        /// </summary>
        private void makeProblemInformation(XElement bigProblem, XElement smallProblem)
        {
            if (bigProblem == null || smallProblem == null) return;
            var bigContent = bigProblem.Elements("items");
            foreach (var smallItems in smallProblem.Elements("items"))
            {
                var newBigItems = bigContent.Where(i => (string)i.Attribute("class") == (string)smallItems.Attribute("class")).FirstOrDefault();
                if (newBigItems != null)
                {
                    // newBigTypes is a lazy query, so a type copied in during this loop is found
                    // by later lookups. A second small type with the same id is then merged into
                    // that copy instead of being added twice.
                    var newBigTypes = newBigItems.Elements("type");
                    foreach (var smallType in smallItems.Elements("type"))
                    {
                        var newBigType = newBigTypes.Where(t => (string)t.Attribute("id") == (string)smallType.Attribute("id")).FirstOrDefault();
                        if (newBigType != null)
                        {
                            // すでに大きい方に同じタイプが存在
                            mergeInformation(newBigType, smallType);
                        }
                        else
                        {
                            // 加える
                            newBigItems.Add(new XElement(smallType));
                        }
                    }
                }
                else
                {
                    // 加える
                    bigProblem.Add(smallItems);
                }
            }
        }

        /// <summary>
        /// Merges "item" children matched by id, recursing into matched items at any depth and
        /// appending a copy of each unmatched one. Attributes and text of matched items in
        /// bigProblem are left unchanged.
        /// </summary>
        private void mergeInformation(XElement bigProblem, XElement smallInformationList)
        {
            if (bigProblem == null || smallInformationList == null) return;
            var newBigItems = bigProblem.Elements("item");

            foreach (var smallInformation in smallInformationList.Elements("item"))
            {
                // Items without an id attribute compare as null, so such an item matches the first
                // id-less item in bigProblem.
                var newBigItem = newBigItems.Where(i => (string)i.Attribute("id") == (string)smallInformation.Attribute("id")).FirstOrDefault();
                if (newBigItem != null)
                {
                    mergeInformation(newBigItem, smallInformation);
                }
                else
                {
                    // 加える
                    bigProblem.Add(new XElement(smallInformation));
                }
            }

        }
    }
}
