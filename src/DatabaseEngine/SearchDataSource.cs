/*
 * Streams problem elements out of data sources listed as children of a root XElement, each opened
 * through a SearchDataSourceXmlReader. SetProblemCount is meant to run first: it reads every
 * source fully and counts the problems that SearchEngineTool.IsAvailableProblem accepts, and that
 * count drives the progress percentages. GetEnumerator then reads the sources again lazily. It
 * yields every problem element, without the availability filter, tagged with its source's
 * idxbasepath and udb values. While enumerating it reports progress on the BackgroundWorker and
 * stops early when cancellation is pending.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    internal class SearchDataSource : ISearchData
    {
        private BackgroundWorker worker;
        private XElement data;
        /// <summary>
        /// Stays zero until SetProblemCount runs, and zero turns off all progress reporting during
        /// enumeration.
        /// </summary>
        private int problemCount;

        public SearchDataSource(XElement data, BackgroundWorker worker)
        {
            this.data = data;
            this.worker = worker;
        }

        public int ProblemCount => this.problemCount;

        public void SetProblemCount()
        {
            var availableCount = 0;
            if (this.data == null)
            {
                // A null data root counts as no problems.
                this.problemCount = 0;
            }
            else
            {
                foreach (var element in this.data.Elements())
                {
                    // Each source's reader is disposed before the next source is opened.
                    using (var dataSourceXmlReader = new SearchDataSourceXmlReader(element))
                    {
                        var reader = dataSourceXmlReader.Reader;
                        if (reader != null)
                        {
                            reader.MoveToContent();
                            // ReadFrom already moves past a problem, so only other nodes are Read.
                            while (!reader.EOF)
                                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("problem"))
                                {
                                    if (XNode.ReadFrom(reader) is XElement problem &&
                                        SearchEngineTool.IsAvailableProblem(problem))
                                        ++availableCount;
                                }
                                else
                                    reader.Read();
                        }
                    }
                }

                // The field is only assigned after all sources are scanned, so a partial count is
                // never stored.
                this.problemCount = availableCount;
            }
        }

        public IEnumerator<XElement> GetEnumerator()
        {
            var count = 0;
            // The interval is computed before the null check, from whatever count SetProblemCount
            // left.
            var reportProcessInterval = SearchEngineTool.GetReportProcessInterval(this.problemCount);
            var reportProcessCount = 0;
            if (this.data == null)
                yield break;
            foreach (var element in this.data.Elements())
                using (var dataSourceXmlReader = new SearchDataSourceXmlReader(element))
                {
                    var reader = dataSourceXmlReader.Reader;
                    if (reader != null)
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            // Cancellation is checked on every node; the enumeration then just
                            // ends, without the final 100% report.
                            if (this.worker != null && this.worker.CancellationPending)
                                yield break;
                            if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("problem"))
                            {
                                if (this.worker != null && this.problemCount > 0)
                                {
                                    // For example, the 50th problem of 200 gives 25.0. Enumeration
                                    // also yields problems IsAvailableProblem rejected, so count
                                    // can pass problemCount, and Math.Min keeps the value at 100.
                                    var percentProgress =
                                        Math.Min(100.0 * ++count / this.problemCount,
                                            100.0);
                                    // Progress is reported once per interval problems, and
                                    // Thread.Sleep(1) briefly yields the thread after each report.
                                    if (++reportProcessCount >= reportProcessInterval)
                                    {
                                        this.worker.ReportProgress((int)percentProgress, percentProgress);
                                        reportProcessCount = 0;
                                        Thread.Sleep(1);
                                    }
                                }

                                // ReadFrom moves the reader past the element, so the loop goes on
                                // from the node after this problem without a Read.
                                var problemNode = XNode.ReadFrom(reader) as XElement;
                                var idxBasePathAttr = element.Attribute("idxbasepath");
                                if (idxBasePathAttr != null)
                                    problemNode.SetAttributeValue("idxbasepath", idxBasePathAttr.Value);
                                var udbAttr = element.Attribute("udb");
                                if (udbAttr != null)
                                    problemNode.SetAttributeValue("udb", udbAttr.Value);
                                else
                                    problemNode.SetAttributeValue("udb", null);
                                yield return problemNode;
                            }
                            else
                                reader.Read();
                        }
                    }
                }

            // The closing 100% report is sent only after all sources are read, and only when a
            // worker exists and the count is positive.
            if (this.worker != null && this.problemCount > 0)
            {
                this.worker.ReportProgress(100, 100.0);
                Thread.Sleep(1);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
