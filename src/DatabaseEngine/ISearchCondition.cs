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
	/// Extended condition. The array argument carries a match flag for each small problem,
	/// alongside a search type.
	/// </summary>
	public interface ISearchConditionEx
	{
		bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements, bool[] smallProblemMatchInfo);
		string SearchType { get; }
	}
}
