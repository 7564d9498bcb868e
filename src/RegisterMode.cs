/*
 * Lists three register modes; with no access modifier, the enum is internal to its assembly.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
	enum RegisterMode
	{
		RegisterAs,
		Register,
		Change,
	}
}
