/*
 * Filters problems by free words found in their question text, their explanation text or both. The
 * constructor reads which texts to search and the free word, and builds a TextAndCondition child
 * only when both are given. IsMatch copies a record's index paths onto the shared ProblemReader
 * and extracts the problem into a temp subdirectory. It then raises createText so a handler can
 * fill in the texts, matches the chosen text against the child, and deletes the extracted files.
 * Missing settings or missing record attributes make every record match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Dorlania.CYTETEC.PrintCreator.Search.DataReader;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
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
      // The extract directory is set before the null check, so the reader is configured even when
      // there is no condition.
      this.problemReader.ExtractDataDirectory = Path.Combine(GlobalMethod.CYTETECTempPath, extractDirectoryName);
      if (condition == null)
        return;
      var isQuestionAttr = condition.Attribute("isquestion");
      // The comparison is exact and case-sensitive, so "True" or "TRUE" leaves the flag false.
      isQuestion = isQuestionAttr != null && string.Equals(isQuestionAttr.Value, "true");
      var isExplanationAttr = condition.Attribute("isexplanation");
      isExplanation = isExplanationAttr != null && string.Equals(isExplanationAttr.Value, "true");
      // With neither flag set, child stays null and IsMatch accepts every record.
      if (!isQuestion && !isExplanation)
        return;
      var freeWord = condition.Element("freeword");
      if (freeWord == null)
        return;
      child = new TextAndCondition(TextSearchTool.SplitByWord(freeWord.Value));
    }

    public bool IsMatch(IEnumerable<XAttribute> attributes, IEnumerable<XElement> elements)
    {
      if (child == null)
        return true;
      if (createText == null)
        return true;
      if (attributes == null)
        return true;
      var idxBasePathAttr = attributes.FirstOrDefault(attr => attr.Name.ToString().Equals("idxbasepath"));
      if (idxBasePathAttr == null)
        return true;
      var idxPathAttr = attributes.FirstOrDefault(attr => attr.Name.ToString().Equals("idxpath"));
      if (idxPathAttr == null)
        return true;
      var filePathAttr = attributes.FirstOrDefault(attr => attr.Name.ToString().Equals("filepath"));
      if (filePathAttr == null)
        return true;
      problemReader.IdxBasePath = idxBasePathAttr.Value;
      problemReader.PathName = idxPathAttr.Value;
      problemReader.FileName = filePathAttr.Value;
      // Extract needs all three paths assigned first, and QuestionFilePath is only read after it
      // runs.
      problemReader.Extract();
      var e = new CreateTextEventArgs();
      e.QuestionDataPath = problemReader.QuestionFilePath;
      // An empty question path rejects the record before the handler is raised and before anything
      // is deleted.
      if (string.IsNullOrEmpty(e.QuestionDataPath))
        return false;
      // The handler is expected to fill QuestionText and ExplanationText on e, which
      // getProblemText then reads.
      createText(this, e);
      var sourceAttributes = new List<XAttribute>();
      // The text is wrapped as a "source" attribute, the same form ProblemTitleCondition passes to
      // its child.
      sourceAttributes.Add(new XAttribute("source", getProblemText(e)));
      var matched = child.IsMatch(sourceAttributes, elements);
      problemReader.DeleteExtractedFiles();
      return matched;
    }

    private string getProblemText(CreateTextEventArgs e)
    {
      var text = string.Empty;
      if (e == null)
        return text;
      if (isQuestion)
      {
        // With both flags set the texts are joined with a newline, so "Q" and "E" become "Q\nE".
        if (isExplanation)
          text = e.QuestionText + "\n" + e.ExplanationText;
        else
          text = e.QuestionText;
      }
      else if (isExplanation)
        text = e.ExplanationText;
      return text;
    }

    private static string extractDirectoryName = "TextSearch";
  }
}
