/*
 * Passes only when every non-empty group from TextSearchTool.CombineOrCondition matches, with each
 * group wrapped in a ProblemInfoOrCondition; a missing condition element matches everything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    class ProblemInfoAndCondition : ISearchCondition
    {
        private IEnumerable<ISearchCondition> children;

        public ProblemInfoAndCondition(XElement condition, ItemIDChanger itemIDChanger, IEnumerable<string> problemInfoStrings)
        {
            if(condition == null)
            {
                return;
            }

            // The query is deferred, so each IsMatch call re-runs CombineOrCondition and builds
            // fresh ProblemInfoOrCondition objects. Any() on a string drops empty ones.
            children = TextSearchTool.CombineOrCondition(problemInfoStrings)
                .Where(problemInfoString => problemInfoString.Any())
                .Select(problemInfoString => new ProblemInfoOrCondition(condition, itemIDChanger, problemInfoString));
        }

        public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
        {
            // A null condition element leaves children unset and everything matches. An empty
            // group list also passes, since All is true on an empty sequence.
            if(children == null)
            {
                return true;
            }
            return children.All(condition => condition.IsMatch(attributes, elements));
        }
    }
}
