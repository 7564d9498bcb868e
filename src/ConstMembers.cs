/*
 * Collects, as compile-time string constants, the bare file names, file extensions and folder
 * names that the search feature reads and writes. These include the search condition XML files,
 * the RRK history files for each print, save, PDF or upload action, cache files and the UDB folder
 * names. None of the values carries a directory separator, so a caller has to join each one to a
 * base folder itself. Because they are const, their values are copied into every assembly that
 * uses them at compile time. A changed value therefore only takes effect in another assembly after
 * that assembly is rebuilt.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// Each value is matched against names of files that may already exist on disk, so files
	/// written under an old name are not found once the value changes. The extension constants keep
	/// their leading dot, so they can be appended straight to a base name: a base name plus
	/// ProblemFileExtension gives a name ending in .SDW.
	/// </summary>
	public static class ConstMembers
	{
		/// <summary>検索ボタン圧下後の、Xmlの出力先。また、検索条件をもどす入力元</summary>
		public const string SearchFile = "search.xml";
		
		/// <summary>フリーワード検索条件の出力先、入力元</summary>
		public const string FreeWordFileName = "freeword.xml";

		/// <summary>問題情報の出力先ファイル名</summary>
		public const string ProblemInfoFile = "problem_info.xml";
		/// <summary>リスト印刷対象一覧情報の出力先ファイル名</summary>
		public const string SearchListFile = "search_list.xml";
		/// <summary>リスト印刷対象情報の出力先ファイル名</summary>
		public const string TargetListFile = "target_list.xml";

		/// <summary>印刷保存実行時の、実行履歴書き込み用Rrkファイル</summary>
		public const string PrintSaveRRKFile = "RIREKI1.RRK";
		/// <summary>印刷実行時の、実行履歴書き込み用Rrkファイル</summary>
		public const string PrintOutRRKFile = "RIREKI2.RRK";

		/// <summary>PDF出力実行時の、実行履歴書き込み用Rrkファイル</summary>
		public const string PdfExportRRKFile = "RIREKI3.PRK";

		/// <summary>OnlinePrint実行時の、実行履歴書き込み用Rrkファイル</summary>
		public const string PrintUploadRRKFile = "RIREKI4.RRK";

		/// <summary>グループ選択による問題関連設定ファイル名</summary>
		public const string RelationFilterFileName = "filter.xml";

		/// <summary>ウィンドウサイズ</summary>
		public const string WindowSizeInfoPath = "windowsize_info.xml";

		/// <summary>検索設定起動</summary>
		public const string SearchInitFileName = "searchinit.xml";

		/// <summary>UDB詳細検索の複数キー保存ファイル</summary>
		public const string SearchInfoFile = "search_info.xml";


		/// <summary>初期値</summary>
		public const string DefaultIDNo = "0";

		/// <summary>UDB格納フォルダ名</summary>
		public const string UDBRootDirectory = "UDB";
		/// <summary>旧バージョンの問題拡張子（.ELW）</summary>
		public const string OldProblemFileExtension = ".ELW";
		/// <summary>旧バージョンの解答拡張子（.ELK）</summary>
		public const string OldExplanationExtension = ".ELK";

		/// <summary>問題拡張子（.SDW）</summary>
		public const string ProblemFileExtension = ".SDW";
		/// <summary>解答拡張子（.SDK）</summary>
		public const string ExplanationExtension = ".SDK";

		/// <summary>問題リストxml</summary>
		public const string RelationListXmlFile = "relation_list.xml";

		/// <summary>MZファイル名</summary>
		public const string MzFile = "m_mz01.txt";
		/// <summary>MZ一括ファイル名</summary>
		public const string MzIkkatuFile = "_mzikkatu.txt";

		/// <summary>旧フォルダ名</summary>
		public const string OldDirectory = "Old";

		/// <summary>変換ツールフォルダ</summary>
		public const string ConverterDirectory = "Converter";

		/// <summary>CDUPDATE用。</summary>
		public const string CdRomIdToTargetIDFile = "CdRomIdToTargetID.xml";

		/// <summary>テーマ書換用</summary>
		public const string ChangeThemeDirectory = "CHG";

		/// <summary>UDB登録用</summary>
		public const string ProblemTemplateDirectory = "TEMP";

		/// <summary>画像出力ファイル名</summary>
		public const string ImageFileName = "image.jpg";

		/// <summary>空白画像ファイル名</summary>
		public const string BlankImageFile = "blank.jpg";

		/// <summary>パッケージ詳細情報ファイル名</summary>
		public const string InstPackageXmlFile = "inst_package.xml";

		/// <summary>最終更新日追記ファイル名</summary>
		public const string LastWriteTimeXmlFile = "lastwritetime.xml";

		/// <summary>書き換えた使用権限情報ファイル</summary>
		public const string LicenseXmlFile = "license.xml";

		/// <summary>検索情報キャッシュファイル名</summary>
		public const string SearchCacheXmlFile = "search_cache.xml";

		/// <summary>問題情報キャッシュファイル名</summary>
		public const string ProblemCacheBinFile = "problem_cache.bin";

		/// <summary>関連情報キャッシュファイル名</summary>
		public const string RelationCacheBinFile = "relation_cache.bin";

		/// <summary>キャッシュ再作成が必要か判定するためのテキストファイル</summary>
		public const string NeedCreateCacheTxtFile = "needcreatecache.txt";

		/// <summary> カスタム検索対象選択用設定ファイル名 </summary>
		public const string CustomTargetGroupsFile = "custom_target_groups.xml";

		/// <summary>WebViewフォルダ名称</summary>
		public const string WebView2Directory = "WebView2";

	}
}
