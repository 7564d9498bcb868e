/*
 * Holds help topic IDs for the search and UDB windows as four-digit strings. Keeping them as
 * strings preserves leading zeros, as in 0067.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// ヘルプID
	/// </summary>
	public static class HelpID
	{
		/// <summary>一覧検索ウィンドウ</summary>
		public const string SearchMain = "0683";
		/// <summary>類題印刷ウィンドウ</summary>
		public const string SimilarSearchMain = "0706";
		/// <summary>類題印刷（類題2）</summary>
		public const string SimilarSearchStart = "0067";
		/// <summary>一覧検索（条件選択）ランダム演習</summary>
		public const string SearchRandomSelect = "0707";
		/// <summary>一覧検索（条件選択）すべて選択</summary>
		public const string SearchAllSelect = "0709";

		public const string SearchRelatedFilter = "0710";
		/// <summary>印刷UDB管理画面</summary>
		public const string UDBManager = "0161";
		/// <summary>印刷UDB管理画面 検索条件</summary>
		public const string UDBFilter = "0164";

		/// <summary>
		/// These UDB IDs use the same four-digit string form as the documented ones above.
		/// </summary>
		public const string UDBRegister = "0752";
		public const string UDBChange = "0756";
		public const string UDBEdit = "0754";
		public const string UDBSelectTarget = "0753";
		public const string CustomizeSearchTarget = "0797";


	}
}
