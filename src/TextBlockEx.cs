/*
 * A WPF TextBlock whose TextEx dependency property rebuilds its Inlines. The text goes through
 * ZenkakuSpaceConverter and is split on '-'. Each non-empty piece and each hyphen then becomes its
 * own Run. A null value, or a converter result that is not a string, leaves the block empty.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    class TextBlockEx : TextBlock
    {
        private ZenkakuSpaceConverter zenkakuSpaceConverter = new ZenkakuSpaceConverter();

        public TextBlockEx()
        {

        }

        public string TextEx
        {
            get { return (string)GetValue(TextExProperty); }
            set { SetValue(TextExProperty, value); }
        }


        public static readonly DependencyProperty TextExProperty =
            DependencyProperty.Register("TextEx", typeof(string), typeof(TextBlockEx), 
                new PropertyMetadata(null, new PropertyChangedCallback(textExChanged)));


        /// <summary>
        /// Static callback required by the property registration. It forwards the new value to the
        /// instance that changed.
        /// </summary>
        private static void textExChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlockEx thisObject = d as TextBlockEx;

            if (thisObject == null)
                return;

            thisObject.onTextExChanged(e.NewValue as string);
        }

        private void onTextExChanged(string text)
        {
            // Inlines are cleared first, so every change fully replaces the previous content.
            this.Inlines.Clear();

            if (text == null)
                return;

            string spaceConvertedText = zenkakuSpaceConverter.Convert(text, Type.GetType("System.String"), null, null) as string;

            if (spaceConvertedText == null)
                return;

            // For example, "a--b" splits into "a", "", "b" and yields the Runs "a", "-", "-", "b".
            // Empty pieces add no Run, but every hyphen is kept.
            string[] separatedTexts = spaceConvertedText.Split('-');

            if (separatedTexts == null)
                return;

            for (int i = 0; i < separatedTexts.Length; i++)
            {
                string separatedText = separatedTexts[i];

                if(!string.IsNullOrEmpty(separatedText))
                    this.Inlines.Add(new Run(separatedText));

                if(i != separatedTexts.Length - 1)
                    this.Inlines.Add(new Run("-"));

            }
        }
        
    } // End Class

}  // End NameSpace
