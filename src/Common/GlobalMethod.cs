namespace Dorlania.CYTETEC.Common
{
    /// <summary>
    /// 各画面で共通に使用する設定
    /// </summary>
    public static class GlobalMethod
    {
        /// <summary>
        /// 権限制限の表示をするか (体験版か)。
        /// inst_package.xml に利用できるパッケージが一つもないときに true になる。
        /// 利用可否の判定には使わないため、これで何かが利用できるようになることはない。
        /// </summary>
        public static bool IsDemo
        {
            get { return !PrintCreator.Search.GlobalMethod.ExistsAvailablePackage(); }
        }

        /// <summary>
        /// FLASHを読み込まないか
        /// </summary>
        public static bool WithoutFlashPlayer { get; set; }
    }
}
