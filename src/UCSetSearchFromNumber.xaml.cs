/*
 * Runs searches by problem number. The data source document's root becomes the control's
 * DataContext. Each selector change is written back as a "select" attribute: "true" on the chosen
 * element and "false" on the others. The choice is thus stored in the document and read back when
 * the control loads or the type changes. The search button checks every generated input box for
 * validation errors and for at least one non-blank entry before raising StartSearch, and the clear
 * button empties the boxes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// Interaction logic for UCSetSearchFromNumber.xaml
    /// </summary>
    public partial class UCSetSearchFromNumber : UserControl
    {
        public delegate void EventHandler(object sender, EventArgs e);
        public event EventHandler StartSearch;

        private XDocument datasourceDocument;

        public XDocument DataSourceDocument
        {
            get
            {
                return datasourceDocument;
            }
            set
            {
                this.datasourceDocument = value;
                // A null document clears the DataContext rather than leaving the previous root
                // bound.
                this.DataContext = value == null ? null : value.Root;
            }
        }

        public UCSetSearchFromNumber()
        {
            InitializeComponent();
        }

        private void comboboxTypeSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxTypeSelector != null)
            {
                foreach (var item in comboBoxTypeSelector.Items)
                {
                    var xitem = item as XElement;
                    if (xitem != null)
                    {
                        // Items are compared by reference with SelectedItem, so at most one
                        // element ends up "true", and none when nothing is selected.
                        if (xitem == comboBoxTypeSelector.SelectedItem)
                        {
                            xitem.SetAttributeValue("select", "true");
                        }
                        else
                        {
                            xitem.SetAttributeValue("select", "false");
                        }
                    }
                }
            }
            // After a type change, the item selector's index is set from the stored "select"
            // attributes of its current items through GlobalMethod.GetSelectedIndex.
            if (comboBoxItemSelector.ItemsSource != null)
            {
                comboBoxItemSelector.SelectedIndex = GlobalMethod.GetSelectedIndex(comboBoxItemSelector.ItemsSource.Cast<XElement>(), "select", "true");
            }
        }

        private void comboboxItemSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is marked while the item selector has no source.
            if (comboBoxItemSelector.ItemsSource == null) return;
            foreach (var item in comboBoxItemSelector.Items)
            {
                var xitem = item as XElement;
                if (xitem != null)
                {
                    if (xitem == comboBoxItemSelector.SelectedItem)
                    {
                        xitem.SetAttributeValue("select", "true");
                    }
                    else
                    {
                        xitem.SetAttributeValue("select", "false");
                    }
                }
            }
        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            bool hasInput = false;
            // 数字入力検索の持っている検索条件数分繰り返し
            for (int i = 0; i < this.itemsControlInputBox.Items.Count; i++)
            {
                // それぞれの条件コントロールを取得し
                var c = itemsControlInputBox.ItemContainerGenerator.ContainerFromIndex(i);
                // ContainerFromIndex returns null for items whose containers have not been
                // generated, and this check skips them, so only generated boxes are examined.
                if (c is ContentPresenter)
                {
                    var cp = c as ContentPresenter;

                    // 中で定義したテキストボックスの参照を取得
                    var textBox = GlobalMethod.FindVisualChild<TextBox>(cp);
                    if (textBox != null)
                    {
                        // エラーがあったら処理終了
                        if (Validation.GetHasError(textBox))
                        {
                            MessageBoxEx.Show("問題番号の入力に誤りがあります。", System.Windows.MessageBoxImage.Exclamation);
                            return;
                        }
                        // すべて空の場合の判定 ひとつでも値が入っていたら抜ける
                        if (!hasInput && !string.IsNullOrWhiteSpace(textBox.Text))
                        {
                            hasInput = true;
                        }
                    }
                }
            }

            // すべて空の場合は終了
            if (!hasInput)
            {
                MessageBoxEx.Show("問題番号が入力されていません。", System.Windows.MessageBoxImage.Asterisk);
                return;
            }


            // サーチ開始
            StartSearch(this, EventArgs.Empty);
        }

        private void buttonClear_Click(object sender, RoutedEventArgs e)
        {
            // Walks the same generated containers as the search button and empties the text box
            // found in each.
            for (int i = 0; i < this.itemsControlInputBox.Items.Count; i++)
            {
                var c = itemsControlInputBox.ItemContainerGenerator.ContainerFromIndex(i);
                if (c is ContentPresenter)
                {
                    var cp = c as ContentPresenter;
                    var textBox = GlobalMethod.FindVisualChild<TextBox>(cp);
                    textBox.Text = string.Empty;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the type selection saved in the document's "select" attributes before
            // giving the search button focus.
            if (comboBoxTypeSelector.ItemsSource != null)
            {
                comboBoxTypeSelector.SelectedIndex = GlobalMethod.GetSelectedIndex(comboBoxTypeSelector.ItemsSource.Cast<XElement>(), "select", "true");
            }
            this.buttonSearch.Focus();
        }
    }
}
