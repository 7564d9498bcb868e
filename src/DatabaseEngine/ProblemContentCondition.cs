using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
  /// <summary>
  /// Matches a problem by free words found in its question text, its explanation text, or both
  /// joined, as chosen by the condition's flags.
  /// </summary>
  internal class ProblemContentCondition : ISearchCondition
  {
    private ISearchCondition child;
    private EventHandler<CreateTextEventArgs> createText;
    private ProblemReader problemReader;
    private bool isQuestion;
    private bool isExplanation;

    public ProblemContentCondition(XElement condition, EventHandler<CreateTextEventArgs> createText, ProblemReader problemReader)
    {
      this.createText = createText;
      this.problemReader = problemReader;
      // The extract directory is set even when the condition is null, so every instance extracts
      // into the same temp subdirectory.
      this.problemReader.ExtractDataDirectory = Path.Combine(GlobalMethod.CYTETECTempPath, extractDirectoryName);
      if (condition == null)
        return;
      var xattribute1 = condition.Attribute((XName) "isquestion");
      isQuestion = xattribute1 != null && string.Equals(xattribute1.Value, "true");
      var xattribute2 = condition.Attribute((XName) "isexplanation");
      isExplanation = xattribute2 != null && string.Equals(xattribute2.Value, "true");
      // With neither flag set "true" no child is built, and IsMatch then lets every problem
      // through.
      if (!isQuestion && !isExplanation)
        return;
      var xelement1 = condition.Element((XName) "freeword");
      if (xelement1 == null)
        return;
      child = new TextAndCondition(TextSearchTool.SplitByWord(xelement1.Value));
    }

    /// <summary>
    /// A missing child, text callback or path attribute counts as a match, so an unusable condition
    /// never filters problems out.
    /// </summary>
    public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
    {
      if (child == null)
        return true;
      if (createText == null)
        return true;
      if (attributes == null)
        return true;
      var xattribute1 = attributes.FirstOrDefault(attr => attr.Name.ToString().Equals("idxbasepath"));
      if (xattribute1 == null)
        return true;
      var xattribute2 = attributes.FirstOrDefault(attr => attr.Name.ToString().Equals("idxpath"));
      if (xattribute2 == null)
        return true;
      var xattribute3 = attributes.FirstOrDefault(attr => attr.Name.ToString().Equals("filepath"));
      if (xattribute3 == null)
        return true;
      problemReader.IdxBasePath = xattribute1.Value;
      problemReader.PathName = xattribute2.Value;
      problemReader.FileName = xattribute3.Value;
      // Extraction has to run before QuestionFilePath is read, since that path comes from the
      // extracted files.
      problemReader.Extract();
      var e = new CreateTextEventArgs();
      e.QuestionDataPath = problemReader.QuestionFilePath;
      // An empty question path means nothing could be extracted; the problem is rejected and
      // DeleteExtractedFiles is not called on this path.
      if (string.IsNullOrEmpty(e.QuestionDataPath))
        return false;
      // The handler fills QuestionText and ExplanationText in the event args from the extracted
      // question data.
      createText(this, e);
      var xattrList = new List<XAttribute>();
      xattrList.Add(new XAttribute((XName) "source", (object) getProblemText(e)));
      var flag = child.IsMatch(xattrList, elements);
      // Extracted files are removed only after the child has searched the text, since the text is
      // built from them.
      problemReader.DeleteExtractedFiles();
      return flag;
    }

    private string getProblemText(CreateTextEventArgs e)
    {
      var empty = string.Empty;
      if (e == null)
        return empty;
      if (isQuestion)
      {
        // When both are searched the texts are joined with a newline, so a word never straddles
        // question and explanation.
        if (isExplanation)
          empty = e.QuestionText + "\n" + e.ExplanationText;
        else
          empty = e.QuestionText;
      }
      else if (isExplanation)
        empty = e.ExplanationText;
      return empty;
    }

    private static string extractDirectoryName = "TextSearch";
  }
}
