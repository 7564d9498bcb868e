/*
 * Names every XML attribute the search feature reads or writes. XML names are case-sensitive, so
 * each value must match the attribute spelling in existing files exactly; CustomTargetGroup, for
 * instance, reads the name and id attributes through these constants. Several values equal names
 * in XmlElementName, such as type, id and package, which is fine because attributes and elements
 * are looked up separately. Select and NoSelect double as the select and noselect results that
 * IConditionSelectInfo documents. SubNumber and SubNumberOld differ only in letter case, so they
 * name two distinct attributes, and reading both old and new files means looking up each. As const
 * fields, the values are compiled into each assembly that uses them.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 属性名称定数
    /// </summary>
    public static class XmlAttributeName
    {
        /// <summary>バージョン情報</summary>
        public const string FileVersion = "fileversion";

        /// <summary>クラス名称</summary>
        public const string Class = "class";

        /// <summary>名称</summary>
        public const string Name = "name";

        /// <summary>ターゲット名</summary>
        public const string TargetName = "targetname";

        /// <summary>ID</summary>
        public const string ID = "id";

        /// <summary>選択</summary>
        public const string Select = "select";

        /// <summary>未選択</summary>
        public const string NoSelect = "noselect";

        /// <summary>数値</summary>
        public const string Value = "value";

        /// <summary>ファイル名称</summary>
        public const string File = "file";

        /// <summary>出典</summary>
        public const string Series = "series";

        /// <summary>資料ファイルパス</summary>
        public const string FilePath = "filepath";

        /// <summary>インデックスファイルパス</summary>
        public const string IdxPath = "idxpath";

        /// <summary>番号バック用文字列（新規）</summary>
        public const string OriginalNumber = "originalnumber";

        /// <summary>フォルダ名称</summary>
        public const string Directory = "directory";

        /// <summary>関連</summary>
        public const string Related = "related";

        /// <summary>関連種別</summary>
        public const string RelatedType = "relatedtype";

        /// <summary>検索種別</summary>
        public const string SearchType = "searchtype";

        /// <summary>画像ファイル</summary>
        public const string Image = "image";

        /// <summary>コメント</summary>
        public const string Comment = "comment";

        /// <summary>マッチ</summary>
        public const string Matched = "matched";
        
        /// <summary>出典</summary>
        public const string Source = "source";
        
        /// <summary>解説・翻案者</summary>
        public const string Translator = "translator";
        
        /// <summary>問題タイプ</summary>
        public const string Type = "type";
        
        /// <summary>問題数</summary>
        public const string ProblemCount = "problemcount";
        
        /// <summary>問題番号</summary>
        public const string Number = "number";
        
        /// <summary>見出し</summary>
        public const string Subject = "subject";
        
        /// <summary>インデックス基準パス</summary>
        public const string IdxBasePath = "idxbasepath";
        
        /// <summary>著作権者氏名</summary>
        public const string Author = "author";
        
        /// <summary>原作者</summary>
        public const string OriginalAuthor = "originalauthor";
        
        /// <summary>問題ファイル</summary>
        public const string IsQuestion = "isquestion";
        
        /// <summary>解説ファイル</summary>
        public const string IsExplanation = "isexplanation";
        
        /// <summary>単元</summary>
        public const string Unit = "unit";
        
        /// <summary>パッケージ</summary>
        public const string Package = "package";
        
        /// <summary>対象書籍</summary>
        public const string Target = "target";
        
        /// <summary>方向</summary>
        public const string Way = "way";
        
        /// <summary>開始ページ</summary>
        public const string PageNo = "pageno";

        
        /// <summary>グループ</summary>
        public const string Group = "group";
        
        /// <summary>問題種別(中)</summary>
        public const string ProblemType = "problemtype";
        
        /// <summary>項目グループあり(なし)</summary>
        public const string HasItemGroup = "hasitemgroup";
        
        /// <summary>ShiftRelatedモード</summary>
        public const string RelatedMode = "relatedmode";
        
        /// <summary>対象書籍(本)</summary>
        public const string Book = "book";
        
        /// <summary>カテゴリ</summary>
        public const string Category = "category";
        
        /// <summary>対象書籍(本/UDB含む)</summary>
        public const string Udb = "udb";
        
        /// <summary>出力列設定</summary>
        public const string Column = "column";
        
        /// <summary>旧フォルダ</summary>
        public const string Old = "old";
        
        /// <summary>新フォルダ</summary>
        public const string New = "new";
        
        /// <summary>「種別情報」とその他の検索法</summary>
        public const string SearchMethod = "searchmethod";
        
        /// <summary>使用タイプ(パッケージ方式)</summary>
        public const string IsPackage = "ispackage";
        
        /// <summary>データベース選択</summary>
        public const string DatabaseSelect = "databaseselect";
        
        /// <summary>変更</summary>
        public const string Change = "change";
        
        /// <summary>第二項目引用</summary>
        public const string Second = "second";
        
        /// <summary>一括</summary>
        public const string IsIkki = "isikki";

        /// <summary>小問番号</summary>
        public const string SubNumber = "subnumber";

        /// <summary>小問番号(旧)</summary>
        public const string SubNumberOld = "subNumber";

        /// <summary>置き換え種別情報属性文字列</summary>
        public const string SubstituteClass = "substituteclass";
        public const string SubstituteType = "substitutetype";


        /// <summary>
        /// IsMinimized sits with the layout attributes below, which hold the result list column
        /// width and the application height, left and top.
        /// </summary>
        public const string IsMinimized = "isminimized";

        /// <summary>検索結果リストの列幅</summary>
        public const string Width = "width";

        /// <summary>アプリケーションの高さ情報</summary>
        public const string Height = "height";

        /// <summary>アプリケーションの左端情報</summary>
        public const string Left = "left";

        /// <summary>アプリケーションの上端情報</summary>
        public const string Top = "top";

        /// <summary>検索結果リストの並び順序番号</summary>
        public const string Key = "key";


        /// <summary>
        /// Like the others, these values are compared case-sensitively, so SearchInfo matches only
        /// an attribute spelled searchinfo.
        /// </summary>
        public const string SearchInfo = "searchinfo";
        public const string ProblemInfo = "probleminfo";
        public const string FileName = "filename";
        public const string LastWriteTime = "lastwritetime";

        public const string CanExpand = "canexpand";

        public const string HasLine = "hasline";
        public const string NoWrap = "nowrap";
        /// <summary>
        /// CopyFileCheckVer is, with SubNumberOld, one of only two mixed-case values here, so it
        /// matches only an attribute written with exactly that capitalisation.
        /// </summary>
        public const string CopyFileCheckVer = "CopyFileCheckVer";
        public const string ProblemNumber = "problemnumber";
        public const string Path = "path";
        public const string HideName = "hidename";
        public const string ExistsExpirationDate = "existsexpirationdate";
        /// <summary>
        /// Seperator's value must stay spelled as it is, or attributes already written under that
        /// name would no longer be found.
        /// </summary>
        public const string Seperator = "seperator";

        /// <summary>
        /// PackageID is a separate attribute from ID. The package id that CustomTargetGroup reads
        /// comes from ID on a package element, not from this one.
        /// </summary>
        public const string PackageID = "packageid";

        public const string OrderPath = "orderpath";
        public const string RevisionPath = "revisionpath";

        public const string InsertPos = "insertpos";
        public const string Common = "common";

		public const string Position = "position";
    }
}
