/*
 * Search data is enumerated as XML elements and carries a problem count.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
	interface ISearchData : IEnumerable<XElement>
	{
		int ProblemCount { get; }
		void SetProblemCount();
	}
}
