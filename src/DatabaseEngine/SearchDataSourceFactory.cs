/*
 * Two factories pass a stored XElement and the caller's BackgroundWorker to a data source: one
 * creates SearchDataSource, the other SearchDataXML. SearchDataXML enumerates copies of the direct
 * children of its data element, reporting progress and stopping when cancellation is requested.
 * SetProblemCount has to run before enumeration, or the count stays zero and no progress is
 * reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Threading;
using System.Data;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// <see cref="ISearchData"/> を生成するクラスです。
    /// </summary>
    internal class SearchDataSourceFactory : ISearchDataFactory
    {
        private XElement data;

        public SearchDataSourceFactory(XElement data)
        {
            this.data = data;
        }

        public ISearchData Create(BackgroundWorker worker)
        {
            return new SearchDataSource(data, worker);
        }
    }

    /// <summary>
    /// <see cref="ISearchData"/> を生成するクラスです。
    /// </summary>
    class SearchDataXMLFactory : ISearchDataFactory
    {
        private XElement data;

        public SearchDataXMLFactory(XElement data)
        {
            this.data = data;
        }

        public ISearchData Create(BackgroundWorker worker)
        {
            return new SearchDataXML(data, worker);
        }
    }

    /// <summary>
    /// XMLの <see cref="ISearchData"/> です。
    /// </summary>
    class SearchDataXML : ISearchData
    {
        private XElement data;
        private BackgroundWorker worker;
        private int problemCount;

        public SearchDataXML(XElement data, BackgroundWorker worker)
        {
            this.data = data;
            this.worker = worker;
        }

        /// <inheritdoc />
        public int ProblemCount
        {
            get
            {
                return problemCount;
            }
        }

        /// <inheritdoc />
        public void SetProblemCount()
        {
            // Only available problems are counted, while enumeration yields every child. The
            // percentage can therefore pass 100, which is why it is capped below.
            problemCount = (data == null) ? 0 : data.Elements().Where(element =>
                SearchEngineTool.IsAvailableProblem(element)).Count();
        }

        /// <inheritdoc />
        public IEnumerator<XElement> GetEnumerator()
        {
            int count = 0;
            // The interval spaces out reports; for example, 1000 problems give an interval of 3,
            // so every third element reports.
            int reportProcessInterval =
                SearchEngineTool.GetReportProcessInterval(problemCount);
            int reportProcessCount = 0;
            // Because this is an iterator, even this check runs only when enumeration starts.
            if (data == null) { yield break; }
            foreach (XElement element in data.Elements())
            {
                // Cancellation is checked before each element, and stopping here also skips the
                // final 100% report.
                if (worker != null && worker.CancellationPending) { yield break; }

                count++;
                if (worker != null && problemCount > 0)
                {
                    double percent = Math.Min(100.0 * count / problemCount, 100);
            
                    // 速度制御
                    reportProcessCount++;
                    if (reportProcessCount >= reportProcessInterval)
                    {
                        worker.ReportProgress((int)percent, percent);
                        reportProcessCount = 0;
                        // The short sleep after each report briefly yields the thread.
                        Thread.Sleep(1);
                    }
                }
                // Each element is yielded as a copy, so consumers can change it without touching
                // the stored data.
                yield return new XElement(element);
            }
            if (worker != null && problemCount > 0)
            {
                worker.ReportProgress(100, 100.0);
                Thread.Sleep(1);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
