/*
 * Shows one problem's information in a window that hosts a selection-information control, with or
 * without its preview. With the preview, the preview's image-creation requests are passed on
 * through this window's CreateImage event so that a subscriber of this window can handle them.
 * Without it, the preview is collapsed and the title is changed. SetProblem hands the problem to
 * the control for display, and closing the window disposes the preview.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// ProblemInformationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProblemInformationWindow : WindowBase
    {
        #region プロパティ

        /// <summary>
        /// 画像を作成する ※解説図、グラフ
        /// </summary>
        public event EventHandler<CreateImageEventArgs> CreateImage;

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>Initializes a new instance of the <see cref = "ProblemInformationWindow" /> class.</summary>
        public ProblemInformationWindow(bool isVisiblePreview = true)
        {
            this.InitializeComponent();

            // With the preview hidden, the relay below is never wired, so this window's
            // CreateImage event is never raised in this mode.
            if (isVisiblePreview == false)
            {
                this.ucSelectProblemInformations.CollapsedPreview();
                this.Title = "問題情報";
            }
            else
            {
                this.ucSelectProblemInformations.SetLayoutPattern(true, true, true);
                this.ucSelectProblemInformations.ucProblemPreview.CreateImage += ucProblemPreview_CreateImage;
            }
        }

        #endregion コンストラクタ

        #region イベント

        /// <summary>
        /// 画像を作成する ※解説図、グラフ
        /// </summary>
        /// <param name="sender">イベント元コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void ucProblemPreview_CreateImage(object sender, CreateImageEventArgs e)
        {
            if (this.CreateImage != null)
            {
                // The preview's request is passed on unchanged, with the original sender and event
                // args, so a handler sees the preview as the source.
                this.CreateImage(sender, e);
            }
        }

        #endregion イベント

        #region パブリック メソッド

        /// <summary>
        /// 問題情報
        /// </summary>
        /// <param name="problem">問題情報</param>
        public void SetProblem(ProblemInfo problem)
        {
            // 画面に表示する問題情報の設定
            this.ucSelectProblemInformations.DisplaySelectedProblemInformations(problem);
        }

        #endregion パブリック メソッド

        /// <summary>
        /// 画面を閉じた時にプレビューを破棄する
        /// </summary>
        /// <param name="sender">イベント元コントロール</param>
        /// <param name="e">イベントパラメータ</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on close in both modes, so the preview is disposed even when it was collapsed.
            ucSelectProblemInformations.ucProblemPreview.Dispose();
        }
    }
}
