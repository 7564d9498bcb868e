/*
 * Builds problem XML from tab-separated problem lines for one target database. Both constructors
 * load the target's template from TEMP/<target ID>.xml and wrap its search_info.xml in a
 * TypeIdFinder. They also read an optional per-CD-ROM table that rewrites the type IDs in a line's
 * first column. With the file constructor, Convert turns every line of the problem file into a
 * <problem> through ProblemXMLCreator and saves them under one <problems> root. With the
 * single-line constructor, GetProblemInfo converts just that line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;
using System.Xml.Serialization;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML
{
    /// <summary>
    /// 問題文データからproblem_info.xmlを作成クラス
    /// </summary>
    class ProblemInfoConverter
    {
		/// <summary>
		/// This value goes to ProblemXMLCreator.CreateXML, where true builds the full
		/// &lt;problem&gt; element and false or null go through ProblemXMLFactory. Only the
		/// single-line constructor changes it.
		/// </summary>
		private bool? createType = true;
		private XElement template = null;
		private string searchInfoPath = null;
		private TypeIdFinder finder = null;
        /// <summary>
        /// Maps a source type ID to the IDs that replace it. It is null when the CD-ROM has no
        /// conversion file, and lines are then used unchanged.
        /// </summary>
        private Dictionary<string, List<string>> convertDictionary = null;
        private Encoding convertEncoding = null;
        private Target target;

		private string mzFilePath
		{
            get;
            set;
		}

		private string mzLine
		{
            get;
            set;
        }

		private string problemInfoPath
		{
            get;
            set;
        }

        private Encoding shift_jisEncoding = Encoding.GetEncoding("shift_jis");

		private Exception notFoundFileError = new Exception("必要なファイルが見つかりませんでした。");
        private Exception notFoundTargetError = new Exception("対象データベースが見つかりませんでした。");

        /// <summary>
        /// 問題文データからproblem_info.xmlを作成する
        /// </summary>
        /// <param name="cdromID">CD-ROMのID</param>
        /// <param name="target">変換先のデータベース</param>
        /// <param name="mzPath">問題文のファイルパス</param>
        /// <param name="encoding">問題文のエンコーディング</param>
		public ProblemInfoConverter(string cdromID, Target target, string mzPath,Encoding encoding )
		{
			// A null encoding falls back to Shift_JIS. It is stored before getConvertTable runs,
			// because that method reads the table file with it.
			if (encoding == null)
			{
                encoding = shift_jisEncoding;
			}
			convertEncoding = encoding;
            this.target = target;
            // This constructor throws on a missing target or file, so any object it returns has
            // its template, finder and output path set.
            if ( this.target == null)
            {
                throw notFoundTargetError;
            }
			mzFilePath = mzPath;

			string templatePath = Path.Combine(GlobalMethod.CYTETECConverterPath,"TEMP",this.target.ID + ".xml");
			if (!File.Exists(templatePath))
			{
				throw notFoundFileError;
			}
			XDocument doc = XDocument.Load(templatePath);
			template = doc == null ? null : doc.Root;

			searchInfoPath = Path.Combine(GlobalMethod.CYTETECDataPath,this.target.Directory, "search_info.xml");
			if (!File.Exists(searchInfoPath))
			{
				throw notFoundFileError;
			}


			finder = new TypeIdFinder(searchInfoPath);

            // The single-line constructor never sets this path or mzFilePath, so Convert returns
            // false for objects it builds.
            problemInfoPath = Path.Combine(GlobalMethod.CYTETECTempPath, "UDB", "problem_info.xml");
		    convertDictionary = getConvertTable(cdromID);

		}

        /// <summary>
        /// This constructor never throws. It stops early and leaves the later fields null, and
        /// GetProblemInfo then returns null. The conversion table is read before the file checks,
        /// so it loads whenever a target is given.
        /// </summary>
        public ProblemInfoConverter(string cdromID, Target target, string mzLine, bool? createType ) {
            convertEncoding = shift_jisEncoding;
            this.createType = createType;
            this.target = target;

            if (this.target == null) {
                return;
            }
            convertDictionary = getConvertTable(cdromID);

            string templatePath = Path.Combine(GlobalMethod.CYTETECConverterPath, "TEMP", this.target.ID + ".xml");
            if (!File.Exists(templatePath)) {
                return;
            }
            XDocument doc = XDocument.Load(templatePath);
            template = doc == null ? null : doc.Root;

            searchInfoPath = Path.Combine(GlobalMethod.CYTETECDataPath, this.target.Directory, "search_info.xml");
            if (!File.Exists(searchInfoPath)) {
                return;
            }

            finder = new TypeIdFinder(searchInfoPath);

            this.mzLine = mzLine;
        }

        /// <summary>
        /// 問題文データからproblem_info.xmlを作成する
        /// </summary>
        /// <returns>成功した場合は true、失敗した場合は false</returns>
		public bool Convert()
		{
			if (template == null || mzFilePath == null || finder == null || problemInfoPath == null)
			{
				return false;
			}

            var problemInfoList = new LinkedList<XElement>();


            using (StreamReader mzReader = new StreamReader(mzFilePath, convertEncoding)) {
                try {
                    string line = null;
                    while ((line = mzReader.ReadLine()) != null) {
                        // Lines starting with "//" are comments and are skipped. A line of one
                        // character or less passes the check without reaching Substring, and an
                        // empty line then produces no problem.
                        if (line.Length <= 1 || !line.Substring(0, 2).Equals("//")) {
                            XElement problem = createProblemInfo(line);
                            if (problem != null) {
                                problemInfoList.AddLast(problem);
                            }
                        }
                    }
                } catch {
                    return false;
                }
            }

            foreach (XElement problem in problemInfoList) {
                problem.SetAttributeValue("idxpath", target.Directory);
            }

            XDocument doc = new XDocument(
                new XElement("problems", problemInfoList)
                                );

            try {
                // FileVersion is null when search_info.xml has no fileversion attribute, and
                // SetAttributeValue with null leaves the root without that attribute.
                doc.Root.SetAttributeValue("fileversion", finder.FileVersion);

                doc.Root.SetAttributeValue("id", target.ID);
                doc.Root.SetAttributeValue("name", target.Name);

                GlobalMethod.SaveXDocument(doc, problemInfoPath);
            } catch {
                return false;
            }
            return true;
        }

        public XElement GetProblemInfo() {

            // A blank line with a loaded condition gives a copy of the condition root that keeps
            // its attributes but none of its child nodes. finder.Condition itself is left
            // untouched.
            if (string.IsNullOrWhiteSpace(mzLine) && finder != null && finder.Condition != null) {
                //history.jgiに対応のため
                XElement problemInfo = new XElement(finder.Condition);
                problemInfo.RemoveNodes();
                return problemInfo;
            }

            if (template == null || string.IsNullOrWhiteSpace(mzLine) || finder == null ) {
                return null;
            }
            return createProblemInfo(mzLine);
        }

		private XElement createProblemInfo(string line)
		{
            if (string.IsNullOrEmpty(line)) {
                return null;
            }
			// Lines starting with "//" skip the rewrite here but still reach ProblemXMLCreator.
			if (convertDictionary != null && !line.StartsWith("//"))
			{
				string[] column = line.Split(new char[] { '\t' });
				string typeID = column.ElementAtOrDefault(0);
				if (!string.IsNullOrWhiteSpace(typeID))
				{
					// Example: with A→[X,Y] and B→[Y,Z], the first column "A;B" becomes "X;Y;Z;"
					// and the rest of the line, from its first tab, is kept. Union drops the
					// repeated Y. IDs with no table entry add nothing, and the trailing ";" later
					// yields an empty item ID, which ItemXMLCreator drops.
					string[] ids = typeID.Split(new char[] { ';' });
					var newTypeID = new List<string>();
					string changedValue = string.Empty;
					foreach (string id in ids)
					{
						List<string> typeIdList;
						if (convertDictionary.TryGetValue(id, out typeIdList))
						{
							newTypeID = newTypeID.Union(typeIdList).ToList();
						}
					}
					foreach (var item in newTypeID)
					{
						changedValue = changedValue + item + ";";
					}
					// Only the first column is replaced; the same text in a later column stays.
					line = changedValue + line.Substring(typeID.Length);
				}
			}

			ProblemXMLCreator creator = new ProblemXMLCreator();
			creator.Template = template;
			creator.IdFinder = finder;
			creator.Text = line;
            return creator.CreateXML(createType);
		}


        private Dictionary<string, List<string>> getConvertTable(string cdRomId) {
            // Reads CHG/<CD-ROM ID>.txt. Each non-comment line holds source IDs in its first
            // column and replacement IDs in its second, and both are split on comma, semicolon or
            // space.
            string convertFilePath = Path.Combine(GlobalMethod.CYTETECConverterPath, "CHG",cdRomId + ".txt");
            if ( File.Exists(convertFilePath) ) {
                Dictionary<string, List<string>> dictionaryConvert = new Dictionary<string, List<string>>();

                string[] lines = File.ReadAllLines(convertFilePath, convertEncoding);
                foreach (string line in lines) {
                    if (!line.StartsWith("//")) {
                        string[] column = line.Split(new char[] { '\t' });
                        string type = column.ElementAtOrDefault(0);
                        string changedItem = column.ElementAtOrDefault(1);

                        if (!string.IsNullOrWhiteSpace(type) && !string.IsNullOrWhiteSpace(changedItem)) {
                            List<string> ChangedTypeItems = changedItem.Split(seperator).ToList();
                            foreach (string item in type.Split(seperator)) {
                                if (!string.IsNullOrWhiteSpace(item)) {
                                    if (dictionaryConvert.ContainsKey(item)) {

                                        // A source ID listed on several lines collects all its
                                        // replacements. For example, "A\tX" followed by "A,B\tY"
                                        // gives A→[X,Y] and B→[Y].
                                        dictionaryConvert[item] = dictionaryConvert[item].Union(ChangedTypeItems).ToList();
                                    }
                                    else {
                                        dictionaryConvert.Add(item, ChangedTypeItems);
                                    }
                                }
                            }
                        }
                    }
                }
                return dictionaryConvert;
            }
            return null;
        }

		private readonly char[] seperator = new char[] { ',', ';', ' ' };
	}
}
