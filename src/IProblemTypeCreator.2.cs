namespace Dorlania.CYTETEC.PrintCreator.Search
{
	/// <summary>
	/// Supplies the problem type and its number and sub-number as strings.
	/// </summary>
	internal interface IProblemTypeCreator
	{
		string ProblemType { get; }
		string Number { get; }
		string SubNumber { get; }

	}
}
