/*
 * Holds one tab-separated problem line and returns its fields by zero-based column number, given
 * either as an int or as a numeric string. Any out-of-range or unparsable index reads as null
 * instead of throwing.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML
{
    /// <summary>
    /// 問題文のData
    /// </summary>
    class MZColumn
    {
		private string text;
		private string[] column;

		/// <summary>
		/// MZColumnのコンストラクタ
		/// </summary>
		public MZColumn()
		{
		}

		/// <summary>
		/// 問題文
		/// </summary>
        public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				// The fields are split again on every set, so "a\tb\tc" gives Count 3, this["1"]
				// gives "b", and this["3"] or this["x"] gives null.
				column = text == null ? null : text.Split(new char[] { '\t' });
			}
		}


		/// <summary>
		/// 列番号から問題文を取得する
		/// </summary>
		/// <param name="index">列番号</param>
		/// <returns>問題文。取得できなかった場合はnull</returns>
		public string this[string index]
		{
			get
			{
				if ( column == null)
				{
					return null;
				}
				int num;
				if ( int.TryParse(index, out num) && 0 <= num && num < column.Length)
				{
					return column[num];
				}
				return null;
			}
		}
		/// <summary>
		/// 列番号から問題文を取得する
		/// </summary>
		/// <param name="index">列番号</param>
		/// <returns>問題文。取得できなかった場合はnull</returns>
		public string this[int index]
		{
			get
			{
				if (column == null)
				{
					return null;
				}
				if (0 <= index && index < column.Length)
				{
					return column[index];
				}
				return null;
			}
		}
		/// <summary>
		/// 問題文の列の数(取得できない場合-1)
		/// </summary>
		public int Count
		{
			get
			{
				if (column == null)
				{
					// Count is -1 only while Text is null. An empty Text splits into one empty
					// field, so Count is 1.
					return -1;
				}
				return column.Length;
			}
		}
	}
}
