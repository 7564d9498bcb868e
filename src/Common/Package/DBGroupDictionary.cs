using System.Collections.Generic;

namespace Dorlania.CYTETEC.Common.Package
{
    /// <summary>
    /// DBごとに、そのDBに含まれる全てのcode (パッケージID) のグループを持つ
    /// </summary>
    public class DBGroupDictionary : List<HashSet<string>>
    {
        /// <summary>
        /// 一つのDBのcodeのグループを追加する
        /// </summary>
        /// <param name="packageIDs">DBに含まれるパッケージID</param>
        public void Add(IEnumerable<string> packageIDs)
        {
            base.Add(new HashSet<string>(packageIDs));
        }
    }
}
