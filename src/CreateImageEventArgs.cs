/*
 * Event data holding a question data path, two image paths, an image width, three visibility flags
 * and a boolean selection array for small problems.
 */
using System;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	public class CreateImageEventArgs : EventArgs
	{
		#region プロパティ

		public string QuestionDataPath { get; set; }
		public string QuestionImagePath { get; set; }
		public string ExplanationImagePath { get; set; }
		public int ImageWidth { get; set; }
		public bool QuestionVisible { get; set; }
		public bool AnswerVisible { get; set; }
		public bool ExplanationVisible { get; set; }
		public bool[] SmallProblemSelection { get; set; }

		#endregion
	}
}
