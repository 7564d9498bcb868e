/*
 * Builds the search collections (groups, product groups, categories and books) from the global
 * search XML, keeps the unfiltered group, product and category lists in an OriginalSearchTarget,
 * and derives the displayed lists from them plus the user's custom groups. CreateSearchTarget
 * reads the XML, orders and prunes the lists, prepends the 'all' entries and numbers the books. It
 * then loads the custom group file and passes everything to the constructor, which calls
 * UpdateSearchTarget. UpdateSearchTarget rebuilds the displayed collections from the originals and
 * turns each custom group with selected items into a product group with copied books.
 * SaveCustomGroupCollectionXml writes the custom groups back to the file CreateSearchTarget reads.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.CustomizeSearchTarget;
using DBCommon;

#nullable enable

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 検索対象を格納するクラスです。
    /// </summary>
    public class SearchTarget : BaseViewModel
    {
        /// <summary>
        /// 元の検索対象情報を格納したオブジェクト
        /// </summary>
        private OriginalSearchTarget originalTarget;

        /// <summary>
        /// グループのコレクション
        /// </summary>
        private TargetGroupCollection groupCollection;

        /// <summary>
        /// パッケージ（製品）のグループコレクション
        /// </summary>
        private TargetGroupCollection packageGroupCollection;

        /// <summary>
        /// カテゴリのコレクション
        /// </summary>
        private TargetCollection categoryCollection;

        /// <summary>
        /// 書籍のコレクション
        /// </summary>
        private TargetCollection bookCollection;

        /// <summary>
        /// カスタマイズした書籍のコレクション
        /// </summary>
        private TargetCollection customBookCollection;

        /// <summary>
        /// ユーザがカスタマイズしたデータベースグループコレクション
        /// </summary>
        private CustomTargetGroupCollection? customGroupCollection;

        /// <summary>
        /// 検索対象を作成します。
        /// </summary>
        /// <param name="dataDirectory">DBデータファイルのディレクトリ</param>
        /// <returns></returns>
        public static SearchTarget? CreateSearchTarget(string dataDirectory)
        {
            // 系統グループ
            TargetGroupCollection groupCollection = new TargetGroupCollection();

            // 製品グループ
            TargetGroupCollection packageGroupCollection = new TargetGroupCollection();

            // カテゴリ
            TargetCollection categoryCollection = new TargetCollection();

            // 書籍
            TargetCollection bookCollection = new TargetCollection();

            // XMLからcategoryとbook要素を取得して追加する
            XElement? searchXmlRoot = GlobalSearchDataTables.SearchXml.SearchXmlElement;
            // Inside this branch the product entries under 'databases' are read first as package
            // books, each listing its own ID as its group. The 'books' entries are then appended
            // to the same collection, so packages take the lowest No values. The order of the
            // steps matters: book order is set before any pruning, products are pruned before
            // groups, and the 'all' entries are inserted before AdjustNo so that group positions
            // count them.
            if (searchXmlRoot != null)
            {
                // groupsの取得
                groupCollection = TargetGroupCollection.CreateTargetGroupCollection(
                    searchData: searchXmlRoot,
                    dataDirectory: dataDirectory,
                    groupsName: "groups",
                    groupName: "group"
                );

                // databasesの取得
                packageGroupCollection = TargetGroupCollection.CreateTargetGroupCollection(
                    searchData: searchXmlRoot,
                    dataDirectory: dataDirectory,
                    groupsName: "databases",
                    groupName: "database"
                );

                // categoryの取得
                categoryCollection = TargetCollection.CreateTargetCollection(
                    searchData: searchXmlRoot,
                    dataDirectory: dataDirectory,
                    groupName: "database",
                    targetsName: "categories",
                    targetName: "category"
                );

                // bookの取得
                bookCollection = TargetCollection.CreateTargetCollection(
                    searchData: searchXmlRoot,
                    dataDirectory: dataDirectory,
                    groupName: "group",
                    targetsName: "databases",
                    targetName: "database",
                    isPackage: true
                );
                
                // テキスト検索エリアのbookの取得
                bookCollection = TargetCollection.CreateTargetCollection(
                    searchData: searchXmlRoot,
                    dataDirectory: dataDirectory,
                    groupName: "database",
                    targetsName: "books",
                    targetName: "book",
                    targetCollection: bookCollection
                );

                // 製品におけるBookの表示順を設定する
                setBookOrder(packageGroupCollection,  bookCollection);

                // 書籍のcategoryの製品ID一覧を取得する（存在しないcategory IDの調整に使用）
                List<string> existCategoryIDCollection = new List<string>();
                // Collects every product ID that any book refers to. A package book refers to its
                // own ID, so a product survives pruning even when no ordinary book names it, as
                // long as its package entry passed Target.Init.
                foreach (Target book in bookCollection)
                {
                    existCategoryIDCollection = existCategoryIDCollection.Union(book.GroupIDs).ToList();
                }

                // 存在しないCollectionは削除
                packageGroupCollection.Adjust(existCategoryIDCollection);

                // 書籍のが持っている系統ID一覧
                List<string> existTargetGroupIDCollection = new List<string>();

                // カテゴリのをがもっている系統ID一覧
                foreach (TargetGroup categoryGroup in packageGroupCollection)
                {
                    // Only groups referenced by a surviving product are kept, so a group whose
                    // products were all removed above is removed as well.
                    existTargetGroupIDCollection = existTargetGroupIDCollection.Union(categoryGroup.GroupIDs).ToList();
                }

                // 存在しない系統は削除
                groupCollection.Adjust(existTargetGroupIDCollection);

                // 「すべての製品」と「すべて系統」の系統情報を追加する
                packageGroupCollection.Insert(0, new TargetGroup(string.Empty, "すべての製品", null, null));
                // The 'all' entries sit at index 0 with an empty ID and null GroupIDs, so code
                // that reads a group's GroupIDs must allow for null. Being first, they push every
                // real entry to position 2 or later. In the AdjustNo call that follows, a book in
                // the first real product gets GroupNo 2.
                groupCollection.Insert(0, new TargetGroup(string.Empty, "すべての系統", null, null));
                
                // 書籍の番号を設定する
                bookCollection.AdjustNo(packageGroupCollection);
            }
            else
            {
                // Callers get null when the global search XML is not loaded.
                return null;
            }

            // カスタマイズ系統のXMLを読み込む
            string customTargetGroupsXmlPath = Path.Combine(GlobalMethod.CYTETECAppPath, "custom_target_groups.xml");
            XDocument? customTargetGroupsXml = GlobalMethod.GetDocument(customTargetGroupsXmlPath);
            // When GetDocument returns null, the custom collection is built with a null root.
            XElement? customGroupRoot = customTargetGroupsXml == null ? null : customTargetGroupsXml.Root;
            // Custom groups see the books sorted by product position, then with the package entry
            // ahead of ordinary books, then by No. For example, within GroupNo 2 the package
            // (IsPackage true) comes before books numbered 4 and 5, and all of these come before
            // any entry with GroupNo 3.
            TargetCollection sortedBookCollecion = new TargetCollection(bookCollection.OrderBy(target => target.GroupNo).ThenByDescending(target => target.IsPackage).ThenBy(target => target.No));
            var customGroupCollection = new CustomTargetGroupCollection(customGroupRoot, sortedBookCollecion);

            // bookCollection becomes the displayed BookCollection. Only groups, products and
            // categories are kept as originals for later rebuilds.
            return new SearchTarget(groupCollection, packageGroupCollection, categoryCollection, bookCollection, customGroupCollection);
        }

        /// <summary>
        /// データベース検索対象を初期化します。
        /// </summary>
        /// <param name="group">グループのリスト</param>
        /// <param name="package">データベースのコレクション</param>
        /// <param name="category">カテゴリのリスト</param>
        /// <param name="book">書籍のリスト</param>
        public SearchTarget(TargetGroupCollection group, TargetGroupCollection package, TargetCollection category, TargetCollection book, CustomTargetGroupCollection customGroupCollection)
        {
            // 元の検索対象情報を設定
            this.originalTarget = new OriginalSearchTarget();
            // UpdateSearchTarget replaces the displayed groups, products and categories with new
            // collections built from these three on every call.
            this.originalTarget.GroupCollection = group;
            this.originalTarget.PackageGroupCollection = package;
            this.originalTarget.CategoryCollection = category;

            this.CategoryCollection = category;
            this.BookCollection = book;
            this.CustomGroupCollection = customGroupCollection;

            // GroupCollection and PackageGroupCollection are assigned only by this call, so it has
            // to come after originalTarget is filled.
            UpdateSearchTarget();
        }

        /// <summary>
        /// 元の検索対象情報を引き継いで検索対象を作成する
        /// </summary>
        /// <param name="searchTarget"></param>
        public SearchTarget(SearchTarget? searchTarget)
        {
            // With a null source nothing is assigned, which leaves originalTarget and every
            // collection null. UpdateSearchTarget then returns at once for this object.
            if (searchTarget == null)
            {
                return;
            }

            // Every field takes the same instance as the source, so changes made inside a shared
            // collection show in both objects until one of them replaces it.
            this.originalTarget = searchTarget.originalTarget;
            this.GroupCollection = searchTarget.GroupCollection;
            this.PackageGroupCollection = searchTarget.PackageGroupCollection;
            this.CategoryCollection = searchTarget.CategoryCollection;
            this.BookCollection = searchTarget.BookCollection;
            this.CustomBookCollection = searchTarget.CustomBookCollection;
            this.CustomGroupCollection = searchTarget.CustomGroupCollection;
        }

        #region 定義
        /// <summary>
        /// グループのコレクション
        /// </summary>
        public TargetGroupCollection? GroupCollection
        {
            get { return this.groupCollection; }
            set
            {
                // Each setter in this region raises PropertyChanged only when a different
                // reference is assigned. Changing a collection's contents and assigning it again
                // raises nothing.
                if (this.groupCollection != value)
                {
                    this.groupCollection = value;
                    OnPropertyChanged("GroupCollection");
                }
            }
        }

        /// <summary>
        /// パッケージ（製品）のグループコレクション
        /// </summary>
        public TargetGroupCollection? PackageGroupCollection
        {
            get { return this.packageGroupCollection; }
            set
            {
                if (this.packageGroupCollection != value)
                {
                    this.packageGroupCollection = value;
                    OnPropertyChanged("PackageGroupCollection");
                }
            }
        }

        /// <summary>
        /// カテゴリのコレクション
        /// </summary>
        public TargetCollection? CategoryCollection
        {
            get { return this.categoryCollection; }
            set
            {
                if (this.categoryCollection != value)
                {
                    this.categoryCollection = value;
                    OnPropertyChanged("CategoryCollection");
                }
            }
        }
        
        /// <summary>
        /// 書籍のコレクション
        /// </summary>
        public TargetCollection? BookCollection
        {
            get { return this.bookCollection; }
            set
            {
                if (this.bookCollection != value)
                {
                    this.bookCollection = value;
                    OnPropertyChanged("BookCollection");
                }
            }
        }

        /// <summary>
        /// カスタマイズした書籍のコレクション
        /// </summary>
        public TargetCollection? CustomBookCollection
        {
            get { return this.customBookCollection; }
            set
            {
                if (this.customBookCollection != value)
                {
                    this.customBookCollection = value;
                    OnPropertyChanged("CustomBookCollection");
                }
            }
        }

        /// <summary>
        /// ユーザがカスタマイズしたデータベースグループコレクション
        /// </summary>
        public CustomTargetGroupCollection? CustomGroupCollection
        {
            get { return this.customGroupCollection; }
            set
            {
                if (this.customGroupCollection != value)
                {
                    this.customGroupCollection = value;
                    this.OnPropertyChanged("CustomGroupCollection");
                }
            }
        }
        #endregion

        /// <summary>
        /// 検索対象情報を更新する
        /// </summary>
        public void UpdateSearchTarget()
        {
            // Objects made from a null source have no originalTarget, and this check turns the
            // update into a no-op for them.
            if (originalTarget == null)
            {
                return;
            }

            // 重複する可能性が極めて低いIDを作成する
            string newTargetGroupID = createTargetGroupID(this.originalTarget.GroupCollection);

            // 系統を更新
            if (this.originalTarget.GroupCollection != null)
            {
                // The new collection holds the same TargetGroup objects as the original, but the
                // insertion below goes only into the new list. The original therefore never gains
                // the 'よく使う書籍' entry, and repeated updates add it only once.
                this.GroupCollection = new TargetGroupCollection(this.originalTarget.GroupCollection);

                // よく使う書籍系統を追加
                var groupBooks = new TargetGroup(newTargetGroupID, "よく使う書籍", null, new ObservableCollection<string>());
                groupBooks.IsCustomized = true;
                // Index 1 places it right after the 'all' entry at index 0, which also guarantees
                // that the insert has an entry before it. Its ID is the one each custom product
                // group lists in GroupIDs below, and this links those products under it.
                this.GroupCollection.Insert(1, groupBooks);
            }

            // カテゴリを更新
            if (this.originalTarget.CategoryCollection != null)
            {
               this.CategoryCollection = new TargetCollection(this.originalTarget.CategoryCollection);
            }

            // データベースの系統を更新
            if (this.originalTarget.PackageGroupCollection != null)
            {
                this.PackageGroupCollection = new TargetGroupCollection(this.originalTarget.PackageGroupCollection); 
            }

            //カスタマイズした書籍コレクションを初期化
            this.CustomBookCollection = new TargetCollection();

            // ユーザがカスタマイズした系統情報を更新
            if (this.CustomGroupCollection != null)
            {
                // Custom product groups are inserted from index 1 upward, right after the 'all'
                // product, in CustomGroupCollection order. A custom group with no selected items
                // takes no slot.
                int customGroupNo = 1;
                foreach (CustomTargetGroup customTargetGroup in this.CustomGroupCollection)
                {
                    if (customTargetGroup == null)
                    {
                        continue;
                    }

                    // 選択された書籍がある場合のみ、検索対象に追加する
                    if (customTargetGroup.Items.Where(item => item.IsSelected).Any())
                    {
                        // 重複する可能性が極めて低いIDを作成する
                        // 先ほどの "よく使う書籍" 系統を指標とさせる
                        string newPackageGroupID = createTargetGroupID(this.PackageGroupCollection);

                        // カスタマイズ系統をデータベースグループに追加する
                        TargetGroup customPackageGroup = new TargetGroup(newPackageGroupID, customTargetGroup.Name, null, new ObservableCollection<string>());
                        customPackageGroup.IsCustomized = true;
                        // Listing newTargetGroupID places this product under the 'よく使う書籍' group
                        // created above.
                        customPackageGroup.GroupIDs.Add(newTargetGroupID);
                        // Once this product is in PackageGroupCollection, the next
                        // createTargetGroupID call skips its ID. If no original product uses these
                        // IDs, the first custom product gets 10000 and the second gets 10001.
                        PackageGroupCollection.Insert(customGroupNo, customPackageGroup);
                        customGroupNo++;

                        // カテゴリ系統を更新
                        if (this.CategoryCollection != null)
                        {
                            // The category list is rebuilt from the original for each selected
                            // custom group, but it holds the same Target objects as
                            // originalTarget.CategoryCollection. IDs added below therefore stay on
                            // those objects, so after two custom groups every category lists both
                            // new product IDs.
                            this.CategoryCollection = new TargetCollection(this.originalTarget.CategoryCollection);

                            // カテゴリをカスタマイズ系統に追加する
                            foreach (var category in this.CategoryCollection)
                            {
                                if (category != null)
                                {
                                    category.GroupIDs.Add(newPackageGroupID);
                                }

                            }
                        }

                        // 選択された書籍を追加
                        foreach (var item in customTargetGroup.Items)
                        {
                            if (item == null || item.IsSelected == false)
                            {
                                continue;
                            }
                            // The copy shares the source book's GroupIDs list. The next line
                            // replaces that list rather than editing it, which leaves the source
                            // book's groups untouched.
                            var customBook = new Target(item.TargetItem);
                            customBook.GroupIDs = new ObservableCollection<string> { newPackageGroupID }; // 系統をカスタマイズ書籍データベースに所属するように更新
                            this.CustomBookCollection.Add(customBook);
                        }
                        // Sets each custom book's GroupNo to the 1-based position of its product.
                        // The first custom product sits at index 1 behind 'all', so its books get
                        // GroupNo 2.
                        this.CustomBookCollection.AdjustNo(this.PackageGroupCollection);
                    }
                }
            }
        }

        /// <summary>
        /// 保存に失敗した場合、ファイルの削除を試みる
        /// </summary>
        /// <returns></returns>
        public bool SaveCustomGroupCollectionXml()
        {
            const string CUSTOM_TARGET_GROUPS_XML_FILENAME = "custom_target_groups.xml";
            // This is the same file name CreateSearchTarget reads, so a saved file is what the
            // next load picks up.
            string savePath = Path.Combine(GlobalMethod.CYTETECAppPath, CUSTOM_TARGET_GROUPS_XML_FILENAME);

            // With no custom groups the file is removed instead of written. Only an exception from
            // File.Delete makes this path return false.
            if (this.CustomGroupCollection == null)
            {
                try
                {
                    File.Delete(savePath);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }

            var doc = new XDocument(this.CustomGroupCollection.CreateXml());

            // SaveXDocument returns a nullable bool, and GetValueOrDefault counts a null result as
            // failure.
            var result = GlobalMethod.SaveXDocument(doc, savePath);
            if (!result.GetValueOrDefault())
            {
                // After a failed save the file at savePath is deleted, so CreateSearchTarget will
                // not read it on the next load. The method returns false whether or not the delete
                // succeeds.
                try
                {
                    File.Delete(savePath);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return result.GetValueOrDefault();
        }

        /// <summary>
        /// 新しい系統のIDを作成する
        /// </summary>
        /// <param name="collection">IDと重複確認するコレクション</param>
        /// <returns></returns>
        private string createTargetGroupID(TargetGroupCollection? collection)
        {
            // Candidates start at 10000 and count upward until one matches no group ID in the
            // collection. For example, with groups using 10000 and 10001 the result is 10002. A
            // null collection gives 10000 without any check.
            int i = 9999;
            string result;
            do
            {
                i += 1;
                result = i.ToString();
                if (collection == null)
                {
                    break;
                }
            }
            while (collection.Select(targetGroup => targetGroup.ID).Contains(result));
            return result;
        }

        /// <summary>
        /// 製品における書籍の表示順を設定する
        /// </summary>
        /// <param name="databaseGroupCollection"></param>
        /// <param name="bookCollection"></param>
        private static void setBookOrder(TargetGroupCollection databaseGroupCollection, TargetCollection bookCollection)
        {
            if (databaseGroupCollection == null || bookCollection == null)
            {
                return;
            }

            // This runs before pruning and before the 'all' entries exist, so only products read
            // from the XML are ordered.
            foreach (var databaseGroup in databaseGroupCollection)
            {
                setBookOrder(databaseGroup, bookCollection);
            }
        }

        /// <summary>
        /// 製品における書籍の表示順を設定する
        /// </summary>
        /// <param name="databaseGroup"></param>
        /// <param name="bookCollection"></param>
        private static void setBookOrder(TargetGroup databaseGroup, TargetCollection bookCollection)
        {
            if (databaseGroup == null || bookCollection == null)
            {
                return;
            }
            // OrderPath comes from the product's orderpath attribute and may be null. A missing
            // path, or an order list with no entries, leaves the books as they are.
            string orderPath = databaseGroup.OrderPath;
            if (string.IsNullOrEmpty(orderPath))
            {
                return;
            }
            var orderList = new TargetOrderList(orderPath);
            if (orderList.Count <= 0)
            {
                return;
            }

            // 製品で使われている書籍
            var productBooks = 
                from book in bookCollection 
                where book.GroupIDs != null && book.GroupIDs.Contains(databaseGroup.ID) && !book.IsPackage
                select book;

            // Dictionaryにする
            Dictionary<string, Target>? bookDictionary = null;
            try
            {
                // productBooks is a deferred query and is enumerated again below. That gives the same
                // books each time because nothing here changes GroupIDs or IsPackage. ToDictionary
                // throws on a repeated ID, and the catch returns before any No or Key is touched.
                bookDictionary = productBooks.ToDictionary(book => book.ID);
            }
            catch
            {
                return;
            }

            // Noの順番を記憶する
            int[] bookNoArray = productBooks.Select(target => target.No).ToArray();
            foreach (Target book in productBooks)
            {
                // A No of -1 marks a book as not yet placed. Clearing Key means books left out of
                // the order list end up with no Key.
                book.No = -1;
                book.Key = null;
            }

            // orderに従ってNoと順番を再設定する
            int bookNoIndex = 0;
            foreach (var order in orderList)
            {
                // Order entries with no ID, naming a book outside this product or a book already
                // placed, are skipped and use up no number.
                if (order != null && string.IsNullOrEmpty(order.ID) == false && bookDictionary.TryGetValue(order.ID, out Target? target) && target.No == -1)
                {
                    // Suppose books A, B and C have No 4, 5 and 6, and the order list is C, A.
                    // Then C gets 4 and A gets 5, each with the Key from the order list, and the
                    // loop below gives B 6.
                    target.No = bookNoArray[bookNoIndex];
                    target.Key = order.Key;
                    bookNoIndex++;
                }
            }

            // orderに記載が無かった書籍にNoを設定する
            foreach (var book in productBooks)
            {
                // Books not named in the order list take the remaining numbers in their collection
                // order.
                if (book.No == -1)
                {
                    book.No = bookNoArray[bookNoIndex];
                    bookNoIndex++;
                }
            }
        }
    }
}
