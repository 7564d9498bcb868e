namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 小問の抽出順であるキーとそれに対応するIDを格納するクラスです。
    /// </summary>
    class TargetOrder
    {
        /// <summary>
        /// TargetOrder クラスのインスタンスを生成します。
        /// </summary>
        public TargetOrder()
        {
        }


        /// <summary>
        /// 対応するIDを取得および設定します。
        /// </summary>
        public string ID { get; set; }


        /// <summary>
        /// 小問ID抽出順のキーを取得および設定します。
        /// </summary>
        public string Key { get; set; }

    } // End Class

} // End Namespace
