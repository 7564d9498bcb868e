namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 問題の種類とプリンタへの出力に用いる番号と副番号を生成する機能を定義します。
    /// </summary>
    internal interface IProblemTypeCreator
    {
        /// <summary>
        /// 出力に用いる番号に関する情報を取得します。
        /// </summary>
        string Number { get; }

        /// <summary>
        /// 出力に用いる副番号に関する情報を取得します。
        /// </summary>
        string SubNumber { get; }

        /// <summary>
        /// 問題の種類に関する情報を取得します。
        /// </summary>
        string ProblemType { get; }
    }
}
