/*
 * Holds one printable problem's metadata as a bindable view model: file location and type,
 * numbering, condition XML, a collection of detail records, print-use history and source and
 * author names. Every setter raises a change notification only when the new value differs from the
 * stored one. Clone(parent, siblings) makes a copy that lives in another sibling list with its own
 * collections, and Remove takes a problem out of that list. SetConditionRanking walks ItemType
 * trees against the first detail's XML to fill ForSortConditions with rank numbers. The detail
 * collection is filled from a global problem table or from an XML string through
 * InformationXmlStringReader, and written back through InformationXmlStringWriter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.IO;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 問題情報を保持するクラス
    /// </summary>
    public class ProblemInfo : BaseViewModel, ICloneable
    {
        /// <summary>
        /// ファイル種別列挙型
        /// </summary>
        public enum FileType
        {
            /// <summary>
            /// 問題データベース
            /// </summary>
            DatabaseProblem,
            /// <summary>
            /// ユーザーデータベース
            /// </summary>
            UserDatabaseProblem,
            /// <summary>
            /// クリエイター作成問題
            /// </summary>
            UserProblem,
            /// <summary>
            /// その他の問題
            /// </summary>
            OtherProblem
        }

        /// <summary>
        /// 置き場情報列挙型
        /// </summary>
        public enum SimilarProblemSearchStatus
        {
            /// <summary>
            /// 通常
            /// </summary>
            Normal,
            /// <summary>
            /// 同じセクションに新規追加される
            /// </summary>
            AddTarget,
            /// <summary>
            /// 既存の問題を置き換える
            /// </summary>
            ReplaceTarget
        };


        /// <summary>
        /// 未配置
        /// </summary>
        public const int NotLayouted = -1;


        /// <summary>問題種別</summary>
        string problemType;
        /// <summary>結果問題情報</summary>
        string resultPInfo;
        /// <summary>問題タイトル</summary>
        string title;
        /// <summary>類題種別</summary>
        string relatedType;
        /// <summary>類題ファイル</summary>
        string relatedFile;
        /// <summary>IDXベースパス</summary>
        string idxBasePath;
        /// <summary>問題パス名</summary>
        string pathName;
        /// <summary>問題ファイル名</summary>
        string fileName;
        /// <summary>一時問題ファイル名</summary>
        string tempQuestionFilePath;
        /// <summary>元の整列番号</summary>
        int oldIndex;
        /// <summary>元の項番</summary>
        string originalNumber;
        /// <summary>枝番</summary>
        string subNumber;
        /// <summary>データベース名</summary>
        string databaseName;
        /// <summary>タイトルヘッダー</summary>
        string titleHeader;
        /// <summary>条件付き問題時の条件ＸＭＬデータ</summary>
        XElement conditionXmlData;
        /// <summary>問題バンクで選択された条件ＸＭＬデータ</summary>
        XElement originalConditionXmlData;
        /// <summary>情報コレクション</summary>
        ObservableCollection<ProblemInfoDetail> informations;
        /// <summary>チェック情報</summary>
        bool? isChecked;
        /// <summary>兄弟コレクション</summary>
        ObservableCollection<ProblemInfo> siblings;
        /// <summary>型・対象で問題情報の設定番号</summary>
        ObservableCollection<int> forSortConditions;
        /// <summary>印刷利用情報</summary>
        PrintUseHistory history;
        /// <summary>出典 作成者名</summary>
        string author;
        /// <summary>出典 原作名</summary>
        string originalAuthor;
        /// <summary>問題ファイル種別</summary>
        FileType problemFileType;
        /// <summary>対象名</summary>
        string targetName;
        /// <summary>出典名</summary>
        string sourceName;
        /// <summary>原出典名</summary>
        string originalSource;
        /// <summary>出題に使用された検索手法</summary>
        string searchMethod;
        /// <summary>類題出題情報</summary>
        SimilarProblemSearchStatus similarSearchStatus;
        /// <summary>有効確認</summary>
        bool isEnabled;
        /// <summary>問題情報が活用可能であるか</summary>
        bool isAvailable;
        /// <summary>空の問題情報であるか</summary>
        bool isEmpty;
        /// <summary>整列用インデックス</summary>
        int searchIndex;
        /// <summary>
        /// 出題分野
        /// </summary>
        string subjectArea;
        
        /// <summary>
        /// コンストラクター
        /// </summary>
        public ProblemInfo()
        {
            // Siblings and ForSortConditions start as empty collections, so Remove and
            // SetConditionRanking can use them at once without a null check.
            Siblings = new ObservableCollection<ProblemInfo>();
            // OldIndex starts at the -1 sentinel, meaning the problem has not yet been placed.
            OldIndex = ProblemInfo.NotLayouted;
            // IsChecked is a nullable bool, so false here differs from the unset null state.
            IsChecked = false;
            ForSortConditions = new ObservableCollection<int>();
            // History starts as an empty record; Clone(parent, siblings) also falls back to a new
            // one when History is null.
            History = new PrintUseHistory();
            // The default author is the company named in the executing assembly's
            // AssemblyCompanyAttribute. If that attribute is absent, companyAttribute is null and
            // the next line throws.
            AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute));
            // Author and OriginalAuthor must hold their values before Informations is assigned,
            // because that setter copies them onto the details at that moment only.
            Author = companyAttribute.Company;
            OriginalAuthor = companyAttribute.Company;
            // Only IsEnabled needs an explicit true. The other bools stay false, ProblemFileType
            // defaults to DatabaseProblem and SimilarSearchStatus to Normal, the first value (0)
            // of each enum.
            IsEnabled = true;
        }

        /// <summary>
        /// 問題種別
        /// </summary>
        public virtual string ProblemType
        {
            get
            {
                return this.problemType;
            }
            set
            {
                // String inequality compares values here, so assigning an equal string raises no
                // notification; the same pattern holds for every setter below.
                if (this.problemType != value)
                {
                    this.problemType = value;
                    this.OnPropertyChanged("ProblemType");
                }
            }
        }

        /// <summary>
        /// 結果問題情報
        /// </summary>
        public string ResultPInfo
        {
            get
            {
                return this.resultPInfo;
            }
            set
            {
                if (this.resultPInfo != value)
                {
                    this.resultPInfo = value;
                    this.OnPropertyChanged("ResultPInfo");
                }
            }
        }

        /// <summary>
        /// 問題タイトル
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// 類題種別
        /// </summary>
        public string RelatedType
        {
            get
            {
                return this.relatedType;
            }
            set
            {
                if (this.relatedType != value)
                {
                    this.relatedType = value;
                    this.OnPropertyChanged("RelatedType");
                }
            }
        }

        /// <summary>
        /// 類題ファイル
        /// </summary>
        public string RelatedFile
        {
            get
            {
                return this.relatedFile;
            }
            set
            {
                if (this.relatedFile != value)
                {
                    this.relatedFile = value;
                    this.OnPropertyChanged("RelatedFile");
                }
            }
        }

        /// <summary>
        /// IDXベースパス
        /// </summary>
        public string IdxBasePath
        {
            get
            {
                return this.idxBasePath;
            }
            set
            {
                if (this.idxBasePath != value)
                {
                    this.idxBasePath = value;
                    this.OnPropertyChanged("IdxBasePath");
                }
            }
        }

        /// <summary>
        /// 問題パス名
        /// </summary>
        public string PathName
        {
            get
            {
                return this.pathName;
            }
            set
            {
                if (this.pathName != value)
                {
                    this.pathName = value;
                    this.OnPropertyChanged("PathName");
                }
            }
        }

        /// <summary>
        /// 問題ファイル名
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                if (this.fileName != value)
                {
                    this.fileName = value;
                    this.OnPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// 一時問題ファイル名
        /// </summary>
        public string TempQuestionFilePath
        {
            get
            {
                return this.tempQuestionFilePath;
            }
            set
            {
                if (this.tempQuestionFilePath != value)
                {
                    this.tempQuestionFilePath = value;
                    this.OnPropertyChanged("TempQuestionFilePath");
                }
            }
        }

        /// <summary>
        /// 元の整列番号
        /// </summary>
        public int OldIndex
        {
            // NotLayouted (-1) is the sentinel value that marks a problem with no layout position
            // yet.
            get
            {
                return this.oldIndex;
            }
            set
            {
                if (this.oldIndex != value)
                {
                    this.oldIndex = value;
                    this.OnPropertyChanged("OldIndex");
                }
            }
        }

        /// <summary>
        /// 元の項番
        /// </summary>
        public virtual string OriginalNumber
        {
            get
            {
                return this.originalNumber;
            }
            set
            {
                if (this.originalNumber != value)
                {
                    this.originalNumber = value;
                    this.OnPropertyChanged("OriginalNumber");
                }
            }
        }

        /// <summary>
        /// 枝番
        /// </summary>
        public virtual string SubNumber
        {
            get
            {
                return this.subNumber;
            }
            set
            {
                if (this.subNumber != value)
                {
                    this.subNumber = value;
                    this.OnPropertyChanged("SubNumber");
                }
            }
        }

        /// <summary>
        /// データベース名
        /// </summary>
        public virtual string DatabaseName
        {
            get
            {
                return this.databaseName;
            }
            set
            {
                if (this.databaseName != value)
                {
                    this.databaseName = value;
                    this.OnPropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// タイトルヘッダー
        /// </summary>
        public virtual string TitleHeader
        {
            get
            {
                return this.titleHeader;
            }
            set
            {
                if (this.titleHeader != value)
                {
                    this.titleHeader = value;
                    this.OnPropertyChanged("TitleHeader");
                }
            }
        }

        /// <summary>
        /// 条件付き問題時の条件ＸＭＬデータ
        /// </summary>
        public virtual XElement ConditionXmlData
        {
            get
            {
                return this.conditionXmlData;
            }
            set
            {
                // XElement inequality compares references, so editing the same element in place
                // and assigning it again raises no notification.
                if (this.conditionXmlData != value)
                {
                    this.conditionXmlData = value;
                    this.OnPropertyChanged("ConditionXmlData");
                }
            }
        }

        /// <summary>
        /// 問題バンク建てで選択された時の条件ＸＭＬデータ
        /// </summary>
        public XElement OriginalConditionXmlData
        {
            get
            {
                return this.originalConditionXmlData;
            }
            set
            {
                if (this.originalConditionXmlData != value)
                {
                    this.originalConditionXmlData = value;
                    this.OnPropertyChanged("OriginalConditionXmlData");
                }
            }
        }

        /// <summary>
        /// 情報
        /// </summary>
        public virtual ObservableCollection<ProblemInfoDetail> Informations
        {
            get
            {
                return this.informations;
            }
            set
            {
                // The comparison is by reference, so assigning the same collection again neither
                // re-stamps the authors nor raises a notification.
                if (this.informations != value)
                {
                    this.informations = value;
                    // The setter stamps this problem's Author and OriginalAuthor onto every
                    // detail; null clears the details. The incoming details are
                    // changed in place, and this applies even when they also belong to another
                    // problem.
                    foreach (var detail in this.informations ?? Enumerable.Empty<ProblemInfoDetail>())
                    {
                        // Only the values at assignment time are copied; a later change to Author
                        // or OriginalAuthor does not reach details already in the collection.
                        detail.Author = this.Author;
                        detail.OriginalAuthor = this.OriginalAuthor;
                    }
                    this.OnPropertyChanged("Informations");
                }
            }
        }

        /// <summary>
        /// チェック
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                // A nullable comparison is used, so a change between null and false counts as a
                // change and raises a notification.
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// 兄弟
        /// </summary>
        public ObservableCollection<ProblemInfo> Siblings
        {
            get
            {
                return this.siblings;
            }
            set
            {
                // The collection held here is the one Remove takes this problem out of;
                // Clone(parent, siblings) points a copy at a different collection.
                if (this.siblings != value)
                {
                    this.siblings = value;
                    this.OnPropertyChanged("Siblings");
                }
            }
        }

        /// <summary>
        /// 型・対象で問題情報の設定番号
        /// </summary>
        public ObservableCollection<int> ForSortConditions
        {
            get
            {
                return this.forSortConditions;
            }
            set
            {
                if (this.forSortConditions != value)
                {
                    this.forSortConditions = value;
                    this.OnPropertyChanged("ForSortConditions");
                }
            }
        }

        /// <summary>
        /// 印刷利用情報
        /// </summary>
        public PrintUseHistory History
        {
            get
            {
                return this.history;
            }
            set
            {
                if (this.history != value)
                {
                    this.history = value;
                    this.OnPropertyChanged("History");
                }
            }
        }

        /// <summary>
        /// ZIPファイルであるか
        /// </summary>
        public bool IsZipIdx
        {
            get
            {
                // The extension of pathName is compared ignoring case, so a path ending in ".ZIP"
                // gives true. A null pathName gives a null extension, which compares unequal, so
                // the result is false.
                return String.Compare(Path.GetExtension(this.pathName), ".zip", true) == 0;
            }
        }

        /// <summary>
        /// 出典 作成者名
        /// </summary>
        public string Author
        {
            get
            {
                return this.author;
            }
            set
            {
                if (this.author != value)
                {
                    this.author = value;
                    this.OnPropertyChanged("Author");
                }
            }
        }

        /// <summary>
        /// 出典 原作者名
        /// </summary>
        public string OriginalAuthor
        {
            get
            {
                return this.originalAuthor;
            }
            set
            {
                if (this.originalAuthor != value)
                {
                    this.originalAuthor = value;
                    this.OnPropertyChanged("OriginalAuthor");
                }
            }
        }

        /// <summary>
        /// 問題ファイル種別
        /// </summary>
        public FileType ProblemFileType
        {
            get
            {
                return this.problemFileType;
            }
            set
            {
                if (this.problemFileType != value)
                {
                    this.problemFileType = value;
                    this.OnPropertyChanged("ProblemFileType");
                }
            }
        }


        /// <summary>
        /// 対象名
        /// </summary>
        public virtual string TargetName
        {
            get
            {
                return this.targetName;
            }
            set
            {
                if (this.targetName != value)
                {
                    this.targetName = value;
                    this.OnPropertyChanged("TargetName");
                }
            }
        }

        /// <summary>
        /// 出典名
        /// </summary>
        public virtual string SourceName
        {
            get
            {
                return this.sourceName;
            }
            set
            {
                if (this.sourceName != value)
                {
                    this.sourceName = value;
                    this.OnPropertyChanged("SourceName");
                }
            }
        }

        /// <summary>
        /// 原出典名
        /// </summary>
        public virtual string OriginalSource
        {
            get
            {
                return originalSource;
            }
            set
            {
                if (this.originalSource != value)
                {
                    this.originalSource = value;
                    this.OnPropertyChanged("OriginalSource");
                }
            }
        }

        /// <summary>
        /// 出題に使用された検索手法
        /// </summary>
        public string SearchMethod
        {
            get
            {
                return this.searchMethod;
            }
            set
            {
                if (this.searchMethod != value)
                {
                    this.searchMethod = value;
                    this.OnPropertyChanged("SearchMethod");
                }
            }
        }

        /// <summary>
        /// 類題出題情報
        /// </summary>
        public SimilarProblemSearchStatus SimilarSearchStatus
        {
            get
            {
                return this.similarSearchStatus;
            }
            set
            {
                if (this.similarSearchStatus != value)
                {
                    this.similarSearchStatus = value;
                    this.OnPropertyChanged("SimilarSearchStatus");
                }
            }
        }

        /// <summary>
        /// 有効
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// 問題情報が活用可能であるか
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return this.isAvailable;
            }
            set
            {
                if (this.isAvailable != value)
                {
                    this.isAvailable = value;
                    this.OnPropertyChanged("IsAvailable");
                }
            }
        }

        /// <summary>
        /// 空の問題情報であるか
        /// </summary>
        public bool IsEmpty 
        {
            get
            {
                return this.isEmpty;
            }
            set
            {
                if (this.isEmpty != value)
                {
                    this.isEmpty = value;
                    this.OnPropertyChanged("IsEmpty");
                }
            }
        }

        /// <summary>
        /// 整列用インデックス
        /// </summary>
        public int SearchIndex
        {
            get
            {
                return this.searchIndex;
            }
            set
            {
                if (this.searchIndex != value)
                {
                    this.searchIndex = value;
                    this.OnPropertyChanged("SearchIndex");
                }
            }
        }

        /// <summary>
        /// 出題分野
        /// </summary>
        public string SubjectArea
        {
            get
            {
                return this.subjectArea;
            }
            set
            {
                if (this.subjectArea != value)
                {
                    this.subjectArea = value;
                    this.OnPropertyChanged("SubjectArea");
                }
            }
        }


        #region ICloneable メンバー

        /// <summary>
        /// クローンの作成
        /// </summary>
        /// <returns>作成したクローン</returns>
        public object Clone()
        {
            // MemberwiseClone is shallow: the copy shares the same collections, XElements and
            // History object with the original until they are replaced.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// 指定した親と兄弟属性を持つクローンの作成
        /// </summary>
        /// <param name="parentProblem">親となる問題対象</param>
        /// <param name="siblingsProblems">兄弟となる問題対象</param>
        /// <returns></returns>
        public ProblemInfo Clone(ProblemInfo parentProblem, ObservableCollection<ProblemInfo> siblingsProblems)
        {
            // The overload starts from the shallow copy, then replaces each shared reference the
            // copy must own.
            ProblemInfo problem = (ProblemInfo)this.Clone();
            // The clone is not added to siblingsProblems here; the caller must do that for Remove
            // on the clone to have an effect.
            problem.Siblings = siblingsProblems;
            if (problem.Informations != null)
            {
                // Only the collection is new; its detail objects are the same ones the original
                // holds. Because the reference differs, the Informations setter runs and stamps
                // the clone's Author onto those shared details. These values match the original's,
                // since the clone copied them.
                problem.Informations = new ObservableCollection<ProblemInfoDetail>(problem.Informations);
            }
            else
            {
                problem.Informations = new ObservableCollection<ProblemInfoDetail>();
            }
            // The integers are copied by value, so rankings added to the clone later do not change
            // the original's list.
            if (problem.ForSortConditions != null)
            {
                problem.ForSortConditions = new ObservableCollection<int>(problem.ForSortConditions);
            }
            else
            {
                problem.ForSortConditions = new ObservableCollection<int>();
            }
            if (problem.History != null)
            {
                // The clone gets PrintUseHistory.Copy() instead of the original's History object.
                problem.History = problem.History.Copy();
            }
            else
            {
                // A null History in the source still yields a usable empty record in the clone.
                problem.History = new PrintUseHistory();
            }
            return problem;
        }

        #endregion

        /// <summary>
        /// 問題対象の削除
        /// </summary>
        public void Remove()
        {
            // ObservableCollection.Remove removes the first element equal to this and does nothing
            // if no such element is present. A null Siblings would throw.
            this.Siblings.Remove(this);
        }

        /// <summary>
        /// 型・対象の設定番号の設定
        /// </summary>
        /// <param name="components">型番号の格納先</param>
        /// <param name="targets">対象番号の格納先</param>
        public virtual void SetConditionRanking(ObservableCollection<ItemType> components, ObservableCollection<ItemType> targets)
        {
            // With no details there is nothing to rank, so ForSortConditions is left untouched and
            // no zeros are added.
            if (this.Informations == null)
            {
                return;
            }

            // Ranks are appended without clearing ForSortConditions: first one entry per component
            // in order, then one per target. A second call therefore appends a second full set.
            if (components != null)
            {
                // Reads only the first detail. With no detail conditionItems is null, and
                // getRank gives 0 for each component.
                var conditionItems = this.Informations.FirstOrDefault()?.Element.Elements("items").Where(c => (string)c.Attribute("class") == "component");
                foreach (ItemType component in components)
                {
                    // An entry is added even when getRank finds nothing, so the list keeps one
                    // position per condition, with 0 meaning no match.
                    this.ForSortConditions.Add(this.getRank(component, conditionItems));
                }
            }

            if (targets != null)
            {
                // Same scan as for components, but over "items" elements whose class attribute is
                // "target", again using only the first detail.
                var conditionItems = this.Informations.FirstOrDefault()?.Element.Elements("items").Where(c => (string)c.Attribute("class") == "target");
                foreach (ItemType target in targets)
                {
                    this.ForSortConditions.Add(this.getRank(target, conditionItems));
                }
            }
        }
        
        /// <summary>
        /// このクラスにない要素をコレクションに加える。
        /// </summary>
        /// <param name="problemInfo">ProblemInfo</param>
        public void AddProblemInformation(ProblemInfo problemInfo)
        {
            // A null source, or a source with no details, leaves this problem unchanged.
            if (null == problemInfo ||
                null == problemInfo.Informations)
            {
                return;
            }

            if (null == this.Informations)
            {
                // The source's collection object is adopted by reference, so both problems then
                // share one collection. The setter stamps this problem's Author and OriginalAuthor
                // onto those details.
                this.Informations = problemInfo.Informations;
                return;
            }

            foreach (var detail in problemInfo.Informations)
            {
                // ProblemInfoDetail.Equals decides duplicates. The query runs against the current
                // collection, so if the source holds two equal details, the first is added and the
                // second is then found and skipped. Details added through Add are not stamped with
                // this problem's authors, because Add does not go through the Informations setter.
                var eqDetails = this.Informations.Where(detail2 => detail2.Equals(detail));
                if (!eqDetails.Any())
                {
                    this.Informations.Add(detail);
                }
            }
        }

        /// <summary>
        /// 他問題の公開済み問題の類題情報に有る、未公開情報から、
        /// 他問題で保持してない情報コレクションを加える。
        /// </summary>
        public void AddOtherProblemInformation()
        {
            // The merge runs only when the global problem table is loaded, a file name is set, and
            // the problem comes from the problem database.
            if (null == GlobalSearchDataTables.Problem)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.FileName))
            {
                return;
            }
            if (this.ProblemFileType != FileType.DatabaseProblem)
            {
                return;
            }

            // The global table is looked up by FileName. A null result leaves this problem
            // unchanged.
            var problemInfo = GlobalSearchDataTables.Problem[this.FileName];
            if (null != problemInfo)
            {
                this.AddProblemInformation(problemInfo);
                // TitleHeader and OriginalSource are overwritten with the table entry's values,
                // even when those values are null.
                this.TitleHeader = problemInfo.TitleHeader;
                this.OriginalSource = problemInfo.OriginalSource;
            }
        }

        /// <summary>
        /// 指定の問題と同じであるか判断する。
        /// </summary>
        /// <param name="problemInfo">検査対象の問題</param>
        /// <returns>同じであればTrue</returns>
        public bool IsSameProblem(ProblemInfo problemInfo)
        {
            // Problems of different file types are never treated as the same.
            if (null == problemInfo ||
                this.ProblemFileType != problemInfo.ProblemFileType)
            {
                return false;
            }

            // For creator-made problems, both the path and the file name must match, ignoring case
            // under the current culture.
            if (this.ProblemFileType == FileType.UserProblem)
            {
                return String.Equals(this.PathName, problemInfo.PathName,
                                     StringComparison.CurrentCultureIgnoreCase) &&
                       String.Equals(this.FileName, problemInfo.FileName,
                                     StringComparison.CurrentCultureIgnoreCase);
            }

            // For other types the path is ignored and the extension dropped. For example
            // "Q001.xml" and "q001.idx" both reduce to names that compare equal ignoring case, so
            // they match.
            string name = null == this.FileName ? null : Path.GetFileNameWithoutExtension(this.FileName);
            string name2 = null == problemInfo.FileName ? null : Path.GetFileNameWithoutExtension(problemInfo.FileName);
            // If both FileName values are null, both names are null and String.Equals returns
            // true.
            return String.Equals(name, name2,
                                 StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// 情報コレクション群の出力
        /// </summary>
        /// <returns>フォーマットに従って問題情報をＸＭＬ文字列に変換</returns>
        public string GetInformationXmlData()
        {
            // Serialising is delegated to InformationXmlStringWriter, which is given this whole
            // problem.
            var writer = new InformationXmlStringWriter(this);
            return writer.InformationXmlString;
        }

        /// <summary>
        /// 情報コレクション群の格納
        /// </summary>
        /// <param name="informationXmlString">フォーマットに従って問題情報をＸＭＬ文字列に変換したもの</param>
        public void SetInformationXmlData(string informationXmlString)
        {
            // InformationXmlStringReader parses the string, and its results are copied onto this
            // problem's properties.
            var reader = new InformationXmlStringReader(this, informationXmlString);
            this.SearchMethod = reader.SearchMethod;
            this.OriginalConditionXmlData = reader.OriginalConditionXmlData;
            // Assigning Informations stamps the current Author and OriginalAuthor onto the parsed
            // details, so any author change must happen before this call.
            this.Informations = reader.Informations;
            this.SubjectArea = reader.SubjectArea;
        }

        /// <summary>
        /// 条件をもとに類題情報内を検索するメソッド
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="conditionItems">検索対処のコレクション</param>
        /// <returns>見つかった場所のランク</returns>
        private int getRank(ItemType condition, IEnumerable<XElement> conditionItems)
        {
            // The rank is the 1-based position, in depth-first leaf order, of the condition's leaf
            // whose id matches the item stored in the detail XML. It is 0 when any input is
            // missing or no match is found. For example, with children A(a1, a2) and B(b1) and
            // stored item id "b1", leaves a1, a2, b1 are counted 1, 2, 3, so the rank is 3.
            int rank = 0;
            if (condition == null || condition.Children == null || conditionItems == null)
            {
                return rank;
            }
            // The condition's own id selects which "type" element inside the detail XML to read. A
            // missing or empty id yields 0.
            string id = (string)condition.Element.Attribute("id");
            if (string.IsNullOrEmpty(id))
            {
                return rank;
            }
            // Elements("type") is taken across every matching "items" element, and only the first
            // "type" with the same id is used.
            XElement conditionItem = conditionItems.Elements("type").Where(c => (string)c.Attribute("id") == id).FirstOrDefault();
            if (conditionItem == null)
            {
                return rank;
            }
            // Only the first "item" descendant is ranked, even if the stored type lists several.
            XElement item = conditionItem.Descendants("item").FirstOrDefault();
            if (item == null)
            {
                return rank;
            }
            var leafCount = 0;
            // leafCount keeps counting even when no match is found, so it is copied into rank only
            // on success; otherwise 0 is returned.
            if (checkChildrenId(condition.Children, (string)item.Attribute("id"), ref leafCount))
            {
                rank = leafCount;
            }
            return rank;
        }

        /// <summary>
        /// 類題情報内で条件と同じＩＤが見つからないか再帰的に検索
        /// </summary>
        /// <param name="children">検索対処の条件情報</param>
        /// <param name="id">探すＩＤ</param>
        /// <param name="rank">ランク</param>
        /// <returns>見つかったか</returns>
        protected bool checkChildrenId(ObservableCollection<SearchItem> children, string id, ref int rank)
        {

            // A null branch counts no leaves and reports no match.
            if (children == null)
            {
                return false;
            }

            for (int i = 0; i < children.Count; i++)
            {
                // A node with children is not counted itself; the search descends into it, and
                // rank carries on through the ref parameter across levels.
                if (children.ElementAt(i).Children != null && children.ElementAt(i).Children.Count() > 0)
                {
                    if (checkChildrenId(children.ElementAt(i).Children, id, ref rank))
                    {
                        return true;
                    }
                }
                else
                {
                    // Each leaf is counted before it is compared, so a match on the first leaf
                    // gives 1 rather than 0.
                    rank++;
                    if ((string)children.ElementAt(i).Element.Attribute("id") == id)
                    {
                        return true;
                    }
                }
            }
            // When no leaf matches, rank has been increased by every leaf under this branch, which
            // the caller then discards.
            return false;
        }
    }
}
