/*
 * Works out which problem searches can be used and which targets they allow, then trims a caller's
 * target section to match. The first constructor reads search_list.xml under the given path and
 * keeps only usable search items. An item is usable when its data directory and installed packages
 * check out. While doing so it merges the target_list.xml files of the usable searches into
 * TargetListDocument. If there is no search list, it reads the target list directly from the path
 * instead. AdjustTarget then uses that merged list to prune the items of a data source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.Common.Package;

namespace Dorlania.CYTETEC.PrintCreator.Search {
  internal class ProblemListXmlCreator {
    /// <summary>
    /// Root of the loaded search list, filtered in place. It stays null when the path is empty or
    /// the file is missing or unreadable, so IsAvailable is then false.
    /// </summary>
    private XElement problemListXml;

    public ProblemListXmlCreator(string targetPath) {
      if (string.IsNullOrEmpty(targetPath)) return;
      var searchListFilePath = Path.Combine(targetPath, "search_list.xml");
      // Without a search list, the target list is read directly from targetPath and problemListXml
      // stays null. IsAvailable is then false even though TargetListDocument may be set.
      if (!File.Exists(searchListFilePath)) {
        var targetListFilePath = Path.Combine(targetPath, "target_list.xml");
        this.TargetListDocument = this.addTargetDocument(targetListFilePath, null);
        return;
      }
      XDocument srcProblemListDocument;
      try {
        srcProblemListDocument = XDocument.Load(searchListFilePath);
        if (srcProblemListDocument == null || srcProblemListDocument.Root == null) return;
      } catch {
        return;
      }
      this.problemListXml = srcProblemListDocument.Root;
      this.TargetListDocument = null;
      // The root already belongs to the loaded document, so wrapping it in a new XDocument adds a
      // copy. The loop reads that copy, and the original is pruned afterwards.
      var problemListDocument = new XDocument(this.ProblemListXml);
      if (problemListDocument != null && problemListDocument.Root != null) {
        var searches = problemListDocument.Root.Elements("search");
        foreach (var search in searches) {
          if (this.isAvailableSearchItem(search)) {
            var directory = (string)search.Attribute("directory");
            if (!string.IsNullOrWhiteSpace(directory)) {
              // Each usable search adds the target_list.xml under CYTETECDataPath/directory. All
              // of them are merged into one document.
              var targetListPath = Path.Combine(GlobalMethod.CYTETECDataPath, directory, "target_list.xml");
              this.TargetListDocument = this.addTargetDocument(targetListPath, this.TargetListDocument);
            }
          }
        }
      }
      this.removeNonAvailableSearchItems();
    }

    /// <summary>
    /// Loads and filters the search list only. TargetListDocument stays null here, so AdjustTarget
    /// would detach the whole target section.
    /// </summary>
    public ProblemListXmlCreator(string targetPath, bool speedUp) {
      if (string.IsNullOrEmpty(targetPath)) return;
      var searchListFilePath = Path.Combine(targetPath, "search_list.xml");
      if (!File.Exists(searchListFilePath)) return;
      XDocument srcProblemListDocument;
      try {
        srcProblemListDocument = XDocument.Load(searchListFilePath);
        if (srcProblemListDocument == null || srcProblemListDocument.Root == null) return;
      } catch {
        return;
      }
      this.problemListXml = srcProblemListDocument.Root;
      this.removeNonAvailableSearchItems();
    }

    public XElement ProblemListXml { get { return this.problemListXml; } }
    public XDocument TargetListDocument { get; private set; }
    public bool IsAvailable { get { if (this.problemListXml == null) return false; return this.problemListXml.Elements().Any(); } } 

    private void removeNonAvailableSearchItems() {
      if (this.problemListXml == null) return;
      // Every child element is tested, whatever its name, not only search elements. The Remove
      // extension snapshots the sequence before detaching, so the lazy query is not disturbed.
      var removeTargets = this.problemListXml.Elements().Where(_ => !this.isAvailableSearchItem(_));
      removeTargets.Remove();
    }

    private bool isAvailableSearchItem(XElement searchItem) {
      if (searchItem == null) return false;
      // An item is usable only when its directory holds problem_info.xml and at least one package
      // child has an id that InstPackageXml reports as available. If there is no installed-package
      // data, every item fails.
      if (!this.existsProblemInfoFile((string)searchItem.Attribute("directory"))) {
        return false;
      }
      var instPackageXml = GlobalSearchDataTables.InstPackageXml;
      if (instPackageXml == null) return false;
      var litePackages = searchItem.Elements("package").Where(_ => instPackageXml.IsAvailable((string)_.Attribute("id")));
      return litePackages.Any();
    }

    private bool existsProblemInfoFile(string directory) {
      if (string.IsNullOrEmpty(directory)) return false;
      var problemInfoPath = Path.Combine(GlobalMethod.CYTETECDataPath, directory, "problem_info.xml");
      return File.Exists(problemInfoPath);
    }

    // targetListPath ファイルのデータを targetDocument に加算
    private XDocument addTargetDocument(string targetListPath, XDocument targetDocument) {
      XDocument addDocument = GlobalMethod.GetDocument(targetListPath);
      if (addDocument != null && addDocument.Root != null) {
        // The first document that loads becomes the accumulator itself, and later root children
        // are appended to it. Two lists with two type elements each give a root with four, and
        // type ids may repeat.
        if (targetDocument == null) {
          targetDocument = addDocument;
        } else {
          targetDocument.Root.Add(addDocument.Root.Elements());
        }
      }
      return targetDocument;
    }

    public void AdjustTarget(XDocument dataSource) {
      if (dataSource != null && dataSource.Root != null) {
        // Only the first items element with class target is adjusted.
        var targetElement = dataSource.Root.Elements("items").Where(c => (string)c.Attribute("class") == "target").FirstOrDefault();
        if (targetElement == null) return;
        var typeElements = targetElement.Elements("type");
        if (typeElements == null) return;
        var targetListDocument = this.TargetListDocument;
        if (targetListDocument == null || targetListDocument.Root == null) {
          // With no target list the target section is detached, but the loop below still runs over
          // its types. Each one gets a null collection and is removed from the detached section.
          targetElement.Remove();
        }
        foreach (var type in typeElements.ToList()) {
          var targetCollection = this.getTargetCollectionFromFile(targetListDocument, (string)type.Attribute("id"));
          if (targetCollection != null) {
            // Items with id 0 pass this filter. Example: with targets {A, B} and items A, C and a
            // 0 holding C, both C items go. That leaves the 0 item empty for
            // removeUnnecessaryItem.
            var removeTargets = type.Descendants("item").Where(item => (string)item.Attribute("id") != "0" && targetCollection.IndexOf((string)item.Attribute("id")) < 0);
            foreach (var removeTarget in removeTargets.ToList()) {
              removeTarget.Remove();
            }
            this.removeUnnecessaryItem(type);
          } else {
            // A type absent from the target list is dropped entirely. The loop runs over a copy
            // of typeElements, so removing the current type does not end it early.
            type.Remove();
          }
        }
      }
    }

    private List<string> getTargetCollectionFromFile(XDocument targetListDocument, string id) {
      if (targetListDocument != null && targetListDocument.Root != null) {
        var typeElements = targetListDocument.Root.Elements("type").Where(type => (string)type.Attribute("id") == id);
        // A missing id gives null, so AdjustTarget removes that type.
        if (typeElements.Any()) {
          // After merging, several type elements can share an id. Their target ids are pooled and
          // duplicates are dropped.
          var targets = typeElements.Elements("target").Select(target => (string)target.Attribute("id")).Distinct();
          return targets.ToList();
        }
      }
      return null;
    }

    /// <summary>
    /// Prunes bottom-up: children are handled before their parent. So an id 0 item whose children
    /// were empty id 0 groups is removed too. Items with any other id stay even when empty.
    /// </summary>
    private void removeUnnecessaryItem(XElement targetElement) {
      foreach (var item in targetElement.Elements("item").ToList()) {
        this.removeUnnecessaryItem(item);
        if (!item.HasElements && (string)item.Attribute("id") == "0") item.Remove();
      }
    }
  }
}
