/*
 * Sets up the search-method choices. Init shows the number search only when the data has a
 * numberinformation element, taking its name and comment attributes or Japanese defaults. It shows
 * the paper search only when index_print.xml exists in the data folder. On load,
 * updateBookSearchState enables or disables the paper search button from the Flash version check
 * or a booki.xml file. While that check returns false, a five-second timer repeats it until it
 * succeeds or the control unloads. When paper search is unavailable, its description is redrawn in
 * gray with red Flash notices and an install-help link.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSelectSearchWay.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSelectSearchWay : UserControl
    {
        private DispatcherTimer timer;
        private string textBlockPaperText;
        private string bookDataPath;

        public UCSelectSearchWay()
        {
            InitializeComponent();

            //  初期入力テキストを保持しておく
            textBlockPaperText = this.textBlockPaper.Text;

            // The timer is created here, but its Tick handler is attached and the timer started
            // only in UserControl_Loaded, and only when the first check fails.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);
        }

        /// <summary>
        /// Holds the document passed to Init, which may be null.
        /// </summary>
        public XDocument DataSource { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="dataPath"></param>
        public void Init(XDocument dataSource, string dataPath)
        {
            this.DataSource = dataSource;

            //  問題番号検索
            if (dataSource != null && dataSource.Root != null)
            {
                // A missing numberinformation element hides the number search. A null document or
                // root skips this block and leaves those controls as they were.
                var numberInformation = dataSource.Root.Element("numberinformation");

                if (numberInformation == null)
                {
                    buttonNumber.Visibility = Visibility.Collapsed;
                    textBlockNumber.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Casting a missing attribute to string gives null, which IsNullOrWhiteSpace
                    // then replaces with the default label.
                    string name = (string)numberInformation.Attribute("name");
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        name = "問題番号で検索";
                    }
                    labelNumber.Content = name;

                    string comment = (string)numberInformation.Attribute("comment");
                    if (string.IsNullOrWhiteSpace(comment))
                    {
                        comment = "書籍の問題番号を指定するだけで、簡単に問題を検索することができます。";
                    }
                    textBlockNumber.Text = comment;

                    buttonNumber.Visibility = Visibility.Visible;
                    textBlockNumber.Visibility = Visibility.Visible;
                }
            }

            //  紙面検索
            buttonPaper.Visibility = Visibility.Collapsed;
            // Paper search starts hidden and is shown only when index_print.xml exists.
            // bookDataPath is stored even when that file is missing, so booki.xml can still be
            // checked. With a blank dataPath, bookDataPath keeps any earlier value.
            gridPanelPaper.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrWhiteSpace(dataPath))
            {
                string indexPath = System.IO.Path.Combine(dataPath, "index_print.xml");
                if (File.Exists(indexPath))
                {
                    buttonPaper.Visibility = Visibility.Visible;
                    gridPanelPaper.Visibility = Visibility.Visible;
                }
                this.bookDataPath = dataPath;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            buttonDetail.Focus();
            // Tick is attached only when this first check fails. Unloaded detaches it, so a later
            // load attaches just one handler.
            if (!updateBookSearchState())
            {
                timer.Tick += timer_Tick;
                timer.Start();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            timer.Tick -= timer_Tick;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Once the check reports true the timer stops, and it is not restarted until the
            // control is loaded again.
            if (updateBookSearchState())
            {
                timer.Stop();
            }
        }

        private bool updateBookSearchState()
        {

            // This is the minimum Flash version passed to the check. It is also formatted with F1
            // into the warning, so 10 appears as "10.0".
            double needVersion = 10;

            //  Flashの再生可能判定
            bool enabled = Dorlania.CYTETEC.Common.Shockwave.Version.CheckAxFlashVersion(needVersion);
            // The global flag is set before booki.xml can override the local result, so
            // IsFlashReady reflects the Flash check alone.
            GlobalMethod.IsFlashReady = enabled;

            //  Flashの表示判定
            // While Flash stays unavailable the link and warning shown below are kept; the
            // unchanged-state branch does not draw them again.
            if (enabled)
            {
                hyperlinkInstallFlash.Visibility = Visibility.Collapsed;

                // Assigning Text replaces any warning inlines with the saved plain description.
                this.textBlockPaper.Text = this.textBlockPaperText;
                this.textBlockPaper.Foreground = System.Windows.Media.Brushes.Black;
            }

            // Without a data path, bookiFile is null. File.Exists returns false for null, so
            // control goes to the else branch.
            var bookiFile = string.IsNullOrEmpty(this.bookDataPath) ? null : Path.Combine(this.bookDataPath, "booki.xml");
            if (File.Exists(bookiFile))
            {
                //  booki.xmlが見付かったら、無償版書籍なので、Flash再生不要
                enabled = true;
                // Controls change only when the state flips, for example from disabled to enabled.
                // Repeated checks in the same state redraw nothing.
                if (enabled != buttonPaper.IsEnabled)
                {
                    buttonPaper.IsEnabled = enabled;
                    hyperlinkInstallFlash.Visibility = Visibility.Collapsed;
                    this.textBlockPaper.Text = this.textBlockPaperText;
                    this.textBlockPaper.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
            else
            {
                if (enabled != buttonPaper.IsEnabled)
                {
                    buttonPaper.IsEnabled = enabled;
                    if (enabled)
                    {
                        hyperlinkInstallFlash.Visibility = Visibility.Collapsed;
                        this.textBlockPaper.Text = this.textBlockPaperText;
                        this.textBlockPaper.Foreground = System.Windows.Media.Brushes.Black;
                    }
                    else
                    {
                        hyperlinkInstallFlash.Visibility = Visibility.Visible;
                        // Clearing Inlines removes the plain text before adding the gray
                        // description and red notices.
                        this.textBlockPaper.Inlines.Clear();

                        // The saved description stays as the first run, now gray, followed by two
                        // line breaks and then the red notices.
                        var descriptionRun = new Run(this.textBlockPaperText);
                        descriptionRun.Foreground = Brushes.Gray;
                        this.textBlockPaper.Inlines.Add(descriptionRun);

                        this.textBlockPaper.Inlines.Add(new LineBreak());
                        this.textBlockPaper.Inlines.Add(new LineBreak());

                        var warningRun = new Run($"Adobe(R) Flash(R) Player {needVersion:F1} 以上がインストールされていない、または、「Adobe(R) Flash(R) Playerを使用しない」設定になっているため、本機能はご利用になれません。");
                        warningRun.Foreground = Brushes.Red;
                        this.textBlockPaper.Inlines.Add(warningRun);

                        this.textBlockPaper.Inlines.Add(new LineBreak());

                        var settingNoteRun = new Run("※設定については、リボンの[オプション]タブから[各種設定]ボタンをクリックし、[システム設定]タブをご確認ください。");
                        settingNoteRun.Foreground = Brushes.Red;
                        // This lowers the note's size by one from the Run's default font size, set
                        // before the run is added to the text block.
                        settingNoteRun.FontSize -= 1;
                        this.textBlockPaper.Inlines.Add(settingNoteRun);
                    }
                }
            }

            //  Flashの再生可能状況を返す
            return enabled;
        }

        private void hyperlinkInstallFlash_Click(object sender, RoutedEventArgs e)
        {
            // The help text is fixed. Nothing about the installed Flash is checked when it is
            // shown.
            string message = "--- Adobe(R) Flash(R) Player のインストールについて ---\n\n" +
                             "● インターネットに接続できる環境の場合...\n" +
                             "Internet Explorerを使用して、アドビ システムズ社の" +
                             "サイトからFlash Playerのインストーラーを" +
                             "ダウンロードし、インストールしてください。【推奨】\n\n" +
                             "● インターネットに接続できない環境の場合...\n" +
                             "Studyaid D.B. 商品DVD上、[Others]フォルダの下にある[FlashPlayer]フォルダを開き、" +
                             "インストール用exeファイルをダブルクリックし、インストールしてください。";
            MessageBoxEx.Show(message);
        }
    }
}
