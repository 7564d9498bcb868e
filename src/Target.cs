/*
 * Holds the searchable entries read from the search XML (packages, books and categories) and the
 * collection that builds and numbers them. CreateTargetCollection reads one list element and lets
 * Target.Init check each entry against the data directory. It splits a book that belongs to
 * several products into one Target per product and numbers every entry by its index in the
 * collection. AdjustNo later fills GroupNo from a product list. Each Target also loads a small
 * preview image when book images are enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 検索対象データベースを格納するコレクション
    /// </summary>
    public class TargetCollection : ObservableCollection<Target>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public TargetCollection()
        {
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        public TargetCollection(IEnumerable<Target> collection) : base(collection) { }

        /// <summary>
        /// 初期化
        /// </summary>
        public TargetCollection(List<Target> collection) : base(collection) { }

        /// <summary>
        /// 検索対象のリストを作成する
        /// </summary>
        /// <param name="searchData">DBの検索情報が格納された要素</param>
        /// <param name="dataDirectory">DBデータファイルのディレクトリ</param>
        /// <returns></returns>
        public static TargetCollection CreateTargetCollection(XElement searchData, string dataDirectory, string groupName, string targetsName, string targetName, bool isPackage = false, TargetCollection targetCollection = null)
        {
            // Passing an existing collection appends to it. SearchTarget uses this to add books
            // after the package entries, so numbering continues from the entries already there.
            if (targetCollection == null)
            {
                targetCollection = new TargetCollection();
            }

            XElement? targetsElement = searchData.Element(targetsName);
            // A missing list element returns the collection unchanged, and entries that fail Init
            // are skipped.
            if (targetsElement != null)
            {
                IEnumerable<XElement> targetElements = targetsElement.Elements(targetName);

                foreach (var targetElement in targetElements)
                {
                    var target = new Target();

                    if (target.Init(targetElement, dataDirectory, groupName, isPackage))
                    {
                        // Only 'book' entries are split, and only when they are not packages and
                        // belong to two or more groups. Categories and packages keep all their
                        // group IDs in one Target.
                        if (!string.Equals(targetName,"book") || target.IsPackage || target.GroupIDs.Count < 2)
                        {
                            // 書籍で1つのグループにしか属していない場合
                            target.No = targetCollection.Count;
                            // The No set just above equals the index the entry takes. For example,
                            // with three entries already present the new one gets 3.
                            targetCollection.Add(target);
                        }
                        else
                        {
                            // 書籍で2つのグループ以上に属している場合、グループ毎に"Target"を生成する
                            foreach (var groupID in target.GroupIDs)
                            {
                                // Each copy comes from a fresh Init of the same element, so it
                                // gets its own GroupIDs list, which is then replaced with the
                                // single group ID. A book in products P1 and P2 becomes two
                                // Targets with the same ID and consecutive No values.
                                var groupTarget = new Target();
                                if (groupTarget.Init(targetElement, dataDirectory, groupName, isPackage))
                                {
                                    groupTarget.GroupIDs = new ObservableCollection<string>(){groupID};
                                    groupTarget.No = targetCollection.Count;
                                    targetCollection.Add(groupTarget);
                                }
                            }
                        }
                    }
                }
            }
            return targetCollection;
        }

        /// <summary>
        /// 系統毎に書籍の番号を調整する
        /// </summary>
        /// <param name="groupCollection"></param>
        public void AdjustNo(TargetGroupCollection groupCollection)
        {
            foreach (Target item in this)
            {
                if (item.GroupIDs == null)
                {
                    continue;
                }

                // GroupNo becomes the 1-based position of the entry's first group in
                // groupCollection, or 0 when that ID matches no group. With [all, P1, P2], a book
                // in P2 gets 3. An empty GroupIDs passes a null ID.
                string? firstGroupID = item.GroupIDs.ElementAtOrDefault(0);
                item.GroupNo = groupCollection.GetTargetGroupNoFromID(firstGroupID);
            }
        }

        /// <summary>
        /// 書籍のIDを元に書籍を取得
        /// </summary>
        /// <param name="id">書籍ID</param>
        /// <returns></returns>
        public Target? GetTargetFromID(string id)
        {
            // Returns the first match only. A split book has several Targets with the same ID, and
            // only the earliest in collection order is found.
            foreach (Target target in this)
            {
                if (target.ID == id)
                {
                    return target;
                }
            }
            return null;
        }
    }


    /// <summary>
    /// 検索対象のデータベース
    /// </summary>
    public class Target : BaseViewModel
    {
        /// <summary>
        /// コレクションの順番
        /// </summary>
        private int no;

        /// <summary>
        /// 系統の順番
        /// </summary>
        private int groupNo;

        /// <summary>
        /// データベースのID
        /// </summary>
        private string id;

        /// <summary>
        /// データベースの名前
        /// </summary>
        private string name;

        /// <summary>
        /// 注記
        /// </summary>
        private string note;

        /// <summary>
        /// データベースを格納したフォルダ
        /// </summary>
        private string directory;

        /// <summary>
        /// データベースの画像ファイルのパス
        /// </summary>
        private string imageFilePath;

        /// <summary>
        /// データベースの画像
        /// </summary>
        private BitmapImage imageObject;

        /// <summary>
        /// 所属している系統のID
        /// </summary>
        private ObservableCollection<string> groupIDs;

        /// <summary>
        /// 製品かどうかを示す値
        /// </summary>
        private bool isPackage;

        /// <summary>
        /// 表示順を設定するための値
        /// </summary>
        private string key;

        #region 定義
        /// <summary>
        /// コレクションの順番
        /// </summary>
        public int No
        {
            get { return this.no; }
            set
            {
                if (this.no != value)
                {
                    this.no = value;
                    OnPropertyChanged("No");
                }
            }
        }

        /// <summary>
        /// 系統の順番
        /// </summary>
        public int GroupNo
        {
            get { return this.groupNo; }
            set
            {
                if (this.groupNo != value)
                {
                    this.groupNo = value;
                    OnPropertyChanged("GroupNo");
                }
            }
        }

        /// <summary>
        /// データベースのID
        /// </summary>
        public string ID
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// データベースの名前
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 注記
        /// </summary>
        public string Note
        {
            get { return this.note; }
            set
            {
                if (this.note != value)
                {
                    this.note = value;
                    OnPropertyChanged("Note");
                }
            }
        }

        /// <summary>
        /// データベースを格納したフォルダ
        /// </summary>
        public string Directory
        {
            get { return this.directory; }
            set
            {
                if (this.directory != value)
                {
                    this.directory = value;
                    OnPropertyChanged("Directory");
                }
            }
        }

        /// <summary>
        /// データベースの画像ファイルのパス
        /// </summary>
        public string ImageFilePath
        {
            get { return this.imageFilePath; }
            set
            {
                // The path is kept only while book images are shown. Otherwise the assigned value
                // is ignored and any stored path and image are cleared.
                if (GlobalMethod.BookImageVisible)
                {
                    // Assigning the same path again does not reload the image.
                    if (this.imageFilePath != value)
                    {
                        this.imageFilePath = value;
                        if (string.IsNullOrWhiteSpace(this.imageFilePath))
                        {
                            ImageObject = null;
                        }
                        else if (!File.Exists(this.imageFilePath))
                        {
                            ImageObject = null;
                        }
                        else
                        {
                            // The bitmap is decoded at a height of 100 pixels. OnLoad reads the
                            // whole file during EndInit, so the file is not held open afterwards.
                            var bi = new BitmapImage();
                            bi.BeginInit();
                            bi.DecodePixelHeight = 100;
                            bi.CacheOption = BitmapCacheOption.OnLoad;
                            bi.UriSource = new Uri(this.imageFilePath);
                            bi.EndInit();

                            ImageObject = bi;
                        }
                        OnPropertyChanged("ImageFilePath");
                    }
                }
                else
                {
                    if (this.imageFilePath != null)
                    {
                        this.imageFilePath = null;
                        ImageObject = null;
                        OnPropertyChanged("ImageFilePath");
                    }
                }
            }
        }

        /// <summary>
        /// データベースの画像
        /// </summary>
        public BitmapImage ImageObject
        {
            get { return this.imageObject; }
            set
            {
                if (this.imageObject != value)
                {
                    this.imageObject = value;
                    OnPropertyChanged("ImageObject");
                }
            }
        }

        /// <summary>
        /// 所属している系統のID
        /// </summary>
        public ObservableCollection<string> GroupIDs
        {
            get { return this.groupIDs; }
            set
            {
                if (this.groupIDs != value)
                {
                    this.groupIDs = value;
                    OnPropertyChanged("GroupIDs");
                }
            }
        }

        /// <summary>
        /// 製品かどうかを示す値
        /// </summary>
        public bool IsPackage
        {
            get { return this.isPackage; }
            set
            {
                if (this.isPackage != value)
                {
                    this.isPackage = value;
                    OnPropertyChanged("IsPackage");
                }
            }
        }

        /// <summary>
        /// 表示順を設定するための値
        /// </summary>
        public string Key
        {
            get { return this.key; }
            set
            {
                if (this.key != value)
                {
                    this.key = value;
                    OnPropertyChanged("Key");
                }
            }
        }
        #endregion

        /// <summary>
        /// 検索対象を初期化する
        /// </summary>
        /// <param name="searchData">DBの検索情報が格納された要素</param>
        /// <param name="dataDirectory">DBデータファイルのディレクトリ</param>
        /// <param name="groupName">検索情報のグループ名</param>
        /// <returns></returns>
        public virtual bool Init(XElement targetElement, string dataDirectory, string groupName, bool isPackage = false)
        {
            try
            {
                // Init needs an element with id, a name, a directory and a search_info.xml file in
                // that directory under dataDirectory. Any missing item or exception returns false,
                // but properties set before the failure stay on this object.
                if (targetElement == null)
                {
                    return false;
                }

                ID = (string?)targetElement.Attribute("id");
                if (string.IsNullOrWhiteSpace(ID))
                {
                    return false;
                }
                
                Key = (string?)targetElement.Attribute("key");

                // For a package, a non-blank targetname replaces name. In every other case name is
                // required.
                if (isPackage && !string.IsNullOrWhiteSpace((string?)targetElement.Attribute("targetname")!))
                {
                    Name = (string?)targetElement.Attribute("targetname");
                }
                else
                {
                    Name = (string?)targetElement.Attribute("name");
                    if (string.IsNullOrWhiteSpace(Name))
                    {
                        return false;
                    }
                }
                
                Directory = (string?)targetElement.Attribute("directory");
                if (string.IsNullOrWhiteSpace(Directory))
                {
                    return false;
                }
                string infoFilePath = System.IO.Path.Combine(dataDirectory, Directory, "search_info.xml");
                if (!File.Exists(infoFilePath))
                {
                    return false;
                }

                // A missing image is not an error, because the setter then leaves ImageObject
                // null.
                ImageFilePath = System.IO.Path.Combine(dataDirectory, Directory, "image.jpg");
                Note = (string?)targetElement.Element("note");

                // 書籍ListBoxの仕上げ
                if (isPackage)
                {
                    // A package lists its own ID as its only group, and this is how it matches its
                    // product when products are pruned and books numbered.
                    GroupIDs.Add(this.ID);
                }
                else
                {
                    // Other entries take their group IDs from child elements named groupName and
                    // skip blank ids. An entry with no such children ends up with an empty
                    // GroupIDs.
                    foreach (XElement targetGroup in targetElement.Elements(groupName))
                    {
                        var id = (string?)targetGroup.Attribute("id");
                        if (!string.IsNullOrWhiteSpace(id))
                        {
                            GroupIDs.Add(id);
                        }
                    }
                }
                    
                // IsPackage is set only when every check has passed.
                this.IsPackage = isPackage;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public Target()
        {
            // This constructor creates the empty GroupIDs list that Init appends to.
            GroupIDs = new ObservableCollection<string>();
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="target">コピーしたい検索対象</param>
        public Target(Target target)
        {
            // A null source leaves every property at its default, including a null GroupIDs.
            if (target == null)
            {
                return;
            }

            this.No = target.No;
            this.GroupNo = target.GroupNo;
            this.ID = target.ID;
            this.Name = target.Name;
            this.Note = target.Note;
            this.Directory = target.Directory;
            // ImageFilePath goes through its setter, which may load the bitmap again before the
            // next line overwrites ImageObject with the source's image.
            this.ImageFilePath = target.ImageFilePath;
            this.ImageObject = target.ImageObject;
            // This is the source's list instance, not a copy, so edits to it also change the
            // source.
            this.GroupIDs = target.GroupIDs;
            this.IsPackage = target.IsPackage;
            this.Key = target.Key;
        }
    }
}
