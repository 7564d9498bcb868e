/*
 * Event data that pairs a question data path with its question text and explanation text.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	public class CreateTextEventArgs : EventArgs
	{
		#region プロパティ

		public string QuestionDataPath { get; set; }
		public string QuestionText { get; set; }
		public string ExplanationText { get; set; }

		#endregion
	}
}
