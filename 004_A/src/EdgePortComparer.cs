/*
 * Orders edges by an integer priority built from edge data on their end nodes and from their port
 * candidates, where more constraints give a more negative number. Each comparison recomputes both
 * priorities, reading data through the router and the graph given at construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout;

// ReSharper disable once CheckNamespace
internal class EdgePortComparer : IComparer<object>
{
	private const int SourceDataWeight = -128;

	private const int TargetDataWeight = -64;

	private const int FixedPortWeight = -16;

	private const int FreePortWeight = -4;

	private const int DirectionWeight = -1;

	private const int NoWeight = 0;

	private LayoutGraph layoutGraph;

	private OrthogonalEdgeRouter nodeClassifier;

	public EdgePortComparer(LayoutGraph layoutGraph, OrthogonalEdgeRouter nodeClassifier)
	{
		this.layoutGraph = layoutGraph;
		this.nodeClassifier = nodeClassifier;
	}

	public virtual int Compare(object edge1, object edge2)
	{
		// Both arguments are cast to Edge, so any other non-null object throws an
		// InvalidCastException.
		return Comparers.CompareInts(GetPriority((zaldaNia.Algorithms.Edge)edge1), GetPriority((zaldaNia.Algorithms.Edge)edge2));
	}

	/// <summary>
	/// Only one data weight is added, and the source takes precedence. Example: the source has edge
	/// data (-128), the candidates from the true call give -15 and the false call finds none (0),
	/// so the priority is -143.
	/// </summary>
	private int GetPriority(zaldaNia.Algorithms.Edge edge)
	{
		var num = NoWeight;
		if (nodeClassifier.HasEdgeDataKey(edge.Source))
		{
			num += SourceDataWeight;
		}
		else if (nodeClassifier.HasEdgeDataKey(edge.Target))
		{
			num += TargetDataWeight;
		}

		num += GetCandidatePriority(PortCandidateHelper.GetPortCandidateCollection(layoutGraph, edge, true));
		num += GetCandidatePriority(PortCandidateHelper.GetPortCandidateCollection(layoutGraph, edge, false));
		return num;
	}

	private int GetCandidatePriority(IEnumerable candidates)
	{
		var num = NoWeight;
		if (candidates != null)
		{
			var iterator = CollectionExtensions.AsObjectIterator(candidates);
			while (iterator.IsEnabled())
			{
				var portCandidate = (PortCandidate)iterator.GetValue();
				int num2;
				if (portCandidate.Fixed)
				{
					num2 = FixedPortWeight;
				}
				else
				{
					num2 = FreePortWeight;
				}

				// DirectionWeight is -1, so each allowed direction raises the weight by one. A
				// fixed candidate open to north and east scores -16 + 2 = -14.
				if (portCandidate.IsInDirection(PortDirections.North))
				{
					num2 -= DirectionWeight;
				}

				if (portCandidate.IsInDirection(PortDirections.South))
				{
					num2 -= DirectionWeight;
				}

				if (portCandidate.IsInDirection(PortDirections.West))
				{
					num2 -= DirectionWeight;
				}

				if (portCandidate.IsInDirection(PortDirections.East))
				{
					num2 -= DirectionWeight;
				}

				// Keeps the smallest weight over all candidates. Because it starts from zero, a
				// null or empty collection yields 0.
				num = Math.Min(num2, num);
			}
		}

		return num;
	}
}
