/*
 * Runs as a layout stage around a core layout. Where an edge end has exactly one port candidate
 * and no port constraint, that candidate is turned into a temporary port constraint for the core
 * layout. During the core run, the graph's source and target constraint providers are replaced by
 * new edge maps holding either the existing constraint or the derived one. Afterwards the earlier
 * providers are registered again, or the keys are removed if there were none, and the temporary
 * maps are disposed.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;

internal class PortCandidateConstraintStage : LayoutStageBase
{
	/// <summary>
	/// Taken from the core layout only when it is a MultiStageLayout. Otherwise it keeps its
	/// previous value, which starts at 0, and every candidate conversion uses that value.
	/// </summary>
	private sbyte layoutOrientation;
	public PortCandidateConstraintStage()
	: base(null)
	{
	}
	public override void ApplyLayout(zaldaNia.Layout.LayoutGraph graph)
	{
		if (CoreLayout is MultiStageLayout)
		{
			layoutOrientation = (sbyte)((MultiStageLayout)CoreLayout).LayoutOrientation;
		}
		IDataProvider sourceCandidates = graph.GetDataProvider(PortCandidate.SourcePortCandidateCollectionDpKey);
		IDataProvider targetCandidates = graph.GetDataProvider(PortCandidate.TargetPortCandidateCollectionDpKey);
		// With no candidates on either end, the core layout runs on the graph unchanged.
		if (sourceCandidates == null && targetCandidates == null)
		{
			CoreLayout.ApplyLayout(graph);
			return;
		}
		IDataProvider oldSourceConstraints = graph.GetDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
		IDataProvider oldTargetConstraints = graph.GetDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
		// The new maps replace the old providers under the same keys, which is why the old
		// providers are read first and passed into GetPortConstraint.
		IEdgeMap sourceConstraintMap = graph.CreateEdgeMap();
		graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, sourceConstraintMap);
		IEdgeMap targetConstraintMap = graph.CreateEdgeMap();
		graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, targetConstraintMap);
		IEdgeCursor edgeCursor = graph.GetEdgeCursor();
		while (edgeCursor.Ok)
		{
			Edge edge = edgeCursor.Edge;
			sourceConstraintMap.Set(edge, GetPortConstraint(edge, true, oldSourceConstraints, oldTargetConstraints, sourceCandidates, targetCandidates, graph));
			targetConstraintMap.Set(edge, GetPortConstraint(edge, false, oldSourceConstraints, oldTargetConstraints, sourceCandidates, targetCandidates, graph));
			edgeCursor.Next();
		}
		// Restoring happens only after the core layout has returned. The maps are disposed after
		// their keys have been reset.
		CoreLayout.ApplyLayout(graph);
		if (oldSourceConstraints != null)
		{
			graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, oldSourceConstraints);
		}
		else
		{
			graph.RemoveDataProvider(PortConstraintKeys.SourcePortConstraintDpKey);
		}
		graph.DisposeEdgeMap(sourceConstraintMap);
		if (oldTargetConstraints != null)
		{
			graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, oldTargetConstraints);
		}
		else
		{
			graph.RemoveDataProvider(PortConstraintKeys.TargetPortConstraintDpKey);
		}
		graph.DisposeEdgeMap(targetConstraintMap);
	}
	/// <summary>
	/// An existing constraint always wins. A candidate is used only when exactly one is given for
	/// that end, so zero or several candidates leave the end without a constraint and return null.
	/// </summary>
	private PortConstraint GetPortConstraint(zaldaNia.Algorithms.Edge edge, bool source, IDataProvider oldSourceConstraints, IDataProvider oldTargetConstraints, IDataProvider sourceCandidates, IDataProvider targetCandidates, zaldaNia.Layout.LayoutGraph graph)
	{
		PortConstraint portConstraint = null;
		if (source && oldSourceConstraints != null)
		{
			portConstraint = (PortConstraint)oldSourceConstraints.Get(edge);
		}
		else if (!source && oldTargetConstraints != null)
		{
			portConstraint = (PortConstraint)oldTargetConstraints.Get(edge);
		}
		if (portConstraint == null)
		{
			if (source && sourceCandidates != null)
			{
				System.Collections.Generic.ICollection<object> candidateCollection = ReadOnlyCollections.AsReadOnlyCollection(sourceCandidates.Get(edge));
				if (candidateCollection != null && candidateCollection.Count == 1)
				{
					PortCandidate portCandidate = (PortCandidate)CollectionExtensions.AsIterator<object>(candidateCollection).GetValue();
					// A fixed candidate also sets the edge's relative port point to its offsets
					// for the current orientation, so the core layout starts from that point.
					if (portCandidate.Fixed)
					{
						double xOffset = portCandidate.GetXOffsetForLayoutOrientation((LayoutOrientation)layoutOrientation);
						double yOffset = portCandidate.GetYOffsetForLayoutOrientation((LayoutOrientation)layoutOrientation);
						graph.SetSourcePointRel(edge, new zaldaNia.Algorithms.Geometry.YPoint(xOffset, yOffset));
					}
					portConstraint = portCandidate.ToPortConstraintForLayoutOrientation((LayoutOrientation)layoutOrientation);
				}
			}
			else if (!source && targetCandidates != null)
			{
				System.Collections.Generic.ICollection<object> targetCandidateCollection = ReadOnlyCollections.AsReadOnlyCollection(targetCandidates.Get(edge));
				if (targetCandidateCollection != null && targetCandidateCollection.Count == 1)
				{
					PortCandidate targetPortCandidate = (PortCandidate)CollectionExtensions.AsIterator<object>(targetCandidateCollection).GetValue();
					if (targetPortCandidate.Fixed)
					{
						double targetXOffset = targetPortCandidate.GetXOffsetForLayoutOrientation((LayoutOrientation)layoutOrientation);
						double targetYOffset = targetPortCandidate.GetYOffsetForLayoutOrientation((LayoutOrientation)layoutOrientation);
						graph.SetTargetPointRel(edge, new zaldaNia.Algorithms.Geometry.YPoint(targetXOffset, targetYOffset));
					}
					portConstraint = targetPortCandidate.ToPortConstraintForLayoutOrientation((LayoutOrientation)layoutOrientation);
				}
			}
		}
		return portConstraint;
	}
}
