/*
 * Creates search data, receiving the BackgroundWorker from the caller.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
	interface ISearchDataFactory
	{
		ISearchData Create(System.ComponentModel.BackgroundWorker worker);

	}
}
