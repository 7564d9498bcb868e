// Stand-in for the Flash book viewer (paper search): it shows no pages, so no link can be clicked
// and ClickLink is never raised.
using System;
using System.Windows.Controls;

namespace Dorlania.CYTETEC.Presentation
{
    /// <summary>
    /// 紙面を表示するコントロール (紙面は表示できない)
    /// </summary>
    public class UCBookControl : UserControl, IDisposable
    {
        public UCBookControl()
        {
            this.Content = new TextBlock { Text = "紙面は表示できません。" };
        }

        /// <summary>
        /// 紙面のリンクがクリックされたとき (ファイル名を渡す)
        /// </summary>
        public event Action<string> ClickLink
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Flash が使えるか
        /// </summary>
        public bool IsFlashReady { get; set; }

        /// <summary>
        /// 紙面データのパス
        /// </summary>
        public string DataPath { get; set; }

        /// <summary>
        /// 目次の幅
        /// </summary>
        public double IndexWidth { get; set; }

        /// <summary>
        /// 紙面が表示されているか
        /// </summary>
        public bool IsBookVisible
        {
            get { return false; }
        }

        /// <summary>
        /// 現在のページ番号
        /// </summary>
        public int NowNo { get; private set; }

        /// <summary>
        /// ページを移動する
        /// </summary>
        /// <param name="pageNo">ページ番号</param>
        public void MovePage(int pageNo)
        {
            this.NowNo = pageNo;
        }

        public void Dispose()
        {
        }
    }
}
