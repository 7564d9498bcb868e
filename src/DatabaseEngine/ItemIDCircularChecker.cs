/*
 * Scans every lookup table of an ItemIDChanger for item ids that ItemIDChangerCircularCheckHelper
 * reports as circular. The ids from all tables are gathered first and then listed in one error
 * message box. The caller gets true in that case so that it can stop the search.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// ItemIDChanger の除外指定が循環していないかを調べます。
    /// </summary>
    internal class ItemIDCircularChecker
    {
        private ItemIDChanger changer;

        public ItemIDCircularChecker(ItemIDChanger changer)
        {
            this.changer = changer;
        }

        /// <summary>
        /// 除外指定が循環しているかどうかを調べ、循環している場合はメッセージを表示します。
        /// </summary>
        /// <returns>循環している場合は true</returns>
        public bool CheckIsCircular()
        {
            var circularIDs = new List<string>();
            foreach (var table in changer.Tables)
            {
                // A fresh helper per table means each table's keys are checked only against that
                // same table's entries.
                var helper = new ItemIDChangerCircularCheckHelper(table);
                // An id flagged in several tables is added once per table, so it can appear more
                // than once in the message.
                circularIDs.AddRange(table.Keys.Where(itemID => helper.ReturnsItemID(itemID, null)));
            }
            if (!circularIDs.Any())
            {
                return false;
            }
            showCircularMessage(circularIDs);
            return true;
        }

        private static void showCircularMessage(IEnumerable<string> circularIDs)
        {
            // The ids are joined with the Japanese list comma, so ids A and B are shown as "A、B".
            MessageBoxEx.Show(string.Format("除外指定が循環しているため検索できません。\n（ID：{0}）",
                string.Join("、", circularIDs)), MessageBoxImage.Hand);
        }
    }
}
