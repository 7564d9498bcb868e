/*
 * Orders ProblemInfo objects for sorting by title, by a numeric sort condition at a chosen index,
 * or by whether history exists. It then flips the order for descending and breaks ties by
 * SearchIndex.
 */
using System;
using System.Collections.Generic;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// Sortメソッドを利用する時の条件指定用
    /// </summary>
    class ProblemInfoSorter : IComparer<ProblemInfo>, System.Collections.IComparer
    {
        #region enum

        //昇順･降順どちらに並び替えるか
        public enum SortDirection
        {
            Descending = -1,//比較時に-1倍する
            Ascending = 1//比較時に１倍なので比較文と同じ結果
        }

        //指定属性(Filed名→XMLの属性を見る事)
        public enum SortType
        {
            Title = 0,//タイトル
            Component = 1,//年次･分野等属性
            History = 2//履歴情報
        }

        #endregion

        #region プロパティ

        //並び替える方向
        public SortDirection Direction { get; set; }

        //並び替え対象属性
        //Componentの場合はIndex番目の項目を参照
        public SortType Type { get; set; }

        //Componentの場合はIndex番目の項目を参照
        public int Index { get; set; }

        #endregion

        #region 初期化

        public ProblemInfoSorter(SortType type, SortDirection direction, int index = 0)
        {
            this.Type = type;
            this.Direction = direction;
            this.Index = index;
        }

        #endregion

        #region パブリック メソッド

        /// <summary>
        /// Both the generic and non-generic Compare end here, and the result sign follows the usual
        /// comparer rule: negative puts x first.
        /// </summary>
        public int Compare(ProblemInfo x, ProblemInfo y)
        {
            try
            {
                int result = 0;

                //比較対象属性に応じて比較する
                switch (this.Type)
                {
                    case SortType.Title:
                        result = string.Compare(x.Title, y.Title, StringComparison.Ordinal);
                        break;
                    case SortType.Component:
                        if (x.ForSortConditions[this.Index] == y.ForSortConditions[Index])
                        {
                            result = 0;
                        }
                        else if (x.ForSortConditions[this.Index] == 0)
                        {
                            // A zero condition counts as having no value and goes after any
                            // nonzero one before the direction is applied. It therefore sorts last
                            // ascending but first descending: x=0, y=3 gives 1, then -1 when
                            // descending.
                            result = 1;
                        }
                        else if (y.ForSortConditions[this.Index] == 0)
                        {
                            result = -1;
                        }
                        else
                        {
                            //VisualStudioの表記法に準拠して1つずつに分ける
                            result = x.ForSortConditions[this.Index];
                            result = result.CompareTo(y.ForSortConditions[this.Index]);
                        }
                        break;
                    case SortType.History:
                        // Booleans compare false before true, so ascending puts problems without
                        // history first.
                        result = x.History.HasHistory.CompareTo(y.History.HasHistory);
                        break;
                }

                //取得した値を属性値の指定に応じて1倍、-1倍
                result *= (int)Direction;

                //ここで同率のデータを並び替え時も同順に置いておく処理を行う
                //全く同じデータはない
                //(表で見えてる情報全く同じでも絞込IDの順番が違う事はよくある)
                if (result == 0)
                {
                    // The SearchIndex tie-break comes after the direction multiply, so tied rows
                    // keep ascending SearchIndex order in both directions.
                    result = x.SearchIndex;
                    result = result.CompareTo(y.SearchIndex);
                }
                return result;
            }
            catch(Exception)
            {
                // Any exception, such as an Index past the end of ForSortConditions or a null
                // argument, becomes 0, so the pair counts as equal.
                return 0;
            }
        }

        public int Compare(object x, object y)
        {
            var pix = x as ProblemInfo;
            var piy = y as ProblemInfo;

            if (pix != null && piy != null)
            {
                return this.Compare(pix, piy);
            }

            // Arguments that are not both ProblemInfo compare as equal.
            return 0;
        }

        #endregion
    }
}
