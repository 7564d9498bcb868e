namespace Dorlania.CYTETEC.PrintCreator.Search
{
    using System.Windows.Controls;

    /// <summary>
    /// 問題登録不可問題一覧 Interaction logic for NonAvailableProblemsWindow.xaml
    /// </summary>
    public partial class NonAvailableProblemsWindow : WindowBase
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NonAvailableProblemsWindow()
        {
            // This window has no code of its own; its content and behaviour come entirely from the
            // XAML.
            this.InitializeComponent();
        }

        #endregion コンストラクタ
    }
}
