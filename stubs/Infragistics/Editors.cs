// Stand-in for the Infragistics masked editor, written for this project on plain WPF (TextBox). Only
// the "{number:MIN-MAX}" mask is understood: typing and pasting are limited to digits up to MAX.
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Infragistics.Windows.Editors
{
    /// <summary>
    /// マスク付き入力欄 (数値マスク {number:最小-最大} の最大を超える入力を受け付けない)
    /// </summary>
    public class XamMaskedEditor : TextBox
    {
        public XamMaskedEditor()
        {
            InputMethod.SetIsInputMethodEnabled(this, false);
            DataObject.AddPastingHandler(this, (s, e) =>
            {
                if (!(e.DataObject.GetData(typeof(string)) is string text) || !accepts(proposedText(text)))
                    e.CancelCommand();
            });
        }

        /// <summary>
        /// 入力マスク
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// 入力値 (数値、未入力は null)
        /// </summary>
        public object Value
        {
            get { return int.TryParse(Text, out var value) ? value : (object)null; }
            set { Text = value?.ToString() ?? ""; }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !accepts(proposedText(e.Text));
            base.OnPreviewTextInput(e);
        }

        private string proposedText(string input)
        {
            return Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
        }

        private bool accepts(string text)
        {
            var mask = Regex.Match(Mask ?? "", @"^\{number:(\d+)-(\d+)\}$");
            return !mask.Success || text.Length == 0
                || Regex.IsMatch(text, "^[0-9]{1,9}$") && int.Parse(text) <= int.Parse(mask.Groups[2].Value);
        }
    }
}
