using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

namespace zaldaNia.Layout {
  /// <summary>
  /// Represents a set of port candidates where each candidate may be assigned
  /// a specific number as capacity associated with the candidate port.
  /// </summary>
  public class PortCandidateSet {
    /// <summary>
    /// A <see cref="Node"/> data provider that supports association of port candidate sets with nodes. 
    /// </summary>
    public static readonly NodeDpKey<PortCandidateSet> NodePortCandidateSetDpKey = new NodeDpKey<PortCandidateSet>(typeof(PortCandidateSet), "NodePortCandidateSetDpKey");

    private IList<object> list;
    /// <summary>
    /// Kept as a long so that adding many large capacities cannot overflow; ConnectionCount clamps
    /// it when read.
    /// </summary>
    private long m_capacity;

    /// <summary>
    /// Initializes a new instance of the <see cref="PortCandidateSet"/> class.
    /// </summary>
    public PortCandidateSet() {
      list = new ObjectArrayList();
    }

    /// <summary>
    /// Add a candidate to this set.
    /// </summary>
    /// <param name="portCandidate">Candidate to be added.</param>
    /// <param name="connections">Number of connections to connect to this port. Defaults to one.</param>
    public virtual void Add(PortCandidate portCandidate, int connections = 1) {
      // Zero or negative capacity is rejected, so every entry starts able to take at least one
      // connection.
      if(connections <= 0) {
        throw new ArgumentException("Capacity must be > 0: " + connections);
      }
      m_capacity += connections;
      list.Add(new CandidateEntry(portCandidate, connections));
    }

    /// <summary>
    /// Gets the total capacity of this set, limited to Integer.MAX_VALUE.
    /// </summary>
    public virtual int ConnectionCount {
      get {
        // Totals beyond int range are reported as int.MaxValue, e.g. two entries of 2,000,000,000
        // give 2147483647 rather than a wrapped negative value.
        if(m_capacity <= int.MaxValue) {
          return (int) m_capacity;
        }
        return int.MaxValue;
      }
    }

    /// <summary>
    /// Removes a candidate from this set.
    /// </summary>
    /// <param name="entry">Candidate to be removed.</param>
    public virtual void Remove(PortCandidateSet.IEntry entry) {
      // Entries are matched by reference, so only an IEntry taken from this set can be removed.
      // Removing lowers the stored capacity total by the entry's connections.
      int index = list.IndexOf(entry);
      if(index < 0) {
        // not contained
        return;
      }
      CollectionExtensions.TakeAt<object>(list, index);
      m_capacity -= entry.Connections;
    }

    /// <summary>
    /// Gets an enumerator over <see cref="PortCandidateSet.IEntry"/> objects.
    /// </summary>
    public virtual IEnumerator<object> Entries {
      get { return list.GetEnumerator(); }
    }

    internal virtual IToggleable EntriesI {
      get { return CollectionExtensions.AsIterator<object>(list); }
    }

    /// <summary>
    /// Creates a matcher, that iterates over a copy (cloned entries, however port candidates are shared) of this port candidate set and
    /// removes the number of connections assigned to a candidate when returning a match.
    /// </summary>
    public virtual ICandidateMatcher CreateMatcher() {
      // The matcher copies each entry, so decrementing remaining connections during matching never
      // changes the entries of this set.
      return new CandidateMatcher(this, list);
    }

    /// <summary>
    /// This method is called by <see cref="CandidateMatcher.FindMatchingCandidate(Edge,bool,double,double,PortDirections)"/>,
    /// in order to retrieve a <i>cost</i> value for the given entry.
    /// This method calls <see cref="PortCandidate.Cost"/>. Candidates with <i>equal</i> preferred locations may
    /// be preferred by examining get cost function. This method can be overriden to calculate "cost" values
    /// for candidates.
    /// </summary>
    /// <param name="entry">The candidate for which to calculate cost.</param>
    /// <param name="edge">The edge which is to be connected to the candiate.</param>
    /// <param name="source">Whether the candidate shall be searched on the source or the target port.</param>
    /// <param name="xOffset">The xOffset relative to the pin.</param>
    /// <param name="yOffset">The yOffset relative to the pin.</param>
    protected internal virtual double GetCost(IEntry entry, Edge edge, bool source, double xOffset, double yOffset) {
      // The offsets are ignored here; an override can use them to rank candidates by distance to
      // the edge.
      return entry.PortCandidate.Cost;
    }

    internal sealed class CandidateMatcher : ICandidateMatcher {
      internal YList candidateList;
      private readonly PortCandidateSet enclosing_instance;

      /// <summary>
      /// Each copy starts from the original's remaining count, and the list is sorted by ascending
      /// cost so the first cell is always the cheapest.
      /// </summary>
      internal CandidateMatcher(PortCandidateSet portCandidateSet, ICollection<object> original) {
        enclosing_instance = portCandidateSet;
        candidateList = new YList();

        IToggleable it = CollectionExtensions.AsIterator<object>(original);
        while(it.IsEnabled()) {
          CandidateEntry entry = (CandidateEntry)it.GetValue();
          candidateList.Add(new CandidateEntry(entry));
        }
        // The sort uses only PortCandidate.Cost, which GetCost overrides do not affect; this order
        // is used only by the parameterless FindMatchingCandidate.
        candidateList.Sort(costComparer);
      }

      public IEntry FindMatchingCandidate() {
        if(candidateList.IsEmpty()) {
          throw new InvalidOperationException("No candidates left");
        }

        // Takes the cheapest remaining entry. An entry is removed once its last connection is
        // used, so an entry with capacity 3 is returned three times and then disappears.
        CandidateEntry first = (CandidateEntry) candidateList.First;
        first.remainingConnections--;

        if(first.remainingConnections <= 0) {
          candidateList.RemoveCell(candidateList.FirstCell);
        }
        return first;
      }



      public IEntry FindMatchingCandidate(Edge edge, bool source, PortDirections directionMask) {
        if(candidateList.IsEmpty()) {
          throw new InvalidOperationException("No candidates left");
        }

        ListCell best = null;
        // Starting at double.MinValue means any candidate in the allowed directions can win. Only
        // a strictly higher priority replaces the current best, so ties go to the lower cost and
        // then to the earlier entry.
        double bestPriority = double.MinValue;
        for(ListCell succ = candidateList.FirstCell; succ != null; succ = succ.Succ()) {
          CandidateEntry entry = (CandidateEntry) succ.Info;
          if(entry.candidate.IsInDirection(directionMask)) {
            // Note: by default this method will prefer candidates with lowest cost.
            double priority = enclosing_instance.GetPriority(entry, edge, source);
            if(priority > bestPriority) {
              bestPriority = priority;
              best = succ;
            }
          }
        }

        // The list can hold entries while none of them match the direction mask; that case fails
        // the same way as an empty list.
        if(best == null) {
          throw new InvalidOperationException("No candidates left");
        }

        CandidateEntry first = (CandidateEntry)best.Info;
        first.remainingConnections--;

        if(first.remainingConnections <= 0) {
          candidateList.RemoveCell(best);
        }

        return first;
      }



      public IEntry FindMatchingCandidate(Edge edge, bool source, double xOffset, double yOffset, PortDirections directionMask) {
        if(candidateList.IsEmpty()) {
          throw new InvalidOperationException("No candidates left");
        }

        ListCell best = null;
        // Lower cost wins. A cost of zero or less is taken at once and ends the scan, so later
        // candidates are not examined even if they are negative.
        double bestCost = double.MaxValue;
        ListCell succ = candidateList.FirstCell;

        for(; succ != null; succ = succ.Succ()) {
          CandidateEntry entry = (CandidateEntry)succ.Info;
          if(entry.candidate.IsInDirection(directionMask)) {
            double d = enclosing_instance.GetCost(entry, edge, source, xOffset, yOffset);
            if(d > 0) {
              if(d < bestCost) {
                bestCost = d;
                best = succ;
              }
            } else {
              best = succ;
              break;
            }
          }
        }

        // Reached when no entry matches the direction mask.
        if(best == null) {
          throw new InvalidOperationException("No candidates left");
        }

        CandidateEntry first = (CandidateEntry)best.Info;
        first.remainingConnections--;

        if(first.remainingConnections <= 0) {
          candidateList.RemoveCell(best);
        }

        return first;
      }
    }

    /// <summary>
    /// This method is called by <see cref="CandidateMatcher.FindMatchingCandidate(Edge,bool,PortDirections)"/>,
    /// in order to retrieve a <i>priority</i> value for the given entry.
    /// This method calls <see cref="PortCandidate.Cost"/>, which means, that candidates with <i>low</i> cost are
    /// preferred over candidates with higher cost.
    /// </summary>
    /// <param name="entry">The candidate for which to calculate cost.</param>
    /// <param name="edge">The edge which is to be connected to the candidate.</param>
    /// <param name="source">Whether the candidate shall be searched on the source or the target port.</param>
    protected internal virtual double GetPriority(IEntry entry, Edge edge, bool source) {
      // Negating the cost lets the priority search prefer low cost: costs 1 and 4 become
      // priorities -1 and -4, and -1 wins.
      return -entry.PortCandidate.Cost;
    }

    // The sorter implementation for sorting candidate by cost.
    internal static readonly IComparer<object> costComparer = new CostComparer();

    internal sealed class CostComparer : IComparer<object> {
      public int Compare(object edge1, object edge2) {
        CandidateEntry c1 = (CandidateEntry)edge1;
        CandidateEntry c2 = (CandidateEntry)edge2;
        // Compares by cost alone, so entries with equal cost keep whatever order the YList sort
        // gives them.
        return Comparers.Compare(c1.PortCandidate.Cost, c2.PortCandidate.Cost);
      }
    }

    internal sealed class CandidateEntry : IEntry {
      internal PortCandidate candidate;
      internal int initialConnections;
      internal int remainingConnections;

      internal CandidateEntry(PortCandidate portCandidate, int connections) {
        candidate = portCandidate;
        remainingConnections = connections;
        initialConnections = connections;
      }

      /// <summary>
      /// The copy's initial count is set from the source's remaining count, not its initial count.
      /// </summary>
      internal CandidateEntry(CandidateEntry instance) : this(instance.candidate, instance.remainingConnections) {
      }

      public int Connections {
        // Reports the capacity given when the entry was created, not the count left after
        // matching.
        get { return initialConnections; }
      }

      public PortCandidate PortCandidate {
        get { return candidate; }
      }

      public override string ToString() {
        return "PortCandidateSet.Entry(candidate=" + candidate + ", connections=" + initialConnections + ")";
      }
    }

    /// <summary>
    /// Matches a candidate from this set for a edge or target, where both the source line of the edge, before it is cropped, 
    /// and the preferred direction of the port candidate are inspected.
    /// </summary>
    public interface ICandidateMatcher {
      /// <summary>
      /// Finds a candidate from this set for the given edge and its source or target in the given direction.
      /// </summary>
      /// <param name="edge">the edge for which to find a candidate.</param>
      /// <param name="source">given whether to connect to its source or its target port.</param>
      /// <param name="xOffset">the x offset of the target location. Used to calculate the cost of the candidate.</param>
      /// <param name="yOffset">the y offset of the target location. Used to calculate the cost of the candidate.</param>
      /// <param name="directionMask">The direction mask that indicates the preferred direction to search for candidates in. </param>
      /// <returns>entry with available capacity.</returns>
      IEntry FindMatchingCandidate(Edge edge, bool source, double xOffset, double yOffset, PortDirections directionMask);

      /// <summary>
      /// Finds a candidate from this set for the given edge and its source oder target in the given direction.
      /// </summary>
      /// <param name="edge">the edge for which to find a candidate.</param>
      /// <param name="source">given whether to connect to its source or its target port.</param>
      /// <param name="directionMask">The direction mask that indicates the preferred direction to search for candidates in. </param>
      /// <returns>entry with available capacity.</returns>
      IEntry FindMatchingCandidate(Edge edge, bool source, PortDirections directionMask);

      /// <summary>
      /// Finds any matching candidate from this set.
      /// </summary>
      /// <returns>entry with available capacity.</returns>
      IEntry FindMatchingCandidate();
    }

    /// <summary>
    /// Represents a candidate with an optional, nonnegative capacity.
    /// </summary>
    public interface IEntry {
      /// <summary>
      /// Gets the port candidate of this entry.
      /// </summary>
      PortCandidate PortCandidate { get; }

      /// <summary>
      /// Gets the number of connections that can be connected to this port.
      /// </summary>
      int Connections { get; }
    }
  }
}
