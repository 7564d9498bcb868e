/*
 * Holds group entries in display order and offers lookup by ID, the 1-based position used as a
 * book's GroupNo, and removal of groups that nothing references.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// データベースの系統グループを格納するコレクション
    /// </summary>
    public class TargetGroupCollection : ObservableCollection<TargetGroup>
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public TargetGroupCollection()
        {
            
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public TargetGroupCollection(IEnumerable<TargetGroup> collection) : base(collection) { }

        /// <summary>
        /// 初期化
        /// </summary>
        public TargetGroupCollection(List<TargetGroup> collection) : base(collection) { }

        /// <summary>
        /// データベース系統のリストを作成する
        /// </summary>
        /// <param name="searchData">DBの検索情報が格納された要素</param>
        /// <param name="dataDirectory">DBデータファイルのディレクトリ</param>
        /// <returns></returns>
        public static TargetGroupCollection CreateTargetGroupCollection(XElement searchData, string dataDirectory, string groupsName, string groupName)
        {
            var result = new TargetGroupCollection();

            // A missing list element gives an empty collection, and elements that fail
            // TargetGroup.Init are left out.
            XElement? targetGroups = searchData.Element(groupsName);
            if (targetGroups == null)
            {
                return result;
            }

            IEnumerable<XElement> groupElements = targetGroups.Elements(groupName);
            foreach (var groupElement in groupElements)
            {
                var targetGroup = new TargetGroup();

                if (targetGroup.Init(groupElement, dataDirectory, groupName))
                {
                    result.Add(targetGroup);
                }
            }

            return result;
        }

        /// <summary>
        /// 系統のIDを元にデータベース系統を取得
        /// </summary>
        /// <param name="id">系統ID</param>
        /// <returns></returns>
        public TargetGroup? GetTargetGroupFromID(string id)
        {           
            // Returns the first group whose ID matches, or null when none does.
            foreach (TargetGroup group in this)
            {
                if (group.ID == id)
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// 系統のIDを元に系統のListBoxでの位置を取得
        /// </summary>
        /// <param name="id">系統ID</param>
        /// <returns></returns>
        public int GetTargetGroupNoFromID(string id)
        {
            // Positions count from 1, and 0 means not found. For example, in [all, P1, P2] the ID
            // of P1 gives 2.
            int index = 1;
            foreach (TargetGroup group in this)
            {
                if (group.ID == id)
                {
                    return index;
                }
                index++;
            }
            return 0;
        }

        /// <summary>
        /// コレクションを調整する
        /// </summary>
        /// <param name="existTargetGroupIDCollection"></param>
        public void Adjust(List<string> existTargetGroupIDCollection)
        {
            // 存在しない系統があれば削除する
            foreach (TargetGroup group in this.ToList())
            {
                // The loop runs over a ToList snapshot because removing items while enumerating
                // the collection itself would throw. Find returns null when no listed string
                // equals the group's ID, so only listed groups are kept. An 'all' entry with an
                // empty ID would be removed, and SearchTarget inserts those entries only after
                // calling this.
                if (existTargetGroupIDCollection.Find(id => id == group.ID) == null)
                {
                    this.Remove(group);
                }
            }
        }
    }
}
