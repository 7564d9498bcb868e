using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// 検索ウィンドウにて実行された検索情報を呼び出しウィンドウに渡すためのIF
	/// </summary>
	public interface IConditionSelectInfo
	{
		/// <summary>
		/// タイプが選択状態であるか
		/// </summary>
		/// <param name="className">component</param>
		/// <param name="typeID">subject</param>
		/// <returns>select, noselect, 空文字</returns>
		string IsTypeSelected(string className, string typeID);
		
		/// <summary>
		/// 単元が選択状態であるか
		/// </summary>
		/// <param name="className">component</param>
		/// <param name="typeID">subject</param>
		/// <param name="itemID">unit</param>
		/// <returns>select, noselect, 空文字</returns>
		string IsItemSelected(string className, string typeID, string itemID);
		
		/// <summary>
		/// 小題が選択状態であるか
		/// </summary>
		/// <param name="className">class</param>
		/// <param name="typeID">型ID</param>
		/// <param name="itemID">大題ID</param>
		/// <returns>select, noselect, 空文字</returns>
		string IsSelecterSelected(string className, string typeID, string itemID);
		
		/// <summary>
		/// 数値指定情報を取得する
		/// </summary>
		/// <param name="className">class</param>
		/// <param name="typeID">データベースID</param>
		/// <param name="itemID">項目ID</param>
		/// <returns>value</returns>
		string GetInputBoxValue(string className, string typeID, string itemID);
		
		/// <summary>
		/// フリーワード入力状態情報を取得する
		/// </summary>
		/// <returns>freewordsエレメント</returns>
		XElement GetFreewords();
	}
}
