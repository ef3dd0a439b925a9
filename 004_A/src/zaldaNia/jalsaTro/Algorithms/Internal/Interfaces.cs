/*
 * Declares the contracts that connect the layout algorithms: layouters and layout phases that take
 * a LayoutGraph, cursors and iterators over items, a collection contract, and callbacks for path
 * search, cost evaluation, filtering and phase events. Only declarations are here; behavior lives
 * in implementing types such as FisheyeLayouter, which implements ILayouter.
 */
namespace zaldaNia.jalsaTro.Algorithms.Internal
{
	public interface INodePair
	{
		LayoutNode First { get; }
		int Index { get; }
		ItemKind Kind { get; }
		object Tag { get; }
		LayoutNode Second { get; }
	}

	internal interface IElementSink
	{
		void Accept(SinkElement element);
		SinkResult Result { get; }
	}

	internal interface ICostFunction
	{
		bool IsApplicable(CostElement element);
		double GetCost(CostElement element);
	}

	/// <summary>
	/// Declares both Insert and Add for placing items, alongside reads of the current item, index
	/// and size.
	/// </summary>
	public interface IListIterator : IIterator
	{
		void Insert(object item);
		bool Ok { get; }
		int Size();
		object Current();
		int Index();
		void Add(object item);
	}

	internal interface INodePriorityQueue
	{
		LayoutNode RemoveMin();
		bool IsEmpty();
		void Clear();
		void Add(LayoutNode node, int priority);
		void DecreasePriority(LayoutNode node, int priority);
	}

	internal interface IPathSearch
	{
		int Search(zaldaNia.jalsaTro.Algorithms.Graph graph, LayoutNode source, LayoutNode target, IDataMap firstMap, IDataMap secondMap, int limit, YList firstResult, YList secondResult, IDataMap thirdMap, IDataMap fourthMap);
	}

	internal interface IGraphFilter
	{
		bool Accepts(zaldaNia.jalsaTro.Algorithms.Graph graph);
		bool Accepts(ComponentElement element);
	}

	/// <summary>
	/// Extends both the non-generic ICollection and ICollection&lt;object&gt; and redeclares Count,
	/// Clear, Contains and Remove with matching signatures, so one public member of each name in an
	/// implementing class satisfies all the declarations at once.
	/// </summary>
	public interface IYCollection : System.Collections.ICollection, System.Collections.Generic.ICollection<object>
	{
		bool AddItem(object item);
		bool AddAll(IYCollection collection);
		void Clear();
		bool Contains(object o);
		bool ContainsAll(IYCollection collection);
		bool IsEmpty { get; }
		IIterator Iterator();
		bool Remove(object o);
		bool RemoveAll(IYCollection collection);
		bool RetainAll(IYCollection collection);
		int Count { get; }
		object[] ToArray();
		System.Array ToArray(System.Array array);
	}

	public interface ILabelItem : ILayoutItem
	{
		ILabelModel LabelModel { get; }
		ILabelModelParameter ModelParameter { get; }
	}

	internal interface IComponentHandler
	{
		ComponentElement Current { set; }
		void Begin();
		void End();
	}

	public interface IElementInfo
	{
		ElementCategory Category { get; }
		LayoutNode Node { get; }
		LayoutEdge Edge { get; }
		ItemRange SourceRange { get; }
		IYCollection SourceItems { get; }
		ItemRange TargetRange { get; }
		IYCollection TargetItems { get; }
		object Data { get; }
		object Group { get; }
		object Tag { get; }
		bool IsFixed { get; }
		bool IsVisible { get; }
		ElementDescriptor Descriptor { get; }
		bool Marked { get; set; }
	}

	internal interface ISegmentInfo
	{
		SideDescriptor SourceSide { get; }
		double SourceX { get; }
		double SourceY { get; }
		double SourceMin { get; }
		double SourceMax { get; }
		double SourceOffset { get; }
		double SourceLength { get; }
		SideDescriptor TargetSide { get; }
		double TargetX { get; }
		double TargetY { get; }
		double TargetMin { get; }
		double TargetMax { get; }
		double TargetOffset { get; }
		LayoutNode Owner { get; }
		bool IsHorizontal { get; }
		ISegmentInfo Opposite { get; }
		double MinLength { get; }
		double MaxLength { get; }
		bool IsFixed { get; }
		bool IsSourceFixed { get; }
		bool IsTargetFixed { get; }
		bool IsValid { get; }
	}

	/// <summary>
	/// Extends ICursor with the edge at the current position and moves to either end; the loops in
	/// the transform code drive it through Ok and Next.
	/// </summary>
	public interface EdgeCursor : ICursor
	{
		LayoutEdge Edge { get; }
		void ToFirst();
		void ToLast();
	}

	/// <summary>
	/// A layouter changes the given graph in place; GraphTransformer calls its preprocessing
	/// layouter's DoLayout without calling CanLayout first.
	/// </summary>
	public interface ILayouter
	{
		bool CanLayout(LayoutGraph graph);
		void DoLayout(LayoutGraph graph);
	}

	internal interface IPredicate
	{
		bool Accepts(object item);
	}

	internal interface IComponentWalker
	{
		ComponentElement Start { set; }
		int Depth { set; }
		void Reset();
		ComponentElement Current { get; }
		void Advance();
	}

	internal interface ISegmentCombiner
	{
		void Combine(RoutingContext context, RoutingSegment first, RoutingSegment second);
	}

	public interface ILayerStep
	{
		void Apply(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
	}

	/// <summary>
	/// Event hooks in before and after pairs around the layering, sequencing and drawing phases and
	/// around each element insertion, plus an Initialize call that receives the graph, layers and
	/// data provider.
	/// </summary>
	internal interface ILayoutPhaseListener
	{
		void Initialize(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider);
		void BeforeElementInserted(LayoutGraph graph, ILayer layer, IElementInfo info, IItemFactory itemFactory, LayoutNode node, LayoutEdge edge);
		void AfterElementInserted(LayoutGraph graph, ILayer layer, IElementInfo info, IItemFactory itemFactory, LayoutNode node, LayoutEdge edge);
		void BeforeLayering(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
		void AfterLayering(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
		void BeforeSequencing(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
		void AfterSequencing(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
		void BeforeDrawing(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
		void AfterDrawing(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
	}

	/// <summary>
	/// Takes the same graph, layers, data provider and item factory as ILayerStep and the
	/// listener's phase hooks.
	/// </summary>
	public interface ILayoutPhase
	{
		void Execute(LayoutGraph graph, ILayers layers, ILayoutDataProvider dataProvider, IItemFactory itemFactory);
	}
}
