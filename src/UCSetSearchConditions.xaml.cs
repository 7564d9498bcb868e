/*
 * Hosts three search-condition panels (detail, paper book and number) and shows only the one that
 * matches the WayType given to the constructor. Setting DataSource hands the same XDocument to the
 * detail and number panels and, if the root has a numeric pageno attribute, moves the book control
 * to that page. Dispose reports the book control's index width through SetSize before it disposes
 * that control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// UCSetSearchConditions.xaml の相互作用ロジック
    /// </summary>
    public partial class UCSetSearchConditions : UserControl, IDisposable
    {
        /// <summary>ページ画像の大きさを調整する関数へのデリゲート</summary>
        public delegate void SetSizeEventHandler(double paperIndexWidth);
        /// <summary>ページ画像の大きさを調整する関数へのイベント</summary>
        public event SetSizeEventHandler SetSize;

        XDocument datasourceDocument;

        public XDocument DataSource
        {
            get
            {
                return this.datasourceDocument;
            }
            set
            {
                this.datasourceDocument = value;
                // Both panels get the document even when they are hidden, and a null document is
                // passed on to them as well.
                this.ucSetSearchDetail.DataSourceDocument = this.datasourceDocument;
                this.ucSetSearchFromNumber.DataSourceDocument = this.datasourceDocument;

                if (this.datasourceDocument != null && this.datasourceDocument.Root != null)
                {
                    string pageno = (string)this.datasourceDocument.Root.Attribute("pageno");
                    int iPageNo;
                    // A missing or non-integer pageno makes TryParse fail, so the book stays on
                    // its current page.
                    if (int.TryParse(pageno, out iPageNo))
                    {
                        this.ucBookControl.MovePage(iPageNo);
                    }
                }
            }
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCSetSearchConditions(SearchInit searchInit, SearchInit.WayType wayType)
        {
            InitializeComponent();

            // Any other WayType changes no visibility here.
            switch (wayType)
            {
                case SearchInit.WayType.Detail:
                    this.ucSetSearchDetail.Visibility = Visibility.Visible;
                    break;
                case SearchInit.WayType.Paper:
                    this.gridBook.Visibility = Visibility.Visible;
                    break;
                case SearchInit.WayType.Number:
                    this.ucSetSearchFromNumber.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
            if (this.ucBookControl != null)
            {
                //[Note] イベント参加者がいるかどうか調べてから呼ぶ
                if (this.SetSize != null)
                {
                    // The width is read and sent before Dispose, while the book control is still
                    // live.
                    this.SetSize(this.ucBookControl.IndexWidth);
                }
                this.ucBookControl.Dispose();
            }
        }        
    }
}
