/*
 * Keeps a NodeData for every node and an EdgeData for every edge in maps on one LayoutGraph, and
 * keeps running sums of node positions, squared positions, weights and squared weights. NodeData
 * setters update those sums on each move and notify the registered appliers, so means and
 * deviations never need a full pass over the nodes. Update rebuilds the counts and sums and adds
 * data for new nodes and edges, while RecalculateWeights recounts only weights and active nodes.
 * WriteBack copies the centers back to the graph as node locations, and Release disposes both maps
 * and must come last.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Layout.Organic;

/// <summary>
/// Holds the per-node and per-edge state of an organic layout run together
/// with running statistics over all node positions and weights.
/// </summary>
internal class OrganicLayoutState : ILayoutGraphView
{
	public const double DefaultWeight = 0.9;

	/// <summary>
	/// Counts the calls to Update; GetLevelCount returns it.
	/// </summary>
	protected int Iterations;
	private int nodeCount;
	private int activeNodeCount;
	private int edgeCount;
	/// <summary>
	/// Scratch point that GetMeanPosition overwrites and returns on every call, so a caller holding
	/// the result sees it change on the next call.
	/// </summary>
	private ILayoutTarget rootTarget;
	/// <summary>
	/// Sums of x, y and z over all nodes; positionSquareSum holds the sums of their squares.
	/// NodeData updates both on every position change.
	/// </summary>
	private ILayoutTarget positionSum;
	private ILayoutTarget positionSquareSum;
	private double weightSum;
	private double weightSquareSum;
	private double averageWeight;
	private LayoutGraph graph;
	private INodeMap nodeDataMap;
	private IEdgeMap edgeDataMap;
	/// <summary>
	/// Holds IResultApplier instances typed as object; FireNodeMoved copies them into a typed
	/// array.
	/// </summary>
	private IList<object> appliers;

	public OrganicLayoutState(LayoutGraph layoutGraph)
	{
		rootTarget = new Point3F();
		positionSum = new Point3F();
		positionSquareSum = new Point3F();
		// The list is created before Initialize because building NodeData moves each node, and
		// every move reaches FireNodeMoved, which reads this list.
		appliers = new ObjectArrayList();
		graph = layoutGraph;
		nodeDataMap = layoutGraph.CreateNodeMap();
		edgeDataMap = layoutGraph.CreateEdgeMap();
		// Needs graph and both maps set first: NodeData reads owner.graph for its layout, and
		// EdgeData looks up the NodeData of its end nodes.
		Initialize();
	}

	public virtual void AddApplier(IResultApplier applier)
	{
		// Duplicates are allowed, and a duplicated applier is called once per entry.
		appliers.Add(applier);
	}

	public virtual void RemoveApplier(IResultApplier applier)
	{
		// IndexOf finds the first match only, so one call removes one entry of a duplicated
		// applier; an unknown applier is ignored.
		int index = appliers.IndexOf(applier);
		if (index < 0)
		{
			return;
		}
		CollectionExtensions.TakeAt<object>(appliers, index);
	}

	internal virtual void FireNodeMoved(INodeView view, double oldX, double oldY, double oldZ, double newX, double newY, double newZ)
	{
		if (CollectionExtensions.IsEmptyCollection<object>(appliers))
		{
			return;
		}
		// The state is built only when there is at least one applier, so moves with no listeners
		// cost no allocation.
		NodeStates.NodeState state = new NodeStates.NodeState(this, view, oldX, oldY, oldZ, newX, newY, newZ);
		// Appliers run on a copy, so an applier that adds or removes appliers does not change this
		// loop.
		IResultApplier[] snapshot = new IResultApplier[appliers.Count];
		CollectionExtensions.CopyToArray<object>(appliers, snapshot);
		for (int i = 0; i < snapshot.Length; i++)
		{
			snapshot[i].Apply(state);
		}
	}

	private void InitNodeData(LayoutGraph layoutGraph)
	{
		INodeCursor nc = layoutGraph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			nodeDataMap.Set(node, CreateNodeData(node));
			nc.Next();
		}
		// Every new NodeData starts with weight 0.9, so these are its sums without a pass: 10
		// nodes give weightSum 9 and weightSquareSum 8.1, since 0.81 is 0.9 squared.
		weightSum = nodeCount * DefaultWeight;
		weightSquareSum = 0.81 * nodeCount;
		// Initialize sets activeNodeCount to nodeCount first, so with 10 nodes averageWeight
		// starts at 9 / 10 = 0.9.
		UpdateAverageEnergy();
	}

	public virtual int GetActiveNodeCount()
	{
		return activeNodeCount;
	}

	public virtual void SetActiveNodeCount(int count)
	{
		// This count only holds until the next Update or RecalculateWeights, which count the
		// active nodes again.
		activeNodeCount = count;
		UpdateAverageEnergy();
	}

	private void InitEdgeData(LayoutGraph layoutGraph)
	{
		// Runs after InitNodeData, so each EdgeData finds the NodeData of its source and target.
		IEdgeCursor ec = layoutGraph.GetEdgeCursor();
		while (ec.Ok)
		{
			Edge edge = ec.Edge;
			edgeDataMap.Set(edge, CreateEdgeData(edge));
			ec.Next();
		}
	}

	protected internal virtual void Update()
	{
		// Nodes are refreshed before edges, so NodeData for a new node exists before any new
		// EdgeData looks it up.
		Iterations++;
		RefreshNodes();
		RefreshEdges();
	}

	private void RefreshEdges()
	{
		// Adds data only for edges that have none; entries of edges already in the map stay as
		// they are.
		edgeCount = graph.EdgeCount;
		IEdgeCursor ec = graph.GetEdgeCursor();
		while (ec.Ok)
		{
			Edge edge = ec.Edge;
			IEdgeView view = (IEdgeView) edgeDataMap.Get(edge);
			if (view == null)
			{
				view = CreateEdgeData(edge);
				edgeDataMap.Set(edge, view);
			}
			ec.Next();
		}
	}

	private EdgeData CreateEdgeData(Edge edge)
	{
		return new EdgeData(this, edge);
	}

	private void RefreshNodes()
	{
		nodeCount = graph.NodeCount;
		// Sums restart from zero and are rebuilt from the current data of every node in the graph.
		activeNodeCount = 0;
		weightSum = 0d;
		weightSquareSum = 0d;
		positionSum.Reset();
		positionSquareSum.Reset();
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			NodeData data = (NodeData) nodeDataMap.Get(node);
			// Nodes added after construction get data here; creating it also moves them, which
			// already adds them to the position sums, so the loop skips their positions.
			bool isNew = false;
			if (data == null)
			{
				data = CreateNodeData(node);
				nodeDataMap.Set(node, data);
				isNew = true;
			}
			// A node counts as active while the value from GetEnergy is below 1.
			if (data.GetEnergy() < 1d)
			{
				activeNodeCount++;
			}
			double weight = data.GetWeight();
			weightSum += weight;
			weightSquareSum += weight * weight;
			ISegmentMetrics position = data.GetTarget();
			if (!isNew)
			{
				positionSum.SetParent(position);
				double x = position.X();
				positionSquareSum.SetX(positionSquareSum.X() + x * x);
				double y = position.Y();
				positionSquareSum.SetY(positionSquareSum.Y() + y * y);
				double z = position.Z();
				positionSquareSum.SetZ(positionSquareSum.Z() + z * z);
			}
			nc.Next();
		}
		UpdateAverageEnergy();
	}

	/// <summary>
	/// Recounts weights and active nodes without touching position sums or creating data. A node
	/// with no NodeData counts as active with weight 0.9, so 3 such nodes add 2.7 to weightSum.
	/// </summary>
	internal virtual void RecalculateWeights()
	{
		nodeCount = graph.NodeCount;
		activeNodeCount = 0;
		weightSum = 0d;
		weightSquareSum = 0d;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			NodeData data = (NodeData) nodeDataMap.Get(node);
			if (data == null || data.GetEnergy() < 1d)
			{
				activeNodeCount++;
			}
			double weight = data == null ? DefaultWeight : data.GetWeight();
			weightSum += weight;
			weightSquareSum += weight * weight;
			nc.Next();
		}
		UpdateAverageEnergy();
	}

	protected virtual NodeData CreateNodeData(Node node)
	{
		return new NodeData(this, node);
	}

	/// <summary>
	/// Returns the number of Update calls, not a value from the graph.
	/// </summary>
	public virtual int GetLevelCount()
	{
		return Iterations;
	}

	public virtual double GetWeightDeviation()
	{
		// Uses graph.N as the count, where the mean methods use nodeCount.
		return MathHelper.StandardDeviation(graph.N, weightSum, weightSquareSum);
	}

	public virtual double GetXDeviation()
	{
		return MathHelper.StandardDeviation(graph.N, positionSum.X(), positionSquareSum.X());
	}

	public virtual double GetYDeviation()
	{
		return MathHelper.StandardDeviation(graph.N, positionSum.Y(), positionSquareSum.Y());
	}

	public virtual double GetZDeviation()
	{
		return MathHelper.StandardDeviation(graph.N, positionSum.Z(), positionSquareSum.Z());
	}

	internal void UpdateAverageEnergy()
	{
		// Divides the total weight of all nodes by the active count only: weightSum 9 with 6
		// active nodes gives 1.5; no active nodes give 0.
		averageWeight = activeNodeCount > 0 ? weightSum / activeNodeCount : 0d;
	}

	public virtual ISegmentMetrics GetMeanPosition()
	{
		rootTarget.SetX(GetMeanX());
		rootTarget.SetY(GetMeanY());
		rootTarget.SetZ(GetMeanZ());
		return rootTarget;
	}

	public virtual double GetMeanX()
	{
		// With no nodes the mean is 0; otherwise positionSum.X 300 over 3 nodes gives 100.
		if (nodeCount <= 0)
		{
			return 0d;
		}
		return positionSum.X() / nodeCount;
	}

	public virtual double GetMeanY()
	{
		if (nodeCount <= 0)
		{
			return 0d;
		}
		return positionSum.Y() / nodeCount;
	}

	public virtual double GetMeanZ()
	{
		if (nodeCount <= 0)
		{
			return 0d;
		}
		return positionSum.Z() / nodeCount;
	}

	public virtual INodeView GetNodeView(Node node)
	{
		return (INodeView) nodeDataMap.Get(node);
	}

	public virtual NodeData GetNodeData(Node node)
	{
		return (NodeData) nodeDataMap.Get(node);
	}

	private void Initialize()
	{
		edgeCount = graph.EdgeCount;
		nodeCount = graph.NodeCount;
		activeNodeCount = nodeCount;
		InitNodeData(graph);
		InitEdgeData(graph);
	}

	public virtual void WriteBack()
	{
		// z is written only when the provider under the z key also accepts values.
		IDataProvider zProvider = graph.GetDataProvider(OrganicLayout.ZCoordinateDpKey);
		IDataAcceptor zAcceptor = zProvider as IDataAcceptor;
		INodeCursor nc = graph.GetNodeCursor();
		while (nc.Ok)
		{
			Node node = nc.Node;
			NodeData data = GetNodeData(node);
			INodeLayout layout = graph.GetLayout(node);
			// NodeData holds centers while the layout wants the top left corner: center x 100 with
			// width 40 gives x 80.
			layout.SetLocation(data.GetX() - layout.Width / 2d, data.GetY() - layout.Height / 2d);
			if (zAcceptor != null)
			{
				zAcceptor.SetDouble(node, data.GetZ());
			}
			nc.Next();
		}
	}

	internal virtual int GetEdgeCount()
	{
		return edgeCount;
	}

	public virtual LayoutGraph GetLayoutGraph()
	{
		return graph;
	}

	public virtual double GetAverageWeight()
	{
		return averageWeight;
	}

	public virtual int GetNodeCount()
	{
		return nodeCount;
	}

	public virtual double GetAspectRatio()
	{
		// Twice each deviation; a zero x deviation makes this double division yield infinity or
		// NaN rather than throw.
		double height = GetYDeviation() * 2d;
		double width = GetXDeviation() * 2d;
		return height / width;
	}

	public virtual IEdgeView GetEdgeView(Edge edge)
	{
		return (IEdgeView) edgeDataMap.Get(edge);
	}

	public virtual EdgeData GetEdgeData(Edge edge)
	{
		return (EdgeData) edgeDataMap.Get(edge);
	}

	// The names the stages and the layouter call these members by.
	public virtual void ReleaseGraph(LayoutGraph layoutGraph) => Release(layoutGraph);
	/// <summary>
	/// UpdateSizes and UpdateMobility below both map to RecalculateWeights.
	/// </summary>
	public virtual void ResetNodes() => WriteBack();
	public virtual void Rebuild() => Update();
	public virtual void UpdateSizes() => RecalculateWeights();
	public virtual void UpdateMobility() => RecalculateWeights();
	public virtual void SetMobileNodeCount(int count) => SetActiveNodeCount(count);

	public virtual void Release(LayoutGraph layoutGraph)
	{
		// Only the graph the state was built on can release it.
		if (layoutGraph != graph)
		{
			throw new InvalidOperationException();
		}
		layoutGraph.DisposeNodeMap(nodeDataMap);
		nodeDataMap = null;
		layoutGraph.DisposeEdgeMap(edgeDataMap);
		edgeDataMap = null;
		// After this the maps and graph are null, so no other member can be used.
		graph = null;
	}

	public class EdgeData : IEdgeView
	{
		private Edge edge;
		private NodeData sourceData;
		private NodeData targetData;
		private ILayoutTarget delta;
		private readonly OrganicLayoutState owner;
		/// <summary>
		/// Gap wanted between the node borders; GetPreferredCenterDistance adds both radii to it.
		/// </summary>
		private double preferredLength = 50d;

		internal EdgeData(OrganicLayoutState owner, Edge edge)
		{
			this.owner = owner;
			delta = new Point3F();
			this.edge = edge;
			// These NodeData references are fixed here, so the end nodes must already have data
			// when the edge data is built.
			sourceData = this.owner.GetNodeData(edge.Source);
			targetData = this.owner.GetNodeData(edge.Target);
		}

		public virtual double GetPreferredLength()
		{
			return preferredLength;
		}

		public virtual void SetPreferredLength(double length)
		{
			preferredLength = length;
		}

		public virtual double GetPreferredCenterDistance()
		{
			// Radii 10 and 15 with the default 50 give a wanted center distance of 75.
			return sourceData.GetRadius() + targetData.GetRadius() + preferredLength;
		}

		public virtual Edge GetEdge()
		{
			return edge;
		}

		public virtual Node GetSourceNode()
		{
			return edge.Source;
		}

		public virtual Node GetTargetNode()
		{
			return edge.Target;
		}

		internal virtual NodeData GetSourceData()
		{
			return sourceData;
		}

		internal virtual NodeData GetTargetData()
		{
			return targetData;
		}

		public virtual INodeView GetSourceView()
		{
			return sourceData;
		}

		public virtual INodeView GetTargetView()
		{
			return targetData;
		}

		public virtual double GetCurrentLength()
		{
			// Reuses the delta field as scratch, so no point is allocated per call.
			sourceData.GetTarget().Combine(targetData.GetTarget(), delta);
			return Math.Abs(delta.Length());
		}
	}

	public class NodeData : INodeView
	{
		private ILayoutTarget position;
		private double width;
		private double height;
		private ILayoutTarget force;
		private Node node;
		private double energy;
		private double radius;
		private INodeView nextView;
		/// <summary>
		/// Fixed and selected are bits 1 and 2 that SetFixed and SetSelected combine, with 3
		/// meaning both; Collapse and Lock replace the whole state with 4 or 5.
		/// </summary>
		private const short StateDefault = 0;
		private const short FixedFlag = 1;
		private const short SelectedFlag = 2;
		private const short FixedSelected = 3;
		private const short StateCollapsed = 4;
		private const short StateLocked = 5;
		private short state;
		private double mass;
		private readonly OrganicLayoutState owner;
		/// <summary>
		/// Matches DefaultWeight, which InitNodeData relies on when it sets the weight sums without
		/// reading each node.
		/// </summary>
		private double weight = 0.9;

		internal NodeData(OrganicLayoutState owner, Node node)
		{
			this.owner = owner;
			position = new Point3F();
			force = new Point3F();
			this.node = node;
			InitFromLayout();
		}

		public virtual bool IsVisible()
		{
			// A node counts as visible only while another view is linked after it.
			return nextView != null;
		}

		public virtual bool IsSelected()
		{
			// Compares the whole state, so a collapsed or locked node never counts as selected.
			return state == SelectedFlag || state == FixedSelected;
		}

		public virtual void SetSelected(bool selected)
		{
			if (selected)
			{
				state |= SelectedFlag;
				return;
			}
			state &= ~SelectedFlag;
		}

		public virtual INodeView GetNextView()
		{
			return nextView;
		}

		public virtual void SetNextView(INodeView view)
		{
			nextView = view;
		}

		public virtual bool IsFixed()
		{
			return state == FixedFlag || state == FixedSelected;
		}

		public virtual void SetFixed(bool isFixed)
		{
			if (isFixed)
			{
				state |= FixedFlag;
				return;
			}
			state &= ~FixedFlag;
		}

		public virtual bool IsCollapsed()
		{
			return state == StateCollapsed;
		}

		public virtual bool IsLocked()
		{
			return state == StateLocked;
		}

		public virtual void Lock()
		{
			state = StateLocked;
		}

		public virtual void Collapse()
		{
			state = StateCollapsed;
		}

		public virtual void InitFromLayout()
		{
			INodeLayout layout = owner.graph.GetLayout(node);
			SetSize(layout.Width, layout.Height);
			// The layout gives the top left corner; the stored position is the center, with z 0. X
			// 20 and width 40 give x 40. Going through SetPosition adds the node to the owner's
			// sums and notifies the appliers.
			SetPosition(layout.X + layout.Width / 2d, layout.Y + layout.Height / 2d, 0d);
		}

		public virtual void SetSize(double newWidth, double newHeight)
		{
			width = newWidth;
			height = newHeight;
			UpdateRadius();
		}

		private void UpdateRadius()
		{
			// Half the mean of width and height: 40 by 20 gives 15. SetRadius overrides it until
			// the next SetSize or RefreshRadius.
			radius = (width + height) / 4d;
		}

		public virtual void RefreshRadius()
		{
			UpdateRadius();
		}

		private void UpdateSumX(double oldValue, double newValue)
		{
			// Moving the old value out of the sums and the new one in keeps them exact without a
			// full pass: old 10 and new 13 add 3 to the sum and 169 - 100 = 69 to the square sum.
			owner.positionSum.SetX(owner.positionSum.X() - oldValue + newValue);
			owner.positionSquareSum.SetX(owner.positionSquareSum.X() + (newValue * newValue - oldValue * oldValue));
		}

		private void UpdateSumY(double oldValue, double newValue)
		{
			owner.positionSum.SetY(owner.positionSum.Y() - oldValue + newValue);
			owner.positionSquareSum.SetY(owner.positionSquareSum.Y() + (newValue * newValue - oldValue * oldValue));
		}

		private void UpdateSumZ(double oldValue, double newValue)
		{
			owner.positionSum.SetZ(owner.positionSum.Z() - oldValue + newValue);
			owner.positionSquareSum.SetZ(owner.positionSquareSum.Z() + (newValue * newValue - oldValue * oldValue));
		}

		public virtual void SetPosition(double x, double y, double z)
		{
			// The old coordinates are read before any change, so the event carries both the old
			// and the new place.
			double oldX = position.X();
			double oldY = position.Y();
			double oldZ = position.Z();
			UpdateSumX(position.X(), x);
			position.SetX(x);
			UpdateSumY(position.Y(), y);
			position.SetY(y);
			UpdateSumZ(position.Z(), z);
			position.SetZ(z);
			// One event per call, even though all three coordinates may change.
			owner.FireNodeMoved(this, oldX, oldY, oldZ, x, y, z);
		}

		public virtual ISegmentMetrics GetTarget()
		{
			return position;
		}

		public virtual void SetTarget(ISegmentMetrics target)
		{
			SetPosition(target.X(), target.Y(), target.Z());
		}

		public virtual void SetX(double x)
		{
			double oldX = position.X();
			UpdateSumX(position.X(), x);
			position.SetX(x);
			owner.FireNodeMoved(this, oldX, position.Y(), position.Z(), x, position.Y(), position.Z());
		}

		public virtual void SetY(double y)
		{
			double oldY = position.Y();
			UpdateSumY(position.Y(), y);
			position.SetY(y);
			owner.FireNodeMoved(this, position.X(), oldY, position.Z(), position.X(), y, position.Z());
		}

		public virtual void SetZ(double z)
		{
			double oldZ = position.Z();
			UpdateSumZ(position.Z(), z);
			position.SetZ(z);
			owner.FireNodeMoved(this, position.X(), position.Y(), oldZ, position.X(), position.Y(), z);
		}

		public virtual double GetX()
		{
			return position.X();
		}

		public virtual double GetY()
		{
			return position.Y();
		}

		public virtual double GetZ()
		{
			return position.Z();
		}

		public virtual double GetHeight()
		{
			return height;
		}

		public virtual double GetWidth()
		{
			return width;
		}

		public virtual double GetWeight()
		{
			return weight;
		}

		public virtual void SetWeight(double newWeight)
		{
			// The sums are updated before the field, so the old weight is still known; this also
			// refreshes the owner's average weight.
			UpdateWeightSums(weight, newWeight);
			weight = newWeight;
		}

		private void UpdateWeightSums(double oldValue, double newValue)
		{
			owner.weightSum += newValue - oldValue;
			owner.weightSquareSum += newValue * newValue - oldValue * oldValue;
			owner.UpdateAverageEnergy();
		}

		public virtual void ResetForce()
		{
			force.Reset();
		}

		public virtual ISegmentMetrics GetForce()
		{
			return force;
		}

		public virtual void AddForce(ISegmentMetrics value)
		{
			force.SetParent(value);
		}

		public virtual void OffsetPosition(ISegmentMetrics offset)
		{
			// One SetPosition call, so an offset fires a single move event rather than one per
			// axis.
			SetPosition(offset.X() + position.X(), offset.Y() + position.Y(), offset.Z() + position.Z());
		}

		public virtual void MoveTo(ISegmentMetrics target)
		{
			SetPosition(target.X(), target.Y(), target.Z());
		}

		public virtual Node GetNode()
		{
			return node;
		}

		public virtual double GetEnergy()
		{
			return energy;
		}

		public virtual void SetEnergy(double value)
		{
			energy = value;
		}

		public virtual double GetRadius()
		{
			return radius;
		}

		public virtual void SetRadius(double value)
		{
			radius = value;
		}

		public virtual double GetMass()
		{
			return mass;
		}

		public virtual void SetMass(double value)
		{
			mass = value;
		}

		public virtual double GetLeft()
		{
			// Left edge of the node box around its center; GetRight, GetTop and GetBottom give
			// the other edges.
			return GetX() - width / 2d;
		}

		public virtual double GetRight()
		{
			return GetX() + width / 2d;
		}

		public virtual double GetTop()
		{
			return GetY() - height / 2d;
		}

		public virtual double GetBottom()
		{
			return GetY() + height / 2d;
		}

		/// <summary>
		/// Takes the node out of the layout: other nodes no longer repel it (IsSelected).
		/// </summary>
		public virtual void Remove()
		{
			// From state 0 this gives 3, so both IsFixed and IsSelected report true; from a
			// collapsed or locked state the result matches neither check.
			SetFixed(true);
			SetSelected(true);
		}

		internal virtual ILayoutTarget GetForceVector()
		{
			// Returns the same object as GetForce, typed so that internal callers can change it in
			// place.
			return force;
		}
	}
}
