using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

/// <summary>
/// The state of one node's port candidates (<see cref="PortCandidateSet"/>) during a run of the
/// polyline edge router: how many of each candidate's connections edges have taken, so the ports
/// that are used up are no longer offered to other edges (<see cref="PortAssignment"/>).
/// </summary>
/// <remarks>
/// <see cref="PortPenaltyExtension"/> registers a node map under <see cref="NodeMapKey"/> for the
/// run; <see cref="ForNode"/> keeps one instance per node in it. Without the map, or for a node
/// without candidate set, there is no state and <see cref="ForNode"/> returns <c>null</c>.
/// </remarks>
internal class LayoutDataKeys
{
	/// <summary>The key of the node map that holds the state of each node.</summary>
	internal static readonly object NodeMapKey = new NodeDpKey<LayoutDataKeys>(typeof(LayoutDataKeys), "NodeMapKey");

	private readonly List<PortCandidateSet.IEntry> entries = new List<PortCandidateSet.IEntry>();
	private readonly List<int> used = new List<int>();

	private LayoutDataKeys(PortCandidateSet candidateSet)
	{
		IEnumerator<object> e = candidateSet.Entries;
		while (e.MoveNext())
		{
			entries.Add((PortCandidateSet.IEntry)e.Current);
			used.Add(0);
		}
	}

	/// <summary>Returns the state of the node's port candidates, or <c>null</c> if it has none.</summary>
	internal static LayoutDataKeys ForNode(Node node)
	{
		LayoutGraph graph = node.Graph as LayoutGraph;
		IDataMap map = graph != null ? graph.GetDataProvider(NodeMapKey) as IDataMap : null;
		if (map == null)
		{
			return null;
		}
		LayoutDataKeys keys = (LayoutDataKeys)map.Get(node);
		if (keys == null)
		{
			IDataProvider sets = graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			PortCandidateSet set = sets != null ? sets.Get(node) as PortCandidateSet : null;
			if (set == null)
			{
				return null;
			}
			keys = new LayoutDataKeys(set);
			map.Set(node, keys);
		}
		return keys;
	}

	/// <summary>The candidates that still have a free connection, in the order of the set.</summary>
	internal virtual IList<object> GetCandidates()
	{
		ObjectArrayList result = new ObjectArrayList();
		for (int i = 0; i < entries.Count; i++)
		{
			if (used[i] < entries[i].Connections)
			{
				result.Add(entries[i].PortCandidate);
			}
		}
		return result;
	}

	/// <summary>The candidates whose connections are all taken.</summary>
	internal virtual IList<object> GetBlockedCandidates()
	{
		ObjectArrayList result = new ObjectArrayList();
		for (int i = 0; i < entries.Count; i++)
		{
			if (used[i] >= entries[i].Connections)
			{
				result.Add(entries[i].PortCandidate);
			}
		}
		return result;
	}

	/// <summary>Takes one connection of the candidate for an edge whose path search chose it.</summary>
	internal virtual void AssignCandidate(PortCandidate candidate)
	{
		Take(candidate);
	}

	/// <summary>Takes one connection of the candidate for an edge whose final path uses it.</summary>
	internal virtual void OccupyCandidate(PortCandidate candidate)
	{
		Take(candidate);
	}

	private void Take(PortCandidate candidate)
	{
		// The first entry of this candidate with a free connection is taken; a candidate not in
		// the set, or one already used up, changes nothing.
		for (int i = 0; i < entries.Count; i++)
		{
			if (ReferenceEquals(entries[i].PortCandidate, candidate) && used[i] < entries[i].Connections)
			{
				used[i]++;
				return;
			}
		}
	}
}
