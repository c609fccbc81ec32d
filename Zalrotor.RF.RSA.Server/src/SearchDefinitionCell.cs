/*
 * Keeps an ordered list of search nodes, each built from a result limit and a search operation,
 * together with the results of the last search run across them. Node changes go through AddNode,
 * RemoveNode, RemoveAllNodes and Restore, and each change raises Change1, the reason NodesChanged
 * listens on. Search asks every node in list order, joins their results, and raises Change2 for
 * SearchResultsChanged only when ResultsChanged finds a difference from the stored results. A
 * default node is added at construction when the search system can supply an operation; otherwise
 * ValidateSources retries until one is made, and Restore turns the retry off.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
   public class SearchDefinitionCell : Cell, ISearchDefinition
   {
      #region Events
      // Internal Events
      /// <summary>This enum describes the list of reasons why a SearchDefinitionCell may change.</summary>
      public
      enum changeReason
      {
         NodesChanged = 32,
         SearchResultsChanged = 64,
         DefinitionChanged = 128
      };

      /// <summary>This event is generated when the nodes determining the search definition are added, removed, or repositioned.</summary>
      public event EventHandler NodesChanged
      {
         add { addEvent(value, ChangeReason.Change1); }
         remove { removeEvent(value, ChangeReason.Change1); }
      }
      /// <summary>This event is generated when the search result changed.</summary>
      public event EventHandler SearchResultsChanged
      {
         add { addEvent(value, ChangeReason.Change2); }
         remove { removeEvent(value, ChangeReason.Change2); }
      }
      #endregion

      private static string s_cellType = "SearchDefinition";

      private List<ISearchNode> m_nodes = new List<ISearchNode>();
      /// <summary>
      /// Starts as m_noResults and is replaced by a fresh array on each Search, or reset to
      /// m_noResults by ClearSearchResults.
      /// </summary>
      private ISearchResult[] m_lastResult;
      /// <summary>
      /// True while a default node still has to be made; CreateDefaultNode returns true when it
      /// could not add one.
      /// </summary>
      private bool m_createDefaultNode = true;
      private ISearchSystemInternal m_search;
      /// <summary>
      /// A single shared empty array stands for "no results", so ClearSearchResults can test Length
      /// instead of null.
      /// </summary>
      private ISearchResult[] m_noResults = new ISearchResult[0];

      #region Constructors
      public SearchDefinitionCell(InstrumentStateDatabase db, string name, ISearchSystemInternal search)
      : base(db, name)
      {
         m_cellType = s_cellType;
         m_search = search;

         m_lastResult = m_noResults;
         m_createDefaultNode = CreateDefaultNode();
      }
      #endregion

      #region ISearchDefinition

      /// <summary>The nodes defining the search as an array.</summary>
      public ISearchNode[] Nodes { get { return m_nodes.ToArray(); } }
      /// <summary>Returns the latest search results as an array. Is empty if never searched.</summary>
      public ISearchResult[] LatestSearchResults { get { return m_lastResult; } }

      /// <summary>Clears any previously stored search results from this search definition. </summary>
      public void ClearSearchResults()
      {
         using (ISDB.BeginImplicitTransaction())
         {
            // No event is raised when there was nothing to clear.
            if (m_lastResult.Length > 0)
            {
               m_lastResult = m_noResults;
               Changed(ChangeReason.Change2);
            }
         }
      }

      public ISearchNode AddNode(ResultLimitInformation source, ISearchOperation operation)
      {
         using (ISDB.BeginImplicitTransaction())
         {
            ISearchNode node = null;

            if (source == null || operation == null)
            {
               throw new ArgumentNullException("source or operation is null");
            }

            // Each entry is cast to SearchNodeCell, and AddNode and Restore store only that type.
            // A node with the same MeasurementId and ResultId as source is rejected, so one result
            // can back at most one node.
            foreach (SearchNodeCell n in m_nodes)
            {
               if (n.MeasurementId == source.MeasurementId &&
                    n.ResultId == source.Id)
               {
                  throw new StatusConditionException(StatusCondition.SearchMatchingResultExists);
               }
            }

            // Every node gets the name "node"; the operation is passed as
            // ISearchOperationInternal, which is null if the operation does not implement that
            // interface.
            node = new SearchNodeCell(ISDB, "node", m_search, source, operation as ISearchOperationInternal);

            m_nodes.Add(node);
            Changed(ChangeReason.Change1);

            return node;
         }
      }

      public void RemoveNode(ISearchNode node)
      {
         using (ISDB.BeginImplicitTransaction())
         {
            // Removing a node that is not in the list throws SearchMissingNodeToRemove instead of
            // being ignored; a found node is disposed after it leaves the list.
            if (m_nodes.Contains(node))
            {
               m_nodes.Remove(node);
               node.Dispose();
               Changed(ChangeReason.Change1);
            }
            else
            {
               throw new StatusConditionException(StatusCondition.SearchMissingNodeToRemove);
            }
         }
      }

      public void RemoveAllNodes()
      {
         using (ISDB.BeginImplicitTransaction())
         {
            // Records whether any node existed, so Change1 is raised only when something was
            // actually removed.
            bool wasNotEmpty = false;
            foreach (ISearchNode node in m_nodes)
            {
               node.Dispose();
               wasNotEmpty = true;
            }

            m_nodes.Clear();

            if (wasNotEmpty)
            {
               Changed(ChangeReason.Change1);
            }
         }
      }

      public ISearchResult[] Search(out bool newResults)
      {
         newResults = true;

         using (ISDB.BeginImplicitTransaction()) // ensures atomic operation for the duration of this scope
         {
            List<ISearchResult> nodeResult = new List<ISearchResult>();
            ISearchResult[] newResult;
            foreach (SearchNodeCell node in m_nodes)
            {
               newResult = node.Search();   // Search for the result at this node
               // A node returning null adds nothing; otherwise its results are appended in order,
               // and nodes are visited in list order.
               if (newResult != null)
               {
                  foreach (ISearchResult search in newResult)
                  {
                     nodeResult.Add(search);
                  }
               }
            }

            // This comparison must run before m_lastResult is overwritten below, because it reads
            // the previous results.
            newResults = ResultsChanged(nodeResult);

            // If the results have changed, update the internal result and notify
            if (newResults)
            {
               Changed(ChangeReason.Change2);
            }

            m_lastResult = nodeResult.ToArray();

            // A second array is built here, so changes to the returned array do not alter
            // LatestSearchResults.
            return nodeResult.ToArray();
         }
      }

      private bool ResultsChanged(List<ISearchResult> newResults)
      {
         // Results count as changed when results appear after an empty state, when the count
         // differs, or when any Identifier differs at the same position, so a reordering also
         // counts as a change.
         if (newResults.Count > 0)
         {
            if (m_lastResult == null || m_lastResult.Length == 0)
            {
               return true;
            }
         }

         if (newResults.Count > 0 && newResults.Count != m_lastResult.Length)
         {
            return true;
         }

         bool resultsChanged = false;
         for (int iterator = 0; iterator < m_lastResult.Length; iterator++)
         {
            // The new list is shorter than the old one. This also covers new results becoming
            // empty: old [a, b] and new [] return true at index 0, while two empty lists return
            // false.
            if (iterator >= newResults.Count)
            {
               resultsChanged = true;
               break;
            }

            ISearchResult check = newResults[iterator];
            ISearchResult oldResult = m_lastResult[iterator];

            // For example, old [a, b] and new [a, c] stop at index 1 and return true.
            if (check.Identifier != oldResult.Identifier)
            {
               resultsChanged = true;
               break;
            }
         }

         return resultsChanged;
      }

      public void PerformMatchActions(ISearchResult[] results)
      {
         using (ISDB.BeginImplicitTransaction()) // ensures atomic operation for the duration of this scope
         {
            m_search.PerformMatchActions(results);
         }
      }

      /// <summary>This marks all search nodes to check their source for presence, and if depending on a deleted measurement, mark as removed. This should be called before search, and before any user query of the search nodes.</summary>
      public void ValidateSources()
      {
         using (ISDB.BeginImplicitTransaction()) // ensures atomic operation for the duration of this scope
         {
            // Retries a default node that could not be made earlier.
            if (m_createDefaultNode)
            {
               m_createDefaultNode = CreateDefaultNode();
            }

            foreach (SearchNodeCell node in m_nodes)
            {
               // Each node checks its own source before the caller searches or queries nodes.
               node.ValidateSource();
            }
         }
      }
      #endregion

      #region From Cell
      public override void Dispose()
      {
         // Nodes are disposed after the base cell, through RemoveAllNodes.
         base.Dispose();
         RemoveAllNodes();
      }

      public override void Save(CellArchive archive, SaveSubset saveWhat)
      {
         base.Save(archive, saveWhat);

         // Nodes are written as child cells inside one collection element, each followed by
         // EndSave; entries that are not SearchNodeCell are skipped.
         archive.WriteStartCollectionCellCollection();
         // save the targets.
         foreach (ISearchNode n in m_nodes)
         {
            SearchNodeCell c = n as SearchNodeCell;
            if (c != null)
            {
               c.Save(archive, saveWhat);
               c.EndSave(archive);
            }
         }
         archive.WriteEndCollectionCellCollection();
      }

      public override void Restore(CellArchive archive, SaveSubset restoreWhat)
      {
         // Clearing the flag keeps ValidateSources from adding a default node beside the restored
         // ones; existing nodes are disposed before reading.
         m_createDefaultNode = false;
         RemoveAllNodes();

         if (archive.SkipToCollectionCellCollection())
         {
            string cellType, cellName;
            while (archive.ReadStartCell(out cellType, out cellName))
            {
               // Nodes start with null source and operation, and node.Restore fills them from the
               // archive.
               SearchNodeCell node = new SearchNodeCell(ISDB, "node", m_search, null, null);
               m_nodes.Add(node);
               if (node.CellTypeName != cellType)
               {
                  archive.ThrowRestoreError("Cell being restored does not match found in archive\nArchive: " + cellType + " Cell: " + node.CellTypeName);
               }

               // Only elements with content are restored. After node.Restore, the reader is moved
               // past the node's end tag so the next ReadStartCell begins at a sibling element.
               if (archive.SkipToElementContent())
               {
                  node.Restore(archive,restoreWhat);
                  archive.SkipToEndElement(cellType);
                  archive.Reader.ReadEndElement();
               }
            }
         }
      }

      public override void MakeDefaultCurrent()
      {
         base.MakeDefaultCurrent();
         RemoveAllNodes();
         CreateDefaultNode();
      }

      #endregion

      private bool CreateDefaultNode()
      {
         bool makeDefault = true;
         IResult result = m_search.GetResult(String.Empty, 0);
         ResultLimitInformation results = null;

         // if the result was null, create a dummy result limit information used to describe the defaults
         if (result == null)
         {
            // When the search system returns no result, a placeholder limit built from empty
            // strings and zero limits describes the default node.
            results = new ResultLimitInformation(String.Empty, String.Empty, 0, new DisplayAttributes(String.Empty), ScalarLimitType.LowerAndUpper, 0, 0, 0);
         }
         else
         {
            results = result.ResultInformation;
         }

         // construct a default operator
         ISearchOperation defaultOperation = m_search.CreateSearchOperation(String.Empty, String.Empty);

         // Without an operation no node is added and true is returned, so the caller retries
         // later. AddNode's duplicate check still applies and can throw here.
         if (defaultOperation != null)
         {
            AddNode(results, defaultOperation);
            makeDefault = false;
         }

         return makeDefault;
      }
   }
}
