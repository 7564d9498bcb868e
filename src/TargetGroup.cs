/*
 * Represents one group entry, either a top-level group or a product, read from the search XML.
 * Each entry carries its preview image path, the IDs of the groups it belongs to and an optional
 * order file path. Init checks one element. The constructors build an empty group, or the 'all'
 * and custom entries that SearchTarget inserts with IDs and lists it chooses.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// データベースの系統グループ
    /// </summary>
    public class TargetGroup : BaseViewModel
    {
        /// <summary>
        /// グループのID
        /// </summary>
        private string id;

        /// <summary>
        /// グループの名前
        /// </summary>
        private string name;

        /// <summary>
        /// グループの画像のパス
        /// </summary>
        private string imageFilePath;

        /// <summary>
        /// グループの画像
        /// </summary>
        private BitmapImage imageObject;

        /// <summary>
        /// 含まれるデータベースのグループID
        /// </summary>
        private ObservableCollection<string> groupIDs;

        /// <summary>
        /// ユーザがカスタマイズした系統
        /// </summary>
        private bool isCustomized;

        /// <summary>
        /// 表示順を設定したXMLファイルのパス
        /// </summary>
        private string orderPath;

        #region 定義
        /// <summary>
        /// グループのID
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
        /// グループの名前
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
        /// グループの画像のパス
        /// </summary>
        public string ImageFilePath
        {
            get { return this.imageFilePath; }
            set
            {
                // Same rule as Target.ImageFilePath: with images hidden the value is ignored and
                // the path and image are cleared, otherwise a 100-pixel-high bitmap is loaded when
                // the file exists.
                if (GlobalMethod.BookImageVisible)
                {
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
        /// グループの画像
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
        /// 含まれるデータベースのグループID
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
        /// ユーザがカスタマイズした系統
        /// </summary>
        public bool IsCustomized
        {
            get
            {
                return this.isCustomized;
            }
            set
            {
                if (this.isCustomized != value)
                {
                    this.isCustomized = value;
                    OnPropertyChanged("IsCustomized");
                }
            }
        }

        /// <summary>
        /// 表示順を設定したXMLファイルのパス
        /// </summary>
        public string OrderPath
        {
            get
            {
                return orderPath;
            }
            set
            {
                if (orderPath != value)
                {
                    orderPath = value;
                    OnPropertyChanged("OrderPath");
                }
            }
        }
        #endregion

        /// <summary>
        /// データベース系統を初期化する
        /// </summary>
        /// <param name="searchData">DBの検索情報が格納された要素</param>
        /// <param name="dataDirectory">DBデータファイルのディレクトリ</param>
        /// <param name="groupName">検索情報のグループ名</param>
        /// <returns></returns>
        public virtual bool Init(XElement searchData, string dataDirectory, string groupName)
        {
            try
            {
                // id and name are required. directory is optional, and when it is blank the image
                // path is empty, so no image is loaded.
                string? id = (string?)searchData.Attribute("id");
                if (string.IsNullOrWhiteSpace(id))
                {
                    return false;
                }

                string? name = (string?)searchData.Attribute("name");
                if (string.IsNullOrWhiteSpace(name))
                {
                    return false;
                }

                string? directory = (string?)searchData.Attribute("directory");
                string imageFilePath;
                if (string.IsNullOrWhiteSpace(directory))
                {
                    imageFilePath = string.Empty;
                }
                else
                {
                    imageFilePath = Path.Combine(dataDirectory, directory, "image.jpg");
                }

                ID = id;
                Name = name;
                ImageFilePath = imageFilePath;

                // For a product these child ids name the top-level groups it belongs to, and
                // SearchTarget keeps only groups named this way.
                foreach (XElement targetGroup in searchData.Elements("group"))
                {
                    string? groupID = (string?)targetGroup.Attribute("id");
                    if (!string.IsNullOrWhiteSpace(groupID))
                    {
                        GroupIDs.Add(groupID);
                    }
                }

                // OrderPath is null when the attribute is absent, and SearchTarget then leaves
                // this product's book order alone.
                OrderPath = (string?)searchData.Attribute("orderpath");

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
        public TargetGroup()
        {
            // With images shown, the empty path leaves ImageObject null. With images hidden, the
            // setter ignores the value and the path stays null.
            ID = string.Empty;
            Name = string.Empty;
            ImageFilePath = string.Empty;
            GroupIDs = new ObservableCollection<string>();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public TargetGroup(string id, string name, string imageFilePath, ObservableCollection<string> groupIDs)
        {
            // groupIDs is stored as given and may be null, as for the 'all' entries. The custom
            // entries pass a new empty list that later receives IDs.
            ID = id;
            Name = name;
            ImageFilePath = imageFilePath;
            GroupIDs = groupIDs;
        }
    }
}
