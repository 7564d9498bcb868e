/*
 * Holds fixed attribute values rather than attribute names, including class values such as
 * component, and/or joins, one-way and two-way settings and modes. The match flags true, false and
 * null are lower-case text, not bool, so they must be compared as strings.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
	public static class XmlAttributeValue
	{
		public const string Content = "content";
		public const string Source = "source";
		public const string Component = "component";
		public const string Option = "option";
		public const string Target = "target";

		/// <summary>取得成功時の一致フラグ</summary>
		public const string True = "true";
		/// <summary>取得失敗時の一致フラグ</summary>
		public const string False = "false";
		/// <summary>サーチ中断時の一致フラグ</summary>
		public const string Null = "null";

		public const string And = "and";
		public const string Or = "or";

		public const string OneWay = "oneway";
		public const string TwoWay = "twoway";

		public const string Auto = "auto";
		public const string Normal = "normal";

		public const string Number = "number";
		public const string FileName = "filename";

		public const string Source3 = "出典3";	// マスタに依存して動くため、使用に関しては慎重である必要有
	}
}
