/*
 * Names the XML elements used in the search feature's files, mostly as plural and singular pairs
 * such as packages and package or groups and group. XML names are case-sensitive and matched
 * exactly, so each value must keep its current spelling to read files already on disk. Some values
 * also appear in XmlAttributeName, for example type, id and package, without clashing, since
 * elements and attributes are looked up separately.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// 要素名称定数
	/// </summary>
	public static class XmlElementName
	{
		/// <summary>種別情報の詳細が格納されている要素名</summary>
		public const string Conditions = "conditions";

		/// <summary>検索条件の格納先</summary>
		public const string Items = "items";
		/// <summary>検索条件のリスト</summary>
		public const string Item = "item";

		/// <summary>フリーワード条件が格納された要素名</summary>
		public const string FreeWords = "freewords";
		/// <summary>フリーワード条件が格納された要素名の子要素</summary>
		public const string FreeWord = "freeword";

		/// <summary>検索結果一覧が格納されている要素名</summary>
		public const string Informations = "informations";
		/// <summary>検索結果一覧の子要素</summary>
		public const string Information = "information";

		/// <summary>問題情報ファイルルートノード</summary>
		public const string Problems = "problems";
		/// <summary>問題情報子ノード</summary>
		public const string Problem = "problem";

		/// <summary>
		/// Type shares its value with the type attribute name in XmlAttributeName.
		/// </summary>
		public const string Type = "type";

		/// <summary>小分類</summary>
		public const string Categories = "categories";
		/// <summary>小分類</summary>
		public const string Category = "category";

		/// <summary>書籍</summary>
		public const string Books = "books";
		/// <summary>書籍</summary>
		public const string Book = "book";

		/// <summary>問題情報ファイルの問題エレメント</summary>
		public const string SmallProblems = "smallproblems";
		/// <summary>問題情報ファイルの問題エレメント</summary>
		public const string SmallProblem = "smallproblem";

		/// <summary>SmallProblem配下に付記される属性:title</summary>
		public const string Title = "title";

		/// <summary>XmlInformation配下に属する属性</summary>
		public const string NumberInformation = "numberinformation";

		public const string Selectors = "selectors";
		public const string SelectorType = "selectortype";
		public const string Selector = "selector";

		/// <summary>小問は持たないが大題については小問情報を持たざるを得ないケース対応（欠損数登録値）</summary>
		public const string NumberValue = "numbervalue";

		/// <summary>複数条件Xml記載形式：and</summary>
		public const string And = "and";
		/// <summary>複数条件Xml記載形式：or</summary>
		public const string Or = "or";

		/// <summary>単一情報</summary>
		public const string ID = "id";

		/// <summary>
		/// CustomTargetGroup looks for child elements with this name under each entry of a group to
		/// decide which targets are selected.
		/// </summary>
		public const string Packages = "packages";
		public const string Package = "package";

		public const string InputBoxes = "inputboxes";
		public const string InputBox = "inputbox";

		public const string Note = "note";

		public const string SearchList = "searchlist";

		public const string Search = "search";

		public const string Target = "target";

		public const string SearchInit = "searchinit";

		public const string LastSearch = "lastsearch";

		public const string Series = "series";

		/// <summary>
		/// Group is the element that CustomTargetGroup.CreateXml writes for one group, carrying the
		/// name attribute and one child per selected target.
		/// </summary>
		public const string Groups = "groups";
		public const string Group = "group";

		/// <summary>
		/// BackUp's value is buckup, and it must stay spelled that way to keep matching files that
		/// already use it.
		/// </summary>
		public const string BackUp = "buckup";

		public const string Data = "data";

		public const string InformationXmlData = "informationxmldata";

		public const string SearchCondition = "searchcondition";

		/// <summary>通常の問題リスト用</summary>
		public const string ProblemInformations = "probleminformations";

		/// <summary>並び替えリストのロードに使います：Ver1.12から不使用</summary>
		public const string SameCondition = "samecondition";

		/// <summary>並び替えリストのロードに使います</summary>
		public const string SameThemeNormal = "samethemenormal";

		/// <summary>並び替えリストのロードに使います</summary>
		public const string SameThemeAll = "samethemeall";

		public const string RelationSearch = "relationsearch";

		public const string Databases = "databases";
		public const string Database = "database";

		public const string Remarks = "remarks";
		public const string Remark = "remark";

		public const string Subject = "subject";

		public const string Filters = "filters";
		public const string Filter = "filter";

		public const string Size = "size";
		public const string SelectedProblemList = "selectedproblemlist";

		public const string PaperIndex = "paperindex";

		public const string SearchResultList = "searchresultlist";

		public const string PreviewPane = "previewpane";

		public const string PreviewWindow = "previewwindow";

		public const string Relation = "relation";

		public const string Files = "files";
		public const string File = "file";

		/// <summary>
		/// CustomTargetGroupCollection.CreateXml writes this element as the root, holding one group
		/// element per group.
		/// </summary>
		public const string CustomTargetGroups = "customtargetgroups";

		public const string ResultPInfo = "resultpinfo";

		public const string Directory = "directory";

		public const string Revision = "revision";


	}
}
