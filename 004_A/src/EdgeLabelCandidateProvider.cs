/*
 * Builds placement candidates for one edge label by asking its label model. When the provider is
 * enabled, it turns the label's current model parameter into a single candidate, or the model's
 * default parameter if none is set. When disabled, the model supplies its full candidate set
 * instead. The base class holds the resulting list, an order value and an enabled flag that starts
 * false.
 */
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

internal class EdgeLabelCandidateProvider : CandidateProviderBase
{
	internal IEdgeLabelLayout EdgeLabelLayout;

	public EdgeLabelCandidateProvider(int order, IEdgeLabelLayout edgeLabelLayout) : base(order)
	{
		// Mode 1 equals ModeSingle.
		mode = 1;
		EdgeLabelLayout = edgeLabelLayout;
	}

	public override void CalculateCandidates(LayoutGraph graph)
	{
		IEdgeLabelLayoutModel labelModel = EdgeLabelLayout.LabelModel;
		object obj = EdgeLabelLayout.ModelParameter;
		Edge edge = graph.GetOwner(EdgeLabelLayout);
		if (IsEnabled())
		{
			if (labelModel != null)
			{
				if (obj == null)
				{
					obj = labelModel.DefaultParameter;
				}
				IEdgeLayout edgeLayout = graph.GetEdgeLayout(edge);
				INodeLayout nodeLayout = graph.GetNodeLayout(edge.Source);
				INodeLayout nodeLayout2 = graph.GetNodeLayout(edge.Target);
				YOrientedRectangle yorientedRectangle = labelModel.GetLabelPlacement(EdgeLabelLayout.OrientedBox.Size, edgeLayout, nodeLayout, nodeLayout2, obj);
				PreferredPlacementDescriptor preferredPlacementDescriptor = EdgeLabelLayout.PreferredPlacementDescriptor;
				EdgeLabelCandidate candidate = new EdgeLabelCandidate(yorientedRectangle, obj, EdgeLabelLayout, preferredPlacementDescriptor.IsOnEdge);
				// A fresh one-element list replaces any earlier result rather than being appended
				// to.
				candidates = new YList();
				candidates.Add(candidate);
				return;
			}
		}
		else if (labelModel != null)
		{
			// With no label model in either branch, the list keeps whatever was stored before.
			candidates = labelModel.GetLabelCandidates(EdgeLabelLayout, graph.GetLayout(edge), graph.GetLayout(edge.Source), graph.GetLayout(edge.Target));
		}
	}

	public override void ResetParameter()
	{
		// The current parameter is discarded in favour of the model default.
		EdgeLabelLayout.ModelParameter = EdgeLabelLayout.LabelModel.DefaultParameter;
	}

	public override string ToString()
	{
		return EdgeLabelLayout.ToString();
	}
}

internal abstract class CandidateProviderBase
{
	public const int ModeNone = 0;
	public const int ModeSingle = 1;

	protected YList candidates;
	protected int mode;
	private bool enabled;
	private int order;

	public CandidateProviderBase(int order)
	{
		this.order = order;
		// A new provider takes the multi-candidate path until SetEnabled(true) is called.
		enabled = false;
	}

	public abstract void CalculateCandidates(LayoutGraph graph);
	public abstract void ResetParameter();

	public virtual int GetOrder()
	{
		return order;
	}

	public virtual YList GetCandidateList()
	{
		return candidates;
	}

	public virtual bool IsEnabled()
	{
		return enabled;
	}

	public virtual void SetEnabled(bool enabled)
	{
		this.enabled = enabled;
	}

	internal virtual void SetCandidateList(YList list)
	{
		candidates = list;
	}
}
