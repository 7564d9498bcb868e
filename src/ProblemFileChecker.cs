/*
 * Checks whether the file referenced by a problem element exists, but only when a marker text file
 * sits next to the executable. Otherwise no reader is created and every check reports true. The
 * reader extracts data into its own temp directory, which Dispose tries to delete before disposing
 * the reader.
 */
using System;
using System.Xml.Linq;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	internal class ProblemFileChecker : IDisposable
	{
		private Dorlania.CYTETEC.PrintCreator.Search.DataReader.ProblemReader reader;
		
		private const string extractDirectoryName = "ProblemFileChecker";
		private const string problemCheckModeFileName = "問題データ検索チェック.txt";
		public ProblemFileChecker()
		{
			// 一時的なIO負荷UP（パフォーマンスの懸念あり）処理のため、パフォーマンスが必要な場面では通常OFF
			string checkModeFile = Path.Combine(GlobalMethod.CYTETECExePath, problemCheckModeFileName);
			if (File.Exists(checkModeFile))
			{			
				this.reader = new CYTETEC.PrintCreator.Search.DataReader.ProblemReader();
				this.reader.ExtractDataDirectory = Path.Combine(GlobalMethod.CYTETECTempPath, extractDirectoryName);
			}
		}
		
		public bool ExistsFile(XElement problemElement)
		{
			if (this.reader == null)
			{
				return true;
			}
			if (problemElement == null)
				return false;
			
			// These three attributes locate the file; a missing attribute becomes null on the
			// reader.
			this.reader.IdxBasePath = (string)problemElement.Attribute("idxbasepath");
			this.reader.PathName = (string)problemElement.Attribute("idxpath");
			this.reader.FileName = (string)problemElement.Attribute("filepath");
			
			return this.reader.ExistsFile;
		}
		
		public void Dispose()
		{
			if (this.reader != null)
			{
				if (this.reader.ExtractDataDirectory != null)
				{
					try
					{
						// Deletion errors are swallowed so the reader is still disposed.
						Directory.Delete(this.reader.ExtractDataDirectory);
					}
					catch
					{
					}
				}
				this.reader.Dispose();
			}
		}
	}
}
