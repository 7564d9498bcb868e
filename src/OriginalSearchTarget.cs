namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>検索対象のカテゴリ情報を保持するクラスです</summary>
    class OriginalSearchTarget
    {
        /// <summary>グループの一覧情報</summary>
        public TargetGroupCollection GroupCollection { get; set; }
        /// <summary>パッケージのグループの一覧情報</summary>
        public TargetGroupCollection PackageGroupCollection { get; set; }
        /// <summary>カテゴリの一覧情報</summary>
        public TargetCollection CategoryCollection { get; set; }
    }
}
