using System.Collections.Generic;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
	/// <summary>
	/// One search condition tested against a problem's attributes and child elements.
	/// </summary>
	interface ISearchCondition
	{
		bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements);
	}

	/// <summary>
	/// Extended condition. The out array carries a match flag for each small problem (null when
	/// the problem has none or the condition sets none), alongside a search type.
	/// </summary>
	public interface ISearchConditionEx
	{
		bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements, out bool[] smallProblemMatchInfo);
		string SearchType { get; }
	}
}
