/*
 * Shows Text in a TextBlock and swaps in a TextBox while IsEditing is true. Both inner controls
 * bind to this control's own Text, so edits flow on to whatever Text is bound to outside.
 * Switching modes only replaces Content, and pressing Enter in the box switches back to display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 文字列を表示し、編集中はその場で書き換えられるテキストボックスに切り替わるコントロール
    /// </summary>
    public class EditBox : ContentControl
    {
        /// <summary>
        /// 表示・編集する文字列 (既定で双方向バインド)
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly TextBlock textBlock = new TextBlock();
        private readonly TextBox textBox = new TextBox();
        private bool isEditing;

        public EditBox()
        {
            textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            // The PropertyChanged trigger writes each keystroke to Text immediately, instead of
            // waiting for focus loss, so nothing is held back for a later commit.
            textBox.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // 編集に入ったら全選択してキー入力を受ける
            textBox.Loaded += (sender, e) =>
            {
                textBox.Focus();
                textBox.SelectAll();
            };
            // Enter で編集を終える
            textBox.KeyDown += (sender, e) =>
            {
                // Only Enter ends editing. Losing focus leaves the TextBox shown.
                if (e.Key == Key.Enter)
                {
                    IsEditing = false;
                }
            };
            Content = textBlock;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 編集中かどうか
        /// </summary>
        public bool IsEditing
        {
            get { return isEditing; }
            // This is a plain property with no change notification, so a binding to IsEditing does
            // not see changes. Setting the same value assigns Content again.
            set
            {
                isEditing = value;
                Content = value ? (object)textBox : textBlock;
            }
        }
    }
}
