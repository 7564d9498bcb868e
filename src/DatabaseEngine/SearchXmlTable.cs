/*
 * Holds the root of search.xml and exposes its books, databases and categories. The constructor
 * first changes the given root in place with SearchXmlUpdaterForScience2016. When only available
 * targets are wanted, it calls Update and then keeps the element produced by SearchXmlCreator.
 * Otherwise it calls UpdateForCache and keeps every target. Lookups then go through
 * DatabaseXmlElements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine {
    /// <summary>
    /// 検索対象一覧（search.xml）の書籍・データベース・カテゴリを保持します。
    /// </summary>
    internal class SearchXmlTable {
        /// <summary>
        /// search.xml のルート要素から作成します。ルート要素はそのまま更新されます。
        /// </summary>
        /// <param name="searchXmlElement">search.xml のルート要素</param>
        /// <param name="isAvailableOnly">true : 利用可能な検索対象だけに絞り込む。false : キャッシュ作成用にすべて残す</param>
        public SearchXmlTable(XElement searchXmlElement, bool isAvailableOnly) {
            SearchXmlUpdaterForScience2016 updater = new SearchXmlUpdaterForScience2016();
            if (isAvailableOnly) {
                // 追加した書籍も改訂版・利用可否の絞り込みを受けるよう、先に差し込む
                updater.Update(searchXmlElement);
                // The stored root can be a different element from the one passed in, although the
                // passed root has still been changed by Update.
                searchXmlElement = new SearchXmlCreator(searchXmlElement).SearchXmlElement;
            } else {
                // This cache branch skips SearchXmlCreator, so targets that are not available stay
                // in the table.
                updater.UpdateForCache(searchXmlElement);
            }
            this.SearchXmlElement = searchXmlElement;
        }

        /// <summary>
        /// search.xml のファイルから作成します。読めない場合は SearchXmlElement が null になります。
        /// </summary>
        public SearchXmlTable(string searchXmlPath, bool isAvailableOnly)
            : this(GlobalMethod.GetDocument(searchXmlPath)?.Root, isAvailableOnly) {
        }

        /// <summary>
        /// Only the constructors assign this, so the table is fixed once built.
        /// </summary>
        public XElement SearchXmlElement { get; private set; }

        /// <summary>
        /// 使用期限のあるパッケージがあるかどうか
        /// </summary>
        public bool ExistsExpirationDate { get; set; }

        /// <summary>
        /// 書籍（book）・データベース（database）・カテゴリ（category）の要素
        /// </summary>
        public IEnumerable<XElement> DatabaseXmlElements {
            get {
                if (SearchXmlElement == null) {
                    return null;
                }
                // A missing container element just yields an empty sequence. The order (books,
                // then databases, then categories) decides which element wins in
                // GetCurrentDatabase and in other first-match lookups.
                return SearchXmlElement.Elements("books").Elements("book")
                    .Concat(SearchXmlElement.Elements("databases").Elements("database"))
                    .Concat(SearchXmlElement.Elements("categories").Elements("category"));
            }
        }

        /// <summary>
        /// フォルダ（Data からの相対パス、大文字小文字は区別しない）が一致する検索対象の要素を取得します。
        /// </summary>
        /// <returns>検索対象の要素。見つからない場合は null</returns>
        public XElement GetCurrentDatabase(string directory) {
            // The comparison is OrdinalIgnoreCase, so "Data\Book1" matches "data\book1". A null
            // directory matches the first element that has no directory attribute, because
            // string.Equals treats two nulls as equal.
            return DatabaseXmlElements?.FirstOrDefault(element =>
                string.Equals((string)element.Attribute("directory"), directory, StringComparison.OrdinalIgnoreCase));
        }
    }
}
