/*
 * Runs a layered graph layout. ApplyLayoutCore builds per-node and per-edge layout data through a
 * HierarchicItemFactory, may reverse cycle edges chosen by critical priority, and assigns layers
 * either recursively for grouped graphs or incrementally from hints. It then orders the nodes in
 * each layer, allocates ports, computes coordinates, routes edges and undoes its temporary graph
 * changes in a finally block. The layerer, sequencer, port allocator, port constraint optimizer,
 * node placer and distance calculator are created on first property access by overridable factory
 * methods and then cached. Most switches come from keys in an algorithm property map, and each
 * read tests the value's runtime type, so a mistyped value falls back to a default. When a finite
 * MaximumDuration is set, the layering, sequencing, placement and routing phases each get a share
 * of the remaining time through helpers that only recognise specific implementation types, and the
 * original limits are put back afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms.Util;
using zaldaNia.Layout.Grid;
using zaldaNia.Layout.Grouping;
using zaldaNia.Layout.Hierarchic.Incremental;
namespace zaldaNia.Layout.Hierarchic
{
	/// <summary>
	///
	/// HierarchicLayoutCore is the default implement of the hierarchic layout algorithm that
	/// supports advanced features like incremental layout, labeling, group layout, edge group
	/// layout, subcomponent layout stages, path-based layout constraints, layout with an existing
	/// reference, component layout. Individual steps of the layout process can be configured using the
	/// designated setters. HierarchicLayoutCore can be configured to not consider features like group layout
	/// etc by simply not providing the required data.
	/// 
	/// </summary>
	/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayout"/>
	/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHintsDpKey"/>
	public class HierarchicLayoutCore : MultiStageLayout
	{
		/// <summary>
		///
		/// Key used to register node data instances that provide incremental layout hints for nodes.
		/// Providing a data provider for this key is optional. If there is no provider or if the
		/// provider returns null for a queried item the item will be layouted non-incrementally.
		/// <p>
		/// The value objects of this data provider should contain an encoding of all layer and
		/// sequence hints provided for the nodes of the graph as well as layout hints for the non-tree
		/// edges. The see <see cref="zaldaNia.Layout.Hierarchic.IIncrementalHintsFactory"/> interface offers
		/// additional means to create such hints.
		/// Note that hints are retrieved with respect to the unmodified input graph. A modification of
		/// the values provided by this DataProvider after a layout run does not have any
		/// effect on subsequent runs.
		/// </p>
		/// </summary>
		public static readonly GraphObjectDpKey<object> IncrementalHintsDpKey = new GraphObjectDpKey<object>(typeof(HierarchicLayoutCore),"IncrementalHintsDpKey");

		/// <summary>
		///
		/// Key used to register <see cref="zaldaNia.Layout.Hierarchic.EdgeLayoutDescriptor"/> instances that contain
		/// information about how certain edges should be laid out.
		/// Providing a data provider for this key is optional. If there is no provider or if the
		/// provider returns null for a queried item it is assumed that the item should be laid out
		/// with default settings.
		/// <p>
		/// Note that the layout descriptors are retrieved with respect to the unmodified input graph.
		/// A modification of the values provided by this DataProvider after a layout
		/// run does not have any effect on subsequent runs.
		/// </p>
		/// </summary>
		public static readonly EdgeDpKey<EdgeLayoutDescriptor> EdgeLayoutDescriptorDpKey = new EdgeDpKey<EdgeLayoutDescriptor>(typeof(HierarchicLayoutCore),"EdgeLayoutDescriptorDpKey");

		/// <summary>
		///
		/// Key used to register <see cref="zaldaNia.Layout.Hierarchic.NodeLayoutDescriptor"/> instances that contain
		/// information about how certain nodes or node groups should be laid out.
		/// Providing a data provider for this key is optional. If there is no provider or if the
		/// provider returns null for a queried item it is assumed that the item should be laid out
		/// with default settings.
		/// <p>
		/// Note that the layout descriptors are retrieved with respect to the unmodified input graph. A
		/// modification of the values provided by this DataProvider after a layout
		/// run does not have any effect on subsequent runs.
		/// </p>
		/// </summary>
		public static readonly NodeDpKey<NodeLayoutDescriptor> NodeLayoutDescriptorDpKey = new NodeDpKey<NodeLayoutDescriptor>(typeof(HierarchicLayoutCore),"NodeLayoutDescriptorDpKey");

		/// <summary>
		///
		/// Key used to register <see cref="zaldaNia.Layout.Hierarchic.SwimlaneDescriptor"/> instances that contain
		/// information about the swimlanes of certain nodes or node groups.
		/// Providing a data provider for this key is optional. If there is no provider or if the
		/// provider returns null for a queried item it is assumed that the item should be laid out
		/// with default settings.
		/// <p>
		/// Note that the descriptors are retrieved with respect to the unmodified input graph. A
		/// modification of the values provided by this DataProvider after a layout
		/// run does not have any effect on subsequent runs.
		/// </p>
		/// </summary>
		public static readonly NodeDpKey<SwimlaneDescriptor> SwimlaneDescriptorDpKey = new NodeDpKey<SwimlaneDescriptor>(typeof(HierarchicLayoutCore),"SwimlaneDescriptorDpKey");

		/// <summary>
		///
		/// Key used to register data providers that receive the topological layering of the input graph.
		/// <p>
		/// When this DataProvider is registered with the <see cref="zaldaNia.Layout.LayoutGraph"/> instance during
		/// layout execution, the computed layer index is assigned to each node. Layers that only hold
		/// group border nodes are not counted. If this DataProvider implements the
		/// <see cref="zaldaNia.Algorithms.IDataAcceptor"/> interface its <see cref="zaldaNia.Algorithms.IDataAcceptor"/> method
		/// will be used to write back the resulting layer index.
		/// </p>
		/// </summary>
		public static readonly NodeDpKey<int> LayerIndexDpKey = new NodeDpKey<int>(typeof(HierarchicLayoutCore),"LayerIndexDpKey");

		/// <summary>
		///
		/// Key used to register data providers that receive the sequential order of the nodes within
		/// the input graph's topological layering.
		/// <p>
		/// When this DataProvider is registered with the <see cref="zaldaNia.Layout.LayoutGraph"/> instance during
		/// layout execution, the topological node order is assigned to each node. If this
		/// DataProvider implements the <see cref="zaldaNia.Algorithms.IDataAcceptor"/> interface its
		/// <see cref="zaldaNia.Algorithms.IDataAcceptor"/> method will be used to write back the resulting node order
		/// information.
		/// </p>
		/// </summary>
		public static readonly NodeDpKey<int> SequenceIndexDpKey = new NodeDpKey<int>(typeof(HierarchicLayoutCore),"SequenceIndexDpKey");

		/// <summary>
		///
		/// Key used to register data providers that specify whether a node belongs to the set of
		/// incrementally layouted elements.
		/// </summary>
		public static readonly NodeDpKey<bool> IncrementalNodesDpKey = new NodeDpKey<bool>(typeof(HierarchicLayoutCore),"IncrementalNodesDpKey");

		/// <summary>
		/// Filled lazily by CreateIncrementalHintsFactory and returned on every later call, so all
		/// callers share one factory whose hints are the static IncrementalHint instances.
		/// </summary>
		private IIncrementalHintsFactory incrementalHintsFactory;
		/// <summary>
		/// This and the following strategy fields stay null until the matching property getter
		/// first runs and fills them from its Create method; after that the cached instance is
		/// reused across layout runs, so settings applied to it during one run carry into the next.
		/// </summary>
		private ILayerer layerer;
		private ISequencer sequencer;
		private IPortAllocator portAllocator;
		private IPortConstraintOptimizer portConstraintOptimizer;
		private IDrawingDistanceCalculator drawingDistanceCalculator;
		private INodePlacer nodePlacer;
		/// <summary>
		/// Handed to the GridSnapper built near the start of each run; there is no range check, and
		/// an unset value is 0.
		/// </summary>
		private double gridSpacing;
		/// <summary>
		/// Option bag read through GetAlgorithmProperty; besides the reads in this class, the whole
		/// map is passed to SubgraphLayerSequencer.Configure, SameLayerEdgeHandler.ApplyOptions and
		/// HierarchicEdgeRouter.ApplySettings, so those components read their keys from the same
		/// map.
		/// </summary>
		private IDictionary<Object, Object> algorithmProperties;
		/// <summary>
		/// Set only when the graph has a sub-component id provider; PublishLayers and
		/// PublishSequences use it to give collapsed nodes the index of the node that represents
		/// them, and the finally block of ApplyLayoutCore restores the collapsed nodes through it.
		/// </summary>
		private NodeCollapser nodeCollapser;

		/// <summary>
		/// Int64.MaxValue means no time budget; any other value makes ApplyLayoutCore split the
		/// budget into per-phase shares measured from the start time of the run.
		/// </summary>
		private long maximumDuration = Int64.MaxValue;

		/// <summary>
		///
		/// Creates a new instance of HierarchicLayoutCore with default layout capabilities
		/// and configuration settings.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.Layerer"/>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.Sequencer"/>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.PortAllocator"/>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.DrawingDistanceCalculator"/>
		public HierarchicLayoutCore()
		{
			// Backing store for GetAlgorithmProperty and SetAlgorithmProperty; it starts empty, so
			// every property read in this class takes its built-in default until a value is set.
			algorithmProperties = new HashMap();
			// These MultiStageLayout stages are turned off; self-loops are handled inside
			// ApplyLayoutCore by the HierarchicSelfLoopRouter instead.
			ParallelEdgeRouterEnabled = false;
			SelfLoopRouterEnabled = false;
			ComponentLayoutEnabled = false;
			HideGroupsStageEnabled = false;

            // CreateLabelLayout is virtual and read from the constructor, so a subclass override
            // runs before the subclass constructor body; if it returns null, the labeling stage is
            // set to null and LabelingEnabled is not switched on here.
            ILayoutStage labeling = CreateLabelLayout;
            Labeling = labeling;
            if (labeling != null) LabelingEnabled = true;

            // The orientation stage is told not to consider edge labels; ApplyLayoutCore installs
            // orientation-adjusted providers itself from the orientation and mirror mask
            // properties.
            OrientationLayout orientationLayout = new OrientationLayout();
		    orientationLayout.ConsiderEdgeLabels = false;
            OrientationLayout = orientationLayout;
		}

		/// <summary>
		///
		/// Returns the <code>ILayoutStage</code> responsible for <code>Labeling</code>.
		/// </summary>
		/// <returns>A new instance of type <code>LabelLayoutTranslator</code></returns>
		/// <seealso cref="LabelLayoutTranslator"/>
	    protected virtual ILayoutStage CreateLabelLayout
	    {
	        get
	        {
	            // Node labels are translated for the core but are not written back by this stage.
	            return new LabelLayoutTranslator() {WriteBackNodeLabels = false, TranslateNodeLabels = true};
	        }
		}

		/// <summary>
		///
		/// Creates an <see cref="zaldaNia.Layout.Hierarchic.ILayerer"/> that is used to compute the topological
		/// layering of the graph.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.Layerer"/>
        protected virtual ILayerer CreateLayerer()
		{
			// The WeightedLayerer sits inside a MultiComponentLayerer; GetLayeringDuration and
			// SetLayeringDuration unwrap exactly this nesting, optionally through a
			// DelegatingLayerer, to reach its MaximumDuration.
			return new MultiComponentLayerer(new WeightedLayerer(null));
		}

        /// <summary>
		///
		/// Specifies whether each graph component should be handled independently.
		/// By default, this option is disabled.
		/// </summary>
	    public override bool ComponentLayoutEnabled
        {
		    get { return base.ComponentLayoutEnabled; }
		    set { base.ComponentLayoutEnabled = value; }
		}

        /// <summary>
		///
		/// Specifies the maximum duration of the layout algorithm.
		///
		/// If <code>maximumDuration</code> is equal to <code>Int64.MaxValue</code> (default) the algorithm will be
		/// computed until its termination.
		/// </summary>
		/// <exception cref="System.ArgumentException">if a negative value is specified
		/// </exception>
	    public virtual long MaximumDuration {
		    get { return maximumDuration; }
		    set {
		        // Zero is accepted; with a budget of 0 every phase share computed in
		        // ApplyLayoutCore comes out as 0, for example the layering share becomes Min(0,
		        // original limit).
		        if (value < 0L) throw new ArgumentException("Negative Maximum Duration");
		        maximumDuration = value;
		    }
		}

		/// <summary>
		///
		/// Creates an <see cref="zaldaNia.Layout.Hierarchic.ISequencer"/> that is used to compute the sequence of the
		/// nodes within the layers of the graph.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.Sequencer"/>
        protected virtual ISequencer CreateSequencer()
		{
			// Its Transposition and GroupTransposition flags are copied into the subgraph
			// sequencer by CreateSubgraphLayerSequencer, and its MaximumDuration is the limit the
			// sequencing budget adjusts.
			return new DefaultLayerSequencer();
		}


		/// <summary>
		///
		/// Creates an <see cref="zaldaNia.Layout.Hierarchic.IDrawingDistanceCalculator"/> that is used to compute the
		/// distances between the graph's elements in the resulting drawing of the algorithm.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.DrawingDistanceCalculator"/>
		/// <seealso cref="DefaultDrawingDistanceCalculator"/>
		protected virtual IDrawingDistanceCalculator CreateDrawingDistanceCalculator()
		{
			// ReorderExactCoordinateNodes reads node, edge and node-to-edge spacing from this
			// type; with any other calculator it falls back to fixed distances of 10, 5 and 5.
			return new DefaultDrawingDistanceCalculator();
		}

		/// <summary>
		///
		/// Creates a new <see cref="zaldaNia.Layout.Hierarchic.IPortAllocator"/>.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.PortAllocator"/>
		protected virtual IPortAllocator CreatePortAllocator()
		{
			// Orientation defaults to 0 and the mirror mask to 4 when the property is absent or
			// not IConvertible, the same defaults ApplyLayoutCore and CreateSelfloopSupport use,
			// so the allocator works in the same frame as the rest of the run. Because the
			// PortAllocator getter caches the result, later changes to these two properties do not
			// reach an allocator that already exists.
			Object lo = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
			sbyte lOrientation = lo is IConvertible ? LangSupport.ConvertToSByte((IConvertible)lo) : (sbyte)0;
			Object mirrorMask = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
			int mask = mirrorMask is IConvertible ? LangSupport.ConvertToInt32((IConvertible)mirrorMask) : 4;
			DefaultPortAllocator portAllocator = new DefaultPortAllocator();
			portAllocator.SetLayoutOrientation(lOrientation);
			portAllocator.SetMirrorMask(mask);
			return portAllocator;
		}

		/// <summary>
		/// Creates a new <see cref="zaldaNia.Layout.Hierarchic.IPortConstraintOptimizer" />.
		/// </summary>
		/// <returns><c>null</c>, i.e. port candidates are not optimized by default.</returns>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.PortConstraintOptimizer" />
		protected virtual IPortConstraintOptimizer CreatePortConstraintOptimizer()
		{
			// do not optimize port candidates by default
			return null;
		}

        /// <summary>
		///
		/// Creates an <see cref="zaldaNia.Layout.Hierarchic.INodePlacer"/> that is used to compute the final node coordinates.
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodePlacer"/>
		/// <seealso cref="SimplexNodePlacer"/>
		protected virtual INodePlacer CreateNodePlacer()
		{
			// ApplyLayoutCore reads StraightenEdges and sets layer overlaps, orientation, mirror
			// mask and time limit only when the placer is this type; other placers receive none of
			// these settings.
			return new SimplexNodePlacer();
		}

        /// <summary>
		///
		/// Returns the currently configured layerer instance that is used to compute the topological
		/// layering of the graph. Can not return <code>null</code>.
		/// </summary>
        /// <exception cref="System.ArgumentException">if the given instance is <code>null</code></exception>
		/// <seealso cref="HierarchicLayoutCore.CreateLayerer"/>
	    public virtual ILayerer Layerer {
		    get {
		        // The first read creates and caches the default layerer; ApplyLayoutCore reads
		        // this property several times per run and gets the same object each time unless
		        // the setter is called in between.
		        if (layerer == null)
		        {
		            layerer = CreateLayerer();
		        }
		        return layerer;
		    }
		    set {
		        // The null check covers only assigned values; the getter returns whatever
		        // CreateLayerer produces.
		        if (value == null)
		            throw new System.ArgumentException();
		        layerer = value;
		    }
		}

	    /// <summary>
		///
		/// Returns the currently configured <code>ISequencer</code> instance that is used to compute the
		/// sequence of the nodes within the layers of the graph. Can not return <code>null</code>.
		/// </summary>
		/// <exception cref="System.ArgumentException">if the given instance is <code>null</code></exception>
		/// <seealso cref="HierarchicLayoutCore.CreateSequencer" />
	    public virtual ISequencer Sequencer {
		    get {
		        if (sequencer == null)
		        {
		            sequencer = CreateSequencer();
		        }
		        return sequencer;
		    }
		    set {
		        if (value == null)
		            throw new System.ArgumentException();
		        sequencer = value;
		    }
		}

	    /// <summary>
		///
		/// Returns the currently configured <code>INodePlacer</code> instance that is used to compute the final node coordinates.
		/// Must not return <code>null</code>.
		/// </summary>
		/// <exception cref="ArgumentException">if the given value is <code>null</code></exception>
		/// <seealso cref="HierarchicLayoutCore.CreateNodePlacer()" />
	    public virtual INodePlacer NodePlacer {
	        get
	        {
				if (nodePlacer == null)
				{
					nodePlacer = CreateNodePlacer();
				}
				return nodePlacer;
			}
	        set
	        {
				if (value == null) throw new System.ArgumentException();
				nodePlacer = value;
			}
		}

	    /// <summary>
		///
		/// Returns the currently configured <see cref="zaldaNia.Layout.Hierarchic.IPortAllocator"/> instance that is
		/// used to determine the anchor points for all outgoing and incoming edges of each node.
		/// Can not return <code>null</code>.
		/// </summary>
		/// <exception cref="System.ArgumentException">if the given instance is <code>null</code></exception>
		/// <seealso cref="HierarchicLayoutCore.CreatePortAllocator" />
	    public virtual IPortAllocator PortAllocator
	    {
	        get
	        {
				if (portAllocator == null)
				{
					portAllocator = CreatePortAllocator();
				}
				return portAllocator;
			}
	        set
	        {
				if (value == null)
					throw new System.ArgumentException();
				portAllocator = value;
			}
		}

	    /// <summary>
		/// Returns the optimizer instance responsible for the final port constraint assignment
		/// or <c>null</c> if available port constraint information is simply translated to
		/// port allocator settings.
		/// </summary>
		/// <seealso cref="HierarchicLayoutCore.CreatePortConstraintOptimizer" />
	    public virtual IPortConstraintOptimizer PortConstraintOptimizer {
		    get
		    {
				// The default factory returns null, so while no optimizer is set this getter calls
				// CreatePortConstraintOptimizer on every read; the setter accepts null to switch
				// optimization off again.
				if (portConstraintOptimizer == null)
				{
					portConstraintOptimizer = CreatePortConstraintOptimizer();
				}
				return portConstraintOptimizer;
			}
		    set { portConstraintOptimizer = value; }
		}

		/// <summary>
		///
		/// Returns the currently configured <see cref="zaldaNia.Layout.Hierarchic.IDrawingDistanceCalculator"/>
		/// instance that is used to compute the distances between the graph's elements in the resulting drawing
		/// of the algorithm. Can not return <code>null</code>.
		/// </summary>
        /// <exception cref="System.ArgumentException">if the given instance is <code>null</code>
        /// </exception>
		/// <seealso cref="HierarchicLayoutCore.CreateDrawingDistanceCalculator" />
		public virtual IDrawingDistanceCalculator DrawingDistanceCalculator
		{
		    get
		    {
				if (drawingDistanceCalculator == null)
				{
					drawingDistanceCalculator = CreateDrawingDistanceCalculator();
				}
				return drawingDistanceCalculator;
			}
		    set
		    {
				if (value == null)
					throw new System.ArgumentException();
				drawingDistanceCalculator = value;
			}
		}

		/// <summary>
		///
		/// The grid spacing that is used for placing nodes and bends.
		/// </summary>
		public virtual double GridSpacing
		{
			get
			{
				return gridSpacing;
			}
			set
			{
				gridSpacing = value;
			}
		}

		/// <summary>
		///
		/// Returns the value of the specified algorithm property.
		/// </summary>
		/// <param name="key">The property's key.</param>
		/// <returns>The value of the specified algorithm property or <c>null</c>.</returns>
		/// <seealso cref="SetAlgorithmProperty(object, object)" />
		public virtual object GetAlgorithmProperty(object key)
		{
			// Callers in this class test the returned value's runtime type before converting it,
			// so a null or a value of an unexpected type leads to the built-in default.
			return algorithmProperties[key];
		}

		/// <summary>
		///
		/// Sets the value of an algorithm property. Setting <c>null</c> removes the property.
		/// </summary>
		/// <param name="key">the property of the layout algorithm that should be set.</param>
		/// <param name="value">the value of the layout algorithm property.</param>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.GetAlgorithmProperty"/>
		public virtual void SetAlgorithmProperty(object key, object value)
		{
			// Removing the entry instead of storing null keeps the map free of null values.
			if (value == null)
			{
				algorithmProperties.Remove(key);
			}
			else
			{
				algorithmProperties[key] = value;
			}
		}

		/// <summary>
		///
		/// Breaks the cycles of the graph at the edges with the lowest critical priorities.
		/// </summary>
		/// <param name="graph">The input graph.</param>
		/// <returns>List of edges that have to be reversed.</returns>
		private static EdgeList ComputeEdgesToReverse(CopiedLayoutGraph graph)
		{
			// An acyclic copy needs no reversal, and returning early also skips reading the
			// priority provider.
			if (GraphChecker.IsAcyclic(graph))
			{
				return new EdgeList();
			}
			// This method is only reached after HasCriticalEdges succeeded, so this provider is
			// present.
			IDataProvider priorities = graph.GetDataProvider(HierarchicLayout.CriticalEdgePriorityDpKey);
			// Priorities are copied into a private map because the loop below decrements them; the
			// provider itself is left unchanged.
			IEdgeMap priorityMap = Maps.CreateHashedEdgeMap();
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			Edge edge;
			while (edgeCursor.Ok)
			{
				edge = edgeCursor.Edge;
				priorityMap.SetInt(edge, priorities.GetInt(edge));
				edgeCursor.Next();
			}
			EdgeList cycle;
			EdgeList removedEdges = new EdgeList();
			Edge other;
			int minPriority;
			IEdgeCursor edgeCursor2;
			int priority;
			IEdgeCursor edgeCursor3;
			Edge edge2;
			int remaining;
			// Each pass removes at least one edge of the found cycle from the copy, either the
			// single edge of a self-loop or every edge whose reduced priority reaches 0, which
			// includes the cycle's minimum, so the loop ends once the copy is acyclic.
			while (!(cycle = Cycles.FindCycle(graph, true)).IsEmpty())
			{
				if (cycle.Count == 1)
				{
					other = cycle.FirstEdge();
					removedEdges.Add(other);
					graph.RemoveEdge(other);
				}
				else
				{
					// Each cycle charges its minimum priority to all of its edges, so cheap edges
					// run out first and an edge shared by several cycles loses priority in each of
					// them.
					minPriority = int.MaxValue;
					edgeCursor2 = cycle.Edges();
					while (edgeCursor2.Ok)
					{
						priority = priorityMap.GetInt(edgeCursor2.Edge);
						if (priority < minPriority)
						{
							minPriority = priority;
						}
						edgeCursor2.Next();
					}
					edgeCursor3 = cycle.Edges();
					while (edgeCursor3.Ok)
					{
						edge2 = edgeCursor3.Edge;
						// Worked example: a cycle with priorities 3, 5 and 3 has minimum 3,
						// leaving 0, 2 and 0, so both edges that had 3 are removed while the
						// middle edge keeps 2 for later cycles.
						remaining = priorityMap.GetInt(edge2) - minPriority;
						priorityMap.SetInt(edge2, remaining);
						if (remaining == 0)
						{
							removedEdges.Add(edge2);
							graph.RemoveEdge(edge2);
						}
						edgeCursor3.Next();
					}
				}
			}
			// PriorityComparer orders by the original provider values, highest first, so
			// higher-priority edges get the first chance to go back unreversed.
			removedEdges.Sort(new PriorityComparer(priorities));
			IEdgeCursor edgeCursor4 = removedEdges.Edges();
			while (edgeCursor4.Ok)
			{
				Edge edge3 = edgeCursor4.Edge;
				// An edge stays in the copy only if the copy remains acyclic; otherwise it is
				// removed again and stays in the result. In the example above, the first edge with
				// priority 3 fits back in, and the second would close the cycle again and is
				// reversed.
				graph.ReInsertEdge(edge3);
				if (!GraphChecker.IsAcyclic(graph))
				{
					graph.RemoveEdge(edge3);
				}
				else
				{
					removedEdges.RemoveAt(edgeCursor4);
				}
				edgeCursor4.Next();
			}
			// The returned edges belong to the copied graph; ApplyLayoutCore maps them to input
			// edges through GetOriginalEdge.
			return removedEdges;
		}

		/// <summary>
		///
		/// Checks if any critical edges are registered in the graph.
		/// </summary>
		private static bool HasCriticalEdges(LayoutGraph graph)
		{
			// Returns true only when the provider exists and at least one edge has a priority
			// above 0; priorities of 0 or below on their own do not trigger cycle breaking by
			// priority.
			IDataProvider priorities = graph.GetDataProvider(HierarchicLayout.CriticalEdgePriorityDpKey);
			if (priorities == null)
			{
				return false;
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				if (priorities.GetInt(edgeCursor.Edge) > 0)
				{
					return true;
				}
				edgeCursor.Next();
			}
			return false;
		}

		/// <summary>
		///
		/// Applies layout to graph.
		/// </summary>
		/// <param name="graph"></param>
		public override void ApplyLayoutCore(LayoutGraph graph)
		{
			// A null or empty graph returns at once without installing anything on the graph.
			if (graph != null && !graph.Empty)
			{
				// All later budget computations measure elapsed time from this value.
				long startTime = LangSupport.GetFixedTimeMillis();
				// Runs before any data provider is installed or map created, so nothing on the
				// graph needs undoing if it does not return normally.
				VerifyEvaluationPeriod(startTime);
				// Kept so that the finally block can put this provider back when it is replaced
				// below.
				IDataProvider incrementalHints = graph.GetDataProvider(HierarchicLayout.IncrementalHintsDpKey);
				bool preserveLayers = false;
				// Only a boxed bool equal to true turns this on; false or a value of any other
				// type leaves preserveLayers false.
				Object replaceLayerHintsObj = GetAlgorithmProperty("HierarchicLayouter.replaceLayerHints");
				if (replaceLayerHintsObj is bool)
				{
					preserveLayers = true.Equals(replaceLayerHintsObj);
				}
				// Nodes whose hint has the layer-hint type Unset are mapped to SequenceHint in a
				// new map, and a wrapper over this map and the original provider is registered in
				// its place for the run.
				if (preserveLayers && incrementalHints != null)
				{
					IDataMap idm = Maps.CreateHashedDataMap();
					INodeCursor nc = graph.GetNodeCursor();
					while (nc.Ok)
					{
						Node n = nc.Node;
						if (incrementalHints.Get(n) is IncrementalHint && ((IncrementalHint)incrementalHints.Get(n)).HintType() == ScaleSetting.Unset)
						{
							idm.Set(n, IncrementalHint.SequenceHint);
						}
						nc.Next();
					}
					graph.AddDataProvider(HierarchicLayout.IncrementalHintsDpKey, new DataProviderWrapper(idm, incrementalHints));
				}
				Object loObj = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
				sbyte layoutOrientation = loObj is IConvertible ? LangSupport.ConvertToSByte((IConvertible)loObj) : (sbyte)0;
				Object mmObj = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
				int mirrorMask = mmObj is IConvertible ? LangSupport.ConvertToInt32((IConvertible)mmObj) : 4;

				// The unboxing cast to sbyte? succeeds only for a boxed sbyte or null, so this
				// property has to be stored as an sbyte. The flag is true when the mode value is 0
				// and is passed on as the non-incremental switch to the hint provider, the bus
				// support, the leaf-node hiding and the layering post-processing.
				bool deleteReversal = LangSupport.ConvertToSByte((IConvertible)(sbyte?)GetAlgorithmProperty("HierarchicLayouter.isIncrementalMode")) == 0;

				#region Transform geometry according to orientation layout (step 1 of 2)
				// Installs providers adjusted to the layout orientation and mirror mask;
				// RestoreProviders in the finally block removes them again.
				OrientationDataProviderSwapper orientationLayout = new OrientationDataProviderSwapper();
				orientationLayout.InstallOrientedProviders(graph, (LayoutOrientation)layoutOrientation, (MirrorModes)mirrorMask);
				#endregion

				// These two maps hold the INodeData and IEdgeData objects that GraphDataProvider
				// hands out, so every later step that asks layoutDataProvider reads them; they are
				// disposed in the finally block.
				IEdgeMap edgeDataMap = graph.CreateEdgeMap();
				INodeMap nodeDataMap = graph.CreateNodeMap();
				ILayoutDataProvider layoutDataProvider = new GraphDataProvider(nodeDataMap, edgeDataMap);

				#region Configure the edge reversal and the layer core
				ILayers layers = CreateLayers(layoutDataProvider);
				IEdgeReverser edgeReverser = CreateEdgeReverser();

				// Null when there are no incremental hints, no alternative group bounds, and no
				// bus edges in non-incremental mode; many later steps test for null before
				// touching incremental state.
				IncrementalHintProvider hintProvider = CreateIncrementalHintProvider(graph, deleteReversal);

				// Reading Layerer here creates the default layerer if none is set; the builder's
				// changes are undone by Unprepare in the finally block.
				GroupConstraintBuilder constraintBuilder = new GroupConstraintBuilder(Layerer);
				constraintBuilder.ApplyConstraints(graph, hintProvider);

				#endregion

				#region Configure Swimlane Support
				SwimlaneLayerAssigner swimlaneSupport = CreateSwimLaneSupport();
				// Swimlane indices are computed once here and shared by the item factory and the
				// group hierarchy.
				IDataProvider swimLaneIndex = swimlaneSupport.CreateGroupAwareSwimlaneMap(graph, GetSwimLaneDescriptors(graph));
                #endregion

				#region Handle Edge Labeling
				IDataProvider edgeLabelLayout = graph.GetDataProvider(LabelLayoutKeys.EdgeLabelLayoutDpKey);
				DataProviderWrapper labelLayoutTemp = null;
				IEdgeMap labelLayoutMap = null;
				// When edge label layouts exist, they are served from a temporary edge map for the
				// run; the wrapper is detached and the map disposed in the finally block.
				if (edgeLabelLayout != null)
				{
					labelLayoutMap = graph.CreateEdgeMap();
					labelLayoutTemp = new DataProviderWrapper(labelLayoutMap, graph, LabelLayoutKeys.EdgeLabelLayoutDpKey);
				}
				#endregion

			    // Port group id providers are replaced here and restored by
			    // RestorePortGroupIdProviders near the end of the try block.
			    PortGroupHelper portGroupHelper = new PortGroupHelper(graph);
			    portGroupHelper.InstallPortGroupIdProviders();

				#region Initialize the LayoutDataProviders as required
				// The item factory receives every map and provider it writes into; CreateItemData
				// fills them before any step reads layout data.
				HierarchicItemFactory layoutDataProviderImpl
					= new HierarchicItemFactory(graph,
						layers,
						layoutDataProvider,
						edgeReverser,
						nodeDataMap,
						edgeDataMap,
						GetNodeLayoutDescriptors(graph),
						GetEdgeLayoutDescriptors(graph),
						swimLaneIndex,
						hintProvider,
						labelLayoutMap,
						labelLayoutTemp
						);

				#endregion

				#region Initialize the IncrementalLayerer
				ILayerer incrementalLayerer = CreateIncrementalLayerer();

				// Must run before the edge reversal below, which reads and changes edge data
				// through layoutDataProvider.
				CreateItemData(graph, layoutDataProviderImpl);
				#endregion

				#region Perform Edge Reversal

				// Cycle breaking by priority runs on a copy, so edges removed while searching for
				// cycles do not disappear from the input graph.
				bool useCriticalPriorities = HasCriticalEdges(graph);
				EdgeList reversed = null;
				if (useCriticalPriorities)
				{
                    CopiedLayoutGraph copiedGraph = new CopiedLayoutGraph(graph);
				    EdgeList reversedCopies = ComputeEdgesToReverse(copiedGraph);
					if (!reversedCopies.IsEmpty())
					{
						reversed = new EdgeList();
						IEdgeCursor edgeCurs = reversedCopies.Edges();
						Edge edge;
						while (edgeCurs.Ok)
						{
							edge = (Edge) copiedGraph.GetOriginalEdge(edgeCurs.Edge);
							// Self-loops are never reversed here; the other edges are reversed and
							// remembered so they can be reversed a second time near the end of the
							// run.
							if (!edge.SelfLoop)
							{
								edgeReverser.Reverse(graph, layoutDataProvider, edge);
								reversed.Add(edge);
							}
							edgeCurs.Next();
						}
					}
				}
				#endregion

				#region Configure GraphDataProvider (step 1)
				// Two node maps are registered under the border keys of BorderDistanceCalculator;
				// both are removed and disposed in the finally block.
				INodeMap portSizeMap = graph.CreateNodeMap();
				graph.AddDataProvider(BorderDistanceCalculator.LeftBorderDpKey, portSizeMap);

				INodeMap nodePortDistanceMap = graph.CreateNodeMap();
				graph.AddDataProvider(BorderDistanceCalculator.RightBorderDpKey, nodePortDistanceMap);

				// One GridSnapper built from GridSpacing and the orientation is shared through a
				// constant provider and handed to the edge labeling, self-loop router, edge router
				// and port allocator.
				GridSnapper gridSupport = new GridSnapper(GridSpacing, layoutOrientation, mirrorMask);
				graph.AddDataProvider(GridSupportDpKey, DataProviders.CreateConstantDataProvider(gridSupport));

				EdgeLabelOrientationSupport labelOrientationSupport = new EdgeLabelOrientationSupport();
				// Ambiguous label descriptors are swapped for the run and reset by
				// ResetAmbiguousLabelDescriptors after routing.
				labelOrientationSupport.ReplaceAmbiguousLabelDescriptors(graph);

				EdgeLabelPlacer edgeLabelingSupport = CreateEdgeLabelingSupport(labelOrientationSupport, gridSupport);

				// Attaching makes the label placer reachable through the graph; DetachFromGraph in
				// the finally block removes it.
				EdgeLabelPlacer.AttachToGraph(edgeLabelingSupport, graph);


				BusStructureSupport busSupport = new BusStructureSupport(graph, layoutDataProvider, edgeReverser, deleteReversal, Layerer);
				busSupport.CreateBuses(layoutDataProviderImpl, hintProvider);

				// The group hierarchy is created on every run, even for graphs without groups, and
				// released in the finally block.
				GroupHierarchy groupingSupport = CreateGroupingSupport(graph, layoutDataProvider, swimLaneIndex);
				busSupport.SetLayeringContext(groupingSupport);

				RecursiveEdgeStage recursiveEdgeSupport = new RecursiveEdgeStage(groupingSupport, labelLayoutMap, labelLayoutTemp, layoutOrientation, mirrorMask);

				// The components created from here on take earlier ones as constructor arguments,
				// so they are built in dependency order: grid and labeling first, then self-loops,
				// same-layer edges and finally the edge router.
				HierarchicSelfLoopRouter selfLoopSupport = CreateSelfloopSupport(gridSupport, edgeLabelingSupport);
				SameLayerEdgeHandler sameLayerEdgeSupport
					= CreateSameLayerEdgeSupport(layoutDataProvider,
						layoutDataProviderImpl,
						gridSupport,
						edgeLabelingSupport,
						recursiveEdgeSupport);

				EdgeGroupProcessor edgeGroupSupport = CreateEdgeGroupSupport();
				edgeGroupSupport.SetSwimlanes(swimlaneSupport);

				LongEdgeRouter edgeSplitter = CreateEdgeSplitter();

				PortLabelPlacer nodeBorderSupport = CreateNodeBorderSupport(edgeLabelingSupport);

				ILayeringStage edgeRouter = CreateEdgeRouter(sameLayerEdgeSupport, groupingSupport, gridSupport);

				ISequencer subgraphLayerSequencer = CreateSubgraphLayerSequencer();
				#endregion

				#region Configure the IncrementalLayerer, Sequencer and NodePlacer if necessary
				// Each property is read once into a local, so the same instances are used for the
				// whole run.
				ILayerer constraintLayerer = Layerer;
				ISequencer constraintSequencer = Sequencer;
				INodePlacer constraintNodePlacer = NodePlacer;
				bool sil = false;
				bool ual = false;
				// Only a SimplexNodePlacer is configured here; sil later forces edge labels on
				// node ports off, and ual is passed to ResolveGroupConnectors.
				if (constraintNodePlacer is SimplexNodePlacer)
				{
			        SimplexNodePlacer simplexNodePlacer = (SimplexNodePlacer)constraintNodePlacer;
					sil = simplexNodePlacer.StraightenEdges;
				    ual = HasUniformPortGroupNodes(graph, groupingSupport);
					// The overlap setting is written on every run, true only for a boxed bool true
					// and false otherwise, so a value set directly on the placer is overwritten.
					Object layeringPolicyObj = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.layerOverlapAllowed");
					if (layeringPolicyObj is bool){
						simplexNodePlacer.SetAllowLayerOverlapsEnabled(true.Equals(layeringPolicyObj));
					}
				    else
					{
						simplexNodePlacer.SetAllowLayerOverlapsEnabled(false);
					}
					simplexNodePlacer.SetLayoutOrientation(layoutOrientation);
					simplexNodePlacer.SetMirrorMask(mirrorMask);
				}

				#endregion

				#region Configure delegate objects
				IDrawingDistanceCalculator calculator = DrawingDistanceCalculator;

				// 5 is used unless the property is a boxed double; the value is published to the
				// distance calculator only for the duration of its Initialize call.
				double minBorderLineDist = 5;
				if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.minBorderLineDist") is double){
					minBorderLineDist = LangSupport.ConvertToDouble((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.minBorderLineDist"));
				}
				// The default allocator is given this run's self-loop router and grid snapper,
				// replacing those of an earlier run.
				IPortAllocator portAllocator = PortAllocator;
				if (portAllocator is DefaultPortAllocator)
				{
			        DefaultPortAllocator defaultPA = (DefaultPortAllocator) portAllocator;
					defaultPA.SetSelfloopSupport(selfLoopSupport);
					defaultPA.SetGridSupport(gridSupport);
				}

				IPortConstraintOptimizer pco = PortConstraintOptimizer;

		        // The optimizer's current settings are saved here and written back in the finally
		        // block, so the property overrides below apply to this run only; without a
		        // PortCandidateOptimizer these stay 0 and are not used.
		        int cooldown = 0;
				int inner = 0;
				long maxdur = 0;
				if (pco is PortCandidateOptimizer)
				{
			        PortCandidateOptimizer pc = (PortCandidateOptimizer) pco;

					cooldown = pc.GetSimulatedAnnealingCoolDownRounds();
					inner = pc.GetSimulatedAnnealingInnerRoundsMultiplier();
					maxdur = pc.GetMaximalDurationOfOptimizeAfterSequencing();

					// Each override applies only if the property has exactly the expected boxed
					// type, int, int and long in turn; a value stored with another numeric type is
					// ignored.
					if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds") is int)
					{
						int coolDownValue = LangSupport.ConvertToInt32((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingCoolDownRounds"));
						pc.SetSimulatedAnnealingCoolDownRounds(coolDownValue);
					}
					if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier") is int)
					{
						int innerRoundsValue = LangSupport.ConvertToInt32((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.simulatedAnnealingInnerRoundsMultiplier"));
						pc.SetSimulatedAnnealingInnerRoundsMultiplier(innerRoundsValue);
					}
					if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing") is long)
					{
						long postSequencingDurationValue = LangSupport.ConvertToInt64((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.maximalDurationOfOptimizeAfterSequencing"));
						pc.SetMaximalDurationOfOptimizeAfterSequencing(postSequencingDurationValue);
					}

					// The optimizer takes over the allocator's border gap ratio, so both work with
					// the same ratio.
					if (portAllocator is DefaultPortAllocator)
					{
				        DefaultPortAllocator dfa = (DefaultPortAllocator) portAllocator;
						pc.SetDefaultPortBorderGapRatio(dfa.DefaultPortBorderGapRatio);
					}
				}
				#endregion
				#region Configure the GraphDataProviders (step 2)
				// The original same-layer candidate provider is saved in cdp, wrapped by
				// CriticalEdgeFilter, and reinstated or removed in the finally block.
				IDataProvider ssgidp = graph.GetDataProvider(PortConstraintKeys.SourceGroupIdDpKey);
				IDataProvider stgidp = graph.GetDataProvider(PortConstraintKeys.TargetGroupIdDpKey);
				IDataProvider cdp = graph.GetDataProvider(HierarchicLayerAssigner.SameLayerCandidateDpKey);
				bool arco;
				// Same-layer edges are allowed unless the layerer is a
				// ConstraintIncrementalLayerer that disallows them.
				if (Layerer is ConstraintIncrementalLayerer)
				{
					arco = ((ConstraintIncrementalLayerer)Layerer).AllowSameLayerEdges;
				}
				else
				{
					arco = true;
				}
				graph.AddDataProvider(HierarchicLayerAssigner.SameLayerCandidateDpKey, new CriticalEdgeFilter(arco, cdp, ssgidp, stgidp));

				LeafNodeRearranger copiedLayoutGraphHandler = new LeafNodeRearranger(edgeReverser, groupingSupport, layoutDataProvider, graph);
				#endregion

				#region PreparationSteps
				#region Configure the EdgeRouter
				layoutDataProviderImpl.SetLayerEdgeInserter(edgeRouter);
				layoutDataProviderImpl.SetEdgeChainBuilder(edgeSplitter);
				layoutDataProviderImpl.SetLoopEdgeHandler(selfLoopSupport);
				layoutDataProviderImpl.SetSameLayerEdgeHandler(sameLayerEdgeSupport);
				layoutDataProviderImpl.SetGroupHierarchy(groupingSupport);

				// true.Equals(...) is true only for a boxed bool true, so each of these flags is
				// off when its property is absent.
				bool considerNodeLabelsForSelfloops = true.Equals(GetAlgorithmProperty("HierarchicLayouter.considerNodeLabelsForSelfloops"));
				bool considerNodeLabelsForDrawing = true.Equals(GetAlgorithmProperty("HierarchicLayouter.considerNodeLabelsForDrawing"));
				bool considerNodeLabelsForRouting = true.Equals(GetAlgorithmProperty("HierarchicLayouter.considerNodeLabelsForRouting"));
				bool automaticEdgeGrouping = true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.automaticEdgeGroupingEnabled"));
				bool useBackLoopRouting = true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingEnabled"));
				bool useBackLoopRoutingForSelfLoops = true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.backloopRoutingForSelfloopsEnabled"));

				// Edge labels on node ports default to on when the property is absent, but are
				// forced off whenever the simplex placer straightens edges.
				bool nodePortAssignment;
				if (sil)
				{
					nodePortAssignment = false;
				}
				else
				{
					nodePortAssignment = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts") != null
						? true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.allowEdgeLabelsOnNodePorts")):true;
				}
				// Defaults to true when absent; it gates the hiding of leaf nodes before layering.
				bool labelLayout = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.specialAssistantNodeHandlingEnabled") != null
					? true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.specialAssistantNodeHandlingEnabled")):true;

				bool forceOriginalLayering = true.Equals(GetAlgorithmProperty("HierarchicLayouter.keepLayeringForGroupsWithSwimlanes"));
				bool stopAfterLayering = true.Equals(GetAlgorithmProperty("HierarchicLayouter.stopAfterLayering"));
				bool stopAfterSequencing = true.Equals(GetAlgorithmProperty("HierarchicLayouter.stopAfterSequencing"));

				// When a stage is stored under this key it is told to stop as well; the stored
				// value must be a PartitionGridLayoutStage, since it is cast without a type test.
				if ((stopAfterLayering||stopAfterSequencing) && GetAlgorithmProperty(
					"HierarchicLayouter.PartitionGridLayoutStage.Instance")!=null)
				{
					((PartitionGridLayoutStage) GetAlgorithmProperty(
						"HierarchicLayouter.PartitionGridLayoutStage.Instance")).SetStopAfterLayeringOrSequencing(true);
				}

				// Nodes sharing a sub-component id are collapsed for the run and restored in the
				// finally block through the nodeCollapser field.
				IDataProvider subComponentIds = graph.GetDataProvider(HierarchicLayout.SubComponentIdDpKey);
				if (subComponentIds != null)
				{
					nodeCollapser = new NodeCollapser();
					nodeCollapser.CollapseNodes(graph, subComponentIds, stopAfterLayering);
				}
				#endregion
				#region Configure GraphDataProvider (incremental nodes)
				// Marks nodes that are laid out incrementally; layering and the restore of hidden
				// incremental elements write into it, and it is disposed in the finally block.
				INodeMap icnp = graph.CreateNodeMap();
				graph.AddDataProvider(IncrementalNodesDpKey, icnp);
				#endregion

				// Both supports are published as constant graph-level providers so deeper
				// components can reach them; constraintSupport is null when the graph has no
				// sequence constraints.
				graph.AddDataProvider(GroupingSupportDpKey, DataProviders.CreateConstantDataProvider(groupingSupport));
				INodeOrdering constraintSupport = CreateConstraintSupport(graph, edgeGroupSupport);
				graph.AddDataProvider(ConstraintSupportDpKey, DataProviders.CreateConstantDataProvider(constraintSupport));

				// Alternative group bounds are applied only when a hint provider exists and the
				// original group size is not to be kept; RestoreBounds undoes this after layering
				// under the same condition.
				bool keepOriginalGroupSize = true.Equals(GetAlgorithmProperty("HierarchicLayouter.keepOriginalGroupSize"));

				if (!keepOriginalGroupSize && hintProvider != null)
				{
					groupingSupport.ProcessAlternativeBounds(hintProvider);
				}

                // From here on, the finally block undoes the temporary providers, maps, collapsed
                // nodes and optimizer settings.
                try
                {
                    // Group sizes are saved and shrunk to 1 by 1 only when both aspect-ratio and
                    // recursive group layering are on; the restore inside the recursive-layering
                    // branch below runs under exactly the same two conditions.
                    INodeMap groupSizes = Maps.CreateHashedNodeMap();
                    if (IsAspectRatioLayeringEnabled() && IsRecursiveGroupLayeringEnabled())
                    {
                        // necessary for the group layerer to function properly
                        GroupingSupport localGroupingSupport = new GroupingSupport(graph);
                        INodeCursor nodeCursor = graph.GetNodeCursor();
                        while (nodeCursor.Ok)
                        {
                            Node node = nodeCursor.Node;
                            if (localGroupingSupport.IsGroupNode(node))
                            {
                                groupSizes.Set(node, graph.GetSize(node));
                                graph.SetSize(node, 1.0, 1.0);
                            }
                            nodeCursor.Next();
                        }
                        localGroupingSupport.Dispose();
                    }

                    groupingSupport.CollectAlternativePathEdges(graph);
                    // Leaf nodes are hidden before layering only when the run goes past layering,
                    // the assistant-node property allows it, and the run is incremental or has a
                    // hint provider; AssignLeafLayers and ReinsertLeafNodes later give them a
                    // layer and a place again.
                    if (!stopAfterLayering && labelLayout)
                    {
                        if (!deleteReversal ||
                            hintProvider != null)
                        {
                            copiedLayoutGraphHandler.HideLeafNodes(graph, hintProvider);
                        }
                    }
                    // Group nodes, self-loops and bus edges are taken out before layering, so the
                    // layerers see only the remaining structure; each comes back through a
                    // matching later call.
                    groupingSupport.HideGroupNodes();
                    selfLoopSupport.RemoveSelfLoops(graph);
                    if (useBackLoopRoutingForSelfLoops)
                    {
                        selfLoopSupport.AssignPortConstraints(layoutDataProvider, layoutDataProviderImpl, graph);
                    }
                    selfLoopSupport.PrepareSelfLoopEdges(graph, layoutDataProvider, layoutDataProviderImpl);
                    busSupport.HideBusEdges();

                    // The layerer's own limit is kept here and put back right after layering.
                    long groupLayererDuration = GetLayeringDuration(constraintLayerer);

                    PartitionGrid partitionGrid = PartitionGrid.GetPartitionGrid(graph);
                    // With a finite budget the layering share is 20 percent of the whole budget,
                    // capped by the layerer's own limit; for example a budget of 10000 ms gives
                    // Min(2000, limit).
                    long layeringDurationToUse = this.maximumDuration == long.MaxValue ?
                        GetLayeringDuration(constraintLayerer) :
                        Math.Min(LangSupport.TruncateToLong(this.maximumDuration * 0.2), GetLayeringDuration(constraintLayerer));
                    SetLayeringDuration(constraintLayerer, layeringDurationToUse);
                    bool useLayeringPostProcessing = false;

                    if (IsRecursiveGroupLayeringEnabled())
                    {
                        // hide uniform groups of the partition grid
                        bool wasReset = partitionGrid != null && groupingSupport.IsGroupingEnabled();
                        LayoutGraphHider layoutGraphHider = new LayoutGraphHider(graph);
                        IDataProvider oldPartitionCellIds = graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey);
                        IDataProvider oldParentNodeIds = graph.GetDataProvider(GroupingKeys.ParentNodeIdDpKey);
                        // With a partition grid and active grouping, uniform groups are hidden and
                        // the cell id and parent id providers are replaced by wrappers over the
                        // original ones; the block at the end of this branch unhides the groups
                        // and reinstates the saved providers.
                        if (wasReset)
                        {
                            groupingSupport.UnhideGroupNodes();
                            INodeMap partitionCellMap = Maps.CreateHashedNodeMap();
                            INodeMap parentNodeMap = Maps.CreateHashedNodeMap();
                            SwimlaneLayerAssigner.HideUniformGroups(graph, partitionGrid, layoutGraphHider, partitionCellMap,
                                                    parentNodeMap);
                            graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey,
                                                    new DataProviderWrapper(parentNodeMap,
                                                                    oldPartitionCellIds));
                            graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey,
                                                    new ParentNodeIdAdapter(partitionCellMap,
                                                                   oldParentNodeIds));
                            groupingSupport.HideGroupNodes();
                        }

                        AssignLayersRecursively(graph, layoutDataProvider, layers, hintProvider, incrementalLayerer, icnp,
                                   groupingSupport, busSupport);

                        // Without an explicit bool property, post-processing is on unless the
                        // layerer is an AsIsLayerer or given layer ids are present; the
                        // incremental branch below never enables it.
                        object usePostProcObj = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.useLayeringPostProcessing");
                        if (!(usePostProcObj is bool))
                        {
                            useLayeringPostProcessing = !(constraintLayerer is AsIsLayerer) &&
                                                        graph.GetDataProvider(GivenLayersLayerer.LayerIdDpKey) == null;
                        }
                        else
                        {
                            useLayeringPostProcessing = LangSupport.ConvertToBoolean((IConvertible)usePostProcObj);
                        }

                        // restore node sizes
                        if (IsAspectRatioLayeringEnabled())
                        {
                            groupingSupport.UnhideGroupNodes();
                            INodeCursor nodeCursor = graph.GetNodeCursor();
                            while (nodeCursor.Ok)
                            {
                                Node node = nodeCursor.Node;
                                if (groupSizes.Get(node) != null)
                                {
                                    graph.SetSize(node, (YDimension)groupSizes.Get(node));
                                }
                                nodeCursor.Next();
                            }
                            groupingSupport.HideGroupNodes();
                        }
                        else if (IsCompactionEnabled())
                        {
                            // Without aspect-ratio layering, compaction reapplies the partition
                            // grid layers and then runs a group-aware layering pass.
                            SwimlaneLayerAssigner.ApplyPartitionGridLayers(graph, layers);
                            new GroupAwareLayerer().ApplyLayering(graph, layers, layoutDataProvider);
                        }

                        if (wasReset)
                        {
                            // restore hidden elements
                            groupingSupport.UnhideGroupNodes();
                            layoutGraphHider.UnhideAll();

                            // restore removed DataProviders
                            graph.AddDataProvider(PartitionGrid.PartitionCellIdDpKey, oldPartitionCellIds);
                            graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, oldParentNodeIds);
                            groupingSupport.HideGroupNodes();
                        }
                    }
                    else
                    {
                        // The item factory is passed so that redirected group edges can be created
                        // when group-node edges are considered.
                        AssignLayersIncrementally(graph, hintProvider, constraintLayerer, layers, layoutDataProvider, incrementalLayerer,
                                  icnp, groupingSupport, layoutDataProviderImpl);
                    }

                    // Bus layering is finished and leaf nodes receive layers before the partition
                    // grid layers and group spans are updated, so post-processing and swimlane
                    // computation see the complete layering.
                    busSupport.FinishLayering(layers);

                    copiedLayoutGraphHandler.AssignLeafLayers(graph, layers);
                    SetLayeringDuration(constraintLayerer, groupLayererDuration);
                    SwimlaneLayerAssigner.ApplyPartitionGridLayers(graph, layers);
                    groupingSupport.UpdateLayers(layers);
                    if (useLayeringPostProcessing)
                    {
                        PostProcessLayering(graph, layers, layoutDataProvider, groupingSupport, busSupport, deleteReversal, hintProvider);
                    }
                    swimlaneSupport.ComputeSwimlanes(layers, layoutDataProvider);

                    // Group nodes are rearranged only when there is at most one partition row, no
                    // layer constraints and no request to keep the layering for groups with
                    // swimlanes.
                    if (!(PartitionGrid.HasMultipleRows(graph) || graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey) != null) && !forceOriginalLayering)
                    {
                        groupingSupport.ArrangeGroupNodes(layers);
                        groupingSupport.UpdateLayers(layers);
                    }
                    if (partitionGrid != null)
                    {
                        SwimlaneLayerAssigner.ApplyPartitionGridRows(graph, layers);
                    }

                    // restore original group bounds
                    if (!keepOriginalGroupSize && hintProvider != null)
                    {
                        groupingSupport.RestoreBounds();
                    }

                    #region Remove the edges that should be routed at the end
                    // Folder edges are restored, recursive edges prepared and folder edges hidden
                    // again, so the preparation sees the folder edges without leaving them in the
                    // graph.
                    selfLoopSupport.RestoreFolderEdges(graph);
                    recursiveEdgeSupport.PrepareRecursiveEdges(graph, layoutDataProvider);
                    selfLoopSupport.HideFolderEdges(graph);
                    #endregion

                    #region Layout Core preparation step

                    // Port indices collected by the port group helper are passed on to proxy
                    // routing in the next call.
                    IEdgeMap sourcePortIndeces = Maps.CreateHashedEdgeMap();
                    IEdgeMap targetPortIndeces = Maps.CreateHashedEdgeMap();
                    portGroupHelper.AssignPortGroupConstraints(layoutDataProvider, layoutDataProviderImpl, groupingSupport, layoutOrientation, mirrorMask,
                        sourcePortIndeces, targetPortIndeces);
                    groupingSupport.RouteEdgesThroughProxies(layers, layoutDataProviderImpl, layoutOrientation, mirrorMask, sourcePortIndeces, targetPortIndeces);

                    groupingSupport.ResolveGroupConnectors(layers, layoutDataProvider, layoutDataProviderImpl, ual);

                    groupingSupport.BuildAlternativeEdgeMap(graph, layoutDataProvider);

                    recursiveEdgeSupport.RouteRecursiveEdges(graph, layers, layoutDataProvider, layoutDataProviderImpl);

                    groupingSupport.CollectHiddenProxyEdges(graph, layoutDataProvider);

                    if (useBackLoopRouting)
                    {
                        TemporaryPortConstraintAssigner.ApplyTemporaryPortConstraints(graph, layers, layoutDataProvider, layoutDataProviderImpl, layoutOrientation, mirrorMask);
                    }
                    if (automaticEdgeGrouping)
                    {
                        PortGroupEdgeAssigner.AssignEdgeGroups(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    }
                    edgeReverser.NormalizeEdges(graph, layoutDataProvider);

                    busSupport.BuildBusNodes(layers, layoutDataProviderImpl, labelLayoutMap, labelLayoutTemp, hintProvider);
                    edgeGroupSupport.InsertGroupLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl, labelLayoutMap, labelLayoutTemp, hintProvider, busSupport);

                    groupingSupport.RepositionGroupNodes(layers);
                    #endregion
                    #region Layout Core step 1: Temporary port assignment
                    // Master edges of port groups are marked before temporary port constraints are
                    // assigned, and port group constraints are applied only afterwards.
                    portGroupHelper.MarkMasterEdges(layoutDataProvider);
                    AssignTemporaryPortConstraints(pco, graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    portGroupHelper.ApplyPortGroupConstraints(layoutDataProvider, layoutDataProviderImpl);
                    groupingSupport.UpdateLayers(layers);

                    // Layer sorting is followed by upward and downward arrangement of group layers
                    // and another UpdateLayers, so group spans match the new layer order.
                    edgeRouter.SortLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    groupingSupport.ArrangeGroupLayersUp(layers);
                    groupingSupport.ArrangeGroupLayersDown(layers);
                    groupingSupport.UpdateLayers(layers);
                    #endregion
                    #region Layout Core step 2: Create dummy nodes for same layer edges, long edges and group borders
                    // This step adds the dummy nodes the sequencer has to order: same-layer edge
                    // handling, long edge splitting, and group border nodes and edges.
                    sameLayerEdgeSupport.AssignSameLayerEdges(graph);
                    edgeSplitter.SplitLongEdges(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    groupingSupport.ApplyLayoutSettings(busSupport);
                    groupingSupport.UpdateGroupLayers(layers);
                    groupingSupport.ConnectGroupBorders(layers, layoutDataProviderImpl);
                    groupingSupport.PrepareLayers(layers);
                    groupingSupport.CreateGroupBorderEdges(layers, layoutDataProviderImpl);
                    groupingSupport.ResolveProxyEdges(layers, selfLoopSupport);
                    #endregion

                    #region Layout Core step 3: Intralayer ordering
                    // Holds the count returned by ResolvePortConflicts; when it is above 0 the
                    // conflicts are resolved again after direct same-layer edges are assigned, and
                    // it is 0 when the run stops after layering.
                    int numberOfExtraBorderBends;
                    if (!stopAfterLayering)
                    {
                        // With a finite budget, sequencing gets Max(40 percent of what remains, 30
                        // percent of the whole budget), capped by the sequencer's own limit.
                        // Example: a budget of 10000 ms with 3000 ms used leaves 7000, giving
                        // Max(2800, 3000) = 3000.
                        long originalSequenceMaxDuration = GetSequencingDuration(constraintSequencer);
                        long currentLayoutDuration = LangSupport.GetFixedTimeMillis();
                        long remainingMaximumDuration = this.maximumDuration - (currentLayoutDuration - startTime);
                        long sequencingDuration = this.maximumDuration == long.MaxValue ?
                            GetSequencingDuration(constraintSequencer) :
                            Math.Min(LangSupport.TruncateToLong(Math.Max(Math.Floor(remainingMaximumDuration * 0.4), Math.Floor(this.maximumDuration * 0.3))), GetSequencingDuration(constraintSequencer));
                        SetSequencingDuration(constraintSequencer, sequencingDuration);
                        groupingSupport.PropagateAlternativeEdges(graph, layoutDataProvider);

                        // With a hint provider, incremental nodes together with their dummies and
                        // edges are hidden, so the sequencer orders only the fixed part;
                        // RestoreIncrementalElements puts them back afterwards.
                        IncrementalState helperStructure = null;
                        if (hintProvider != null)
                        {
                            helperStructure = HideIncrementalElements(graph, layers, layoutDataProvider, hintProvider, groupingSupport);
                        }

                        // The property must be a boxed bool or null for this cast; when it is
                        // absent, sequencing by port groups is on whenever a source or target port
                        // group id provider exists.
                        bool? reduceCrossingsForPortGroups = (bool?)GetAlgorithmProperty("HierarchicLayouter.reduceCrossingsForPorGroups");
                        bool sequenceByPortGroups = (!reduceCrossingsForPortGroups.HasValue || reduceCrossingsForPortGroups.Value) &&
                            (graph.GetDataProvider(PortConstraintKeys.SourcePortGroupIdDpKey) != null ||
                             graph.GetDataProvider(PortConstraintKeys.TargetPortGroupIdDpKey) != null);
                        if (sequenceByPortGroups)
                        {
                            new GroupingSequencer(constraintSequencer, busSupport).SequenceNodeLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                        }
                        else
                        {
                            busSupport.MarkBusStartLayers(layers);
                            constraintSequencer.SequenceNodeLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                        }

                        // Exact-coordinate nodes, swimlanes and sequence constraints are reapplied
                        // on top of the sequencer's order.
                        ReorderExactCoordinateNodes(graph, layoutDataProvider, layers);
                        groupingSupport.ApplyGroupLayerOrder(layers);
                        swimlaneSupport.OrderNodesByLane(graph, layers, layoutDataProvider);
                        if (constraintSupport != null)
                        {
                            constraintSupport.BuildLayers(graph, layers, layoutDataProvider);
                        }
                        // The restored incremental nodes are appended to their layers and flagged
                        // in icnp, then the group state and layer order are rebuilt around them.
                        if (helperStructure != null)
                        {
                            groupingSupport.SetLayerDataProvider(icnp);
                            groupingSupport.ClearGroupState();
                            RestoreIncrementalElements(helperStructure, icnp, graph, layers, layoutDataProvider);
                            groupingSupport.UpdateLayers(layers);
                            groupingSupport.UpdateGroupLayers(layers);
                            groupingSupport.ApplyGroupLayerOrder(layers);
                        }

                        SetSequencingDuration(constraintSequencer, originalSequenceMaxDuration);
                        busSupport.MarkBusStartLayers(layers);
                        // The subgraph sequencer gets what is left of the sequencing share:
                        // sequencingDuration minus the time since sequencing started, never below
                        // 0, capped by its own limit. Example: a share of 3000 ms with 1000 ms
                        // used leaves 2000.
                        long originalAdditionalNodesDuration = GetSequencingDuration(subgraphLayerSequencer);
                        long newAdditionalNodesDuration = sequencingDuration == long.MaxValue ?
                            GetSequencingDuration(subgraphLayerSequencer) :
                            Math.Min(Math.Max(0L, sequencingDuration - LangSupport.GetFixedTimeMillis() + currentLayoutDuration), GetSequencingDuration(subgraphLayerSequencer));
                        SetSequencingDuration(subgraphLayerSequencer, newAdditionalNodesDuration);
                        subgraphLayerSequencer.SequenceNodeLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                        groupingSupport.UpdateNodePositions(layers);

                        copiedLayoutGraphHandler.ReinsertLeafNodes(graph, layers, sameLayerEdgeSupport);

                        numberOfExtraBorderBends = sameLayerEdgeSupport.ResolvePortConflicts(graph, layers, layoutDataProvider, layoutDataProviderImpl);

                        busSupport.AlignBusNodes(layoutDataProviderImpl);

                        if (pco is PortCandidateOptimizer)
                        {
                            PortCandidateOptimizer pcoInstance = (PortCandidateOptimizer) pco;
                            long originalDurationValue = pcoInstance.GetMaximalDurationOfOptimizeAfterSequencing();
                            // The optimizer gets Max(50 percent of the remainder measured before
                            // sequencing, 30 percent of the whole budget), capped by its own
                            // limit; the finally block puts the saved limit back.
                            long maxDurationValue = this.maximumDuration == long.MaxValue ?
                                originalDurationValue :
                                Math.Min(LangSupport.TruncateToLong(Math.Max(Math.Floor(remainingMaximumDuration * 0.5), Math.Floor(this.maximumDuration * 0.3))), originalDurationValue);
                            pcoInstance.SetMaximalDurationOfOptimizeAfterSequencing(maxDurationValue);
                        }
                        OptimizeAfterSequencing(pco, graph, layers, layoutDataProvider, layoutDataProviderImpl);
                        SetSequencingDuration(subgraphLayerSequencer, originalAdditionalNodesDuration);
                    }
                    else
                    {
                        numberOfExtraBorderBends = 0;
                    }
                    #endregion
                    groupingSupport.ApplyGroupLayerOrder(layers);

                    IList<object> edgeStructures = edgeLabelingSupport.InsertLabelLayers(graph, layers,
                        layoutDataProvider, layoutDataProviderImpl, groupingSupport, busSupport);
                    groupingSupport.ResetLayerOrder(layers);

                    #region Layout Core step 4: assign Ports
                    // Port and same-layer steps can move nodes, so exact-coordinate, swimlane and
                    // constraint orders are reapplied before and after them.
                    ReorderExactCoordinateNodes(graph, layoutDataProvider, layers);
                    swimlaneSupport.OrderNodesByLane(graph, layers, layoutDataProvider);
                    if (constraintSupport != null)
                    {
                        constraintSupport.BuildLayers(graph, layers, layoutDataProvider);
                    }

                    sameLayerEdgeSupport.AssignDirectSameLayerEdges(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    if (numberOfExtraBorderBends > 0)
                    {
                        sameLayerEdgeSupport.ResolvePortConflicts(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    }
                    groupingSupport.AssignPortConstraintsToProxies(layers, layoutDataProviderImpl);
                    ReorderExactCoordinateNodes(graph, layoutDataProvider, layers);
                    swimlaneSupport.OrderNodesByLane(graph, layers, layoutDataProvider);
                    if (constraintSupport != null)
                    {
                        constraintSupport.BuildLayers(graph, layers, layoutDataProvider);
                        swimlaneSupport.OrderNodesByLane(graph, layers, layoutDataProvider);
                    }

                    // Group sizes and self-loops are settled before ports are assigned, and edge
                    // labels on node ports are placed only once the ports exist.
                    groupingSupport.ResizeGroupNodes(layers);
                    selfLoopSupport.DistributeSelfLoops(graph, layoutDataProvider);
                    portAllocator.AssignPorts(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    if (nodePortAssignment)
                    {
                        edgeLabelingSupport.PlaceEdgeLabels(graph, layoutDataProvider, EdgeLabelPlacer.GetNodeDataProvider(graph), busSupport);
                    }
                    #endregion
                    #region Layout Core step 5: calculate coordinates and edge routes.
                    // PlaceLabels runs with phase 1 here, phase 2 after layer coordinates and
                    // layer routing, and phase 3 before final routing, each with its own
                    // node-label flag.
                    nodeBorderSupport.PlaceLabels(graph, layoutDataProvider, 1, considerNodeLabelsForSelfloops);
                    selfLoopSupport.LayoutSelfLoops(graph, layers, layoutDataProvider);

                    // A fresh node map is offered under this key for the placement step and
                    // removed again after it.
                    graph.AddDataProvider(SimplexNodePlacer.NodeUniformCoordinatesDpKey, Maps.CreateHashedNodeMap());

                    constraintNodePlacer.AssignLayerCoordinates(graph, layoutDataProvider, layers);
                    edgeRouter.RouteLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    nodeBorderSupport.PlaceLabels(graph, layoutDataProvider, 2, considerNodeLabelsForDrawing);

                    // When the run stops after layering or sequencing, only layer coordinates are
                    // assigned, and sequence coordinates and routing preparation are skipped.
                    if (!stopAfterLayering && !stopAfterSequencing)
                    {
                        // The border line distance is visible to the calculator only during
                        // Initialize.
                        graph.AddDataProvider("y.layout.hierarchic.incremental.HierarchicLayouter.minBorderLineDist", DataProviders.CreateConstantDataProvider(minBorderLineDist));
                        calculator.Initialize(graph, layers, layoutDataProvider);
                        graph.RemoveDataProvider("y.layout.hierarchic.incremental.HierarchicLayouter.minBorderLineDist");
                        long originalCoordinateAssignmentMaxDuration = GetPlacementDuration(constraintNodePlacer);

                        // Placement gets Max(70 percent of the remaining budget, 30 percent of the
                        // whole budget), capped by the placer's own limit.
                        long remainingMaximumDuration = this.maximumDuration - (LangSupport.GetFixedTimeMillis() - startTime);
                        long coordinateAssignmentDuration = this.maximumDuration == long.MaxValue ?
                            GetPlacementDuration(constraintNodePlacer) :
                            Math.Min(LangSupport.TruncateToLong(Math.Max(Math.Floor(remainingMaximumDuration * 0.7), Math.Floor(this.maximumDuration * 0.3))), GetPlacementDuration(constraintNodePlacer));
                        SetPlacementDuration(constraintNodePlacer, coordinateAssignmentDuration);
                        // The finally ensures the calculator is disposed even when placement
                        // throws.
                        try
                        {
                            constraintNodePlacer.AssignSequenceCoordinates(graph, layoutDataProvider, layers, calculator);
                        }
                        finally
                        {
                            calculator.Dispose(graph, layers, layoutDataProvider);
                        }
                        SetPlacementDuration(constraintNodePlacer, originalCoordinateAssignmentMaxDuration);
                    }
                    graph.RemoveDataProvider(SimplexNodePlacer.NodeUniformCoordinatesDpKey);

                    edgeRouter.OptimizeLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    if (!stopAfterLayering && !stopAfterSequencing)
                    {
                        nodeBorderSupport.PlaceLabels(graph, layoutDataProvider, 3, considerNodeLabelsForRouting);

                        long originalEdgeRoutingMaxDuration = GetEdgeRoutingDuration(edgeRouter);

                        // Routing gets all of the remaining budget but at least 20 percent of the
                        // whole. Example: a budget of 10000 ms with 9500 ms used leaves 500, so
                        // Max(500, 2000) = 2000 ms, capped by the router's own limit.
                        long remainingMaximumDuration = this.maximumDuration - (LangSupport.GetFixedTimeMillis() - startTime);
                        long edgeRoutingMaxDuration = this.maximumDuration == long.MaxValue ?
                            GetEdgeRoutingDuration(edgeRouter) :
                            Math.Min(LangSupport.TruncateToLong(Math.Max((double)remainingMaximumDuration, Math.Floor(this.maximumDuration * 0.2))), GetEdgeRoutingDuration(edgeRouter));
                        SetEdgeRoutingDuration(edgeRouter, edgeRoutingMaxDuration);
                        edgeRouter.Prepare(graph, layers, layoutDataProvider);
                        SetEdgeRoutingDuration(edgeRouter, originalEdgeRoutingMaxDuration);
                    }

                    // The following steps take the helper structures apart again: same-layer
                    // edges, labels, proxies, bend chains, group edges, edge directions, recursive
                    // edges and bus dummies.
                    edgeRouter.BalanceLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    sameLayerEdgeSupport.RestoreEdges(graph);
                    edgeRouter.FinishLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);

                    edgeLabelingSupport.ApplyLabelNodeLayout(graph, layers, layoutDataProvider, layoutDataProviderImpl, edgeStructures);
                    edgeLabelingSupport.OffsetLabelsToNodes(graph);
                    edgeLabelingSupport.PostProcessNodeLabels(graph);
                    if (nodePortAssignment)
                    {
                        edgeLabelingSupport.FinishNodeLabels(graph);
                    }
                    groupingSupport.RestoreProxyEdges();
                    edgeSplitter.MergeBendChains(graph, layoutDataProvider);
                    groupingSupport.RestoreEdgeEndpoints(graph);
                    edgeRouter.CompactLayers(graph, layers, layoutDataProvider, layoutDataProviderImpl);
                    edgeGroupSupport.RestoreGroupEdges(graph, layers, layoutDataProvider);
                    edgeLabelingSupport.PlaceSameLayerEdgeLabels(graph, layers, layoutDataProvider);

                    // Bends are reduced once before group edges are routed and once more at the
                    // very end.
                    ReduceBendCount(graph);
                    edgeGroupSupport.RouteGroupEdges(graph, layoutDataProvider, gridSupport);

                    edgeReverser.RestoreEdgeDirections(graph, layoutDataProvider);
                    recursiveEdgeSupport.RestoreRecursiveEdges(graph, layoutDataProvider);

                    copiedLayoutGraphHandler.ReverseEdges(graph);

                    groupingSupport.UnhideGroupNodes();
                    groupingSupport.UpdateGroupNodeBounds(layers);
                    busSupport.RemoveBusDummies(labelLayoutMap);

                    // Each edge reversed by priority before layering gets its second Reverse call
                    // here.
                    if (useCriticalPriorities && reversed != null)
                    {
                        IEdgeCursor reversedCursor = reversed.Edges();
                        while (reversedCursor.Ok)
                        {
                            edgeReverser.Reverse(graph, layoutDataProvider, reversedCursor.Edge);
                            reversedCursor.Next();
                        }
                    }

                    selfLoopSupport.RestoreSelfLoops(graph);
                    selfLoopSupport.OffsetEdgePoints(graph, layers, layoutDataProvider);
                    edgeLabelingSupport.PlaceSelfLoopLabels(graph, layers, layoutDataProvider);

                    labelOrientationSupport.ResetAmbiguousLabelDescriptors(graph);
                    groupingSupport.RerouteGroupEdges();
                    groupingSupport.RemoveDummyNodes(layers);
                    groupingSupport.RemoveConnectorLayers();
                    portGroupHelper.RestorePortGroupIdProviders();

                    ReduceBendCount(graph);

                    #endregion
                    #endregion
                    // Layer and sequence indices are published only after the cleanup above.
                    PublishLayers(graph, layers);
                    PublishSequences(graph, layers, layoutDataProvider);
                }
                finally
                {
                    // Writes back the optimizer settings saved before the run, undoing both the
                    // property overrides and the time limit.
                    if (pco is PortCandidateOptimizer)
                    {
                        PortCandidateOptimizer newPc = (PortCandidateOptimizer)pco;
                        newPc.SetSimulatedAnnealingCoolDownRounds(cooldown);
                        newPc.SetSimulatedAnnealingInnerRoundsMultiplier(inner);
                        newPc.SetMaximalDurationOfOptimizeAfterSequencing(maxdur);
                    }
                    orientationLayout.RestoreProviders(graph);
                    if (constraintSupport != null)
                    {
                        constraintSupport.Reset();
                    }
                    if (groupingSupport != null)
                    {
                        groupingSupport.ReleaseHierarchy();
                    }

                    busSupport.ReleaseResources();
                    if (edgeGroupSupport != null)
                    {
                        edgeGroupSupport.ClearState();
                    }

                    // The label placer, temporary label map, constraint builder and collapsed
                    // nodes are released here whether or not the layout finished.
                    EdgeLabelPlacer.DetachFromGraph(graph);
                    if (labelLayoutTemp != null)
                    {
                        labelLayoutTemp.Detach();
                        graph.DisposeEdgeMap(labelLayoutMap);
                        labelLayoutMap = null;
                        labelLayoutTemp = null;
                    }
                    constraintBuilder.Unprepare();
                    if (nodeCollapser != null)
                    {
                        nodeCollapser.RestoreNodes(graph);
                    }
                    // The maps and providers created for the run are disposed or removed; the
                    // same-layer candidate provider goes back to its saved value, or is removed if
                    // there was none.
                    graph.DisposeEdgeMap(edgeDataMap);
                    graph.DisposeNodeMap(nodeDataMap);
                    graph.DisposeNodeMap(icnp);
                    if (cdp != null)
                    {
                        graph.AddDataProvider(HierarchicLayerAssigner.SameLayerCandidateDpKey, cdp);
                    }
                    else
                    {
                        graph.RemoveDataProvider(HierarchicLayerAssigner.SameLayerCandidateDpKey);
                    }
                    graph.RemoveDataProvider(IncrementalNodesDpKey);
                    graph.RemoveDataProvider(ConstraintSupportDpKey);
                    graph.RemoveDataProvider(GroupingSupportDpKey);
                    graph.RemoveDataProvider(GridSupportDpKey);
                    graph.RemoveDataProvider(BorderDistanceCalculator.LeftBorderDpKey);
                    graph.DisposeNodeMap(portSizeMap);
                    graph.RemoveDataProvider(BorderDistanceCalculator.RightBorderDpKey);
                    graph.DisposeNodeMap(nodePortDistanceMap);
                    // The caller's incremental hint provider replaces the wrapper installed at the
                    // start.
                    if (preserveLayers && incrementalHints != null)
                    {
                        graph.AddDataProvider(HierarchicLayout.IncrementalHintsDpKey, incrementalHints);
                    }
                }
			}
		}

		private bool HasUniformPortGroupNodes(LayoutGraph graph, GroupHierarchy groups)
		{
			// True only if the provider exists and flags at least one group node; flagged nodes
			// that are not groups do not count.
			IDataProvider uniformGroups = graph.GetDataProvider(HierarchicLayout.UniformPortAssignmentGroupsDpKey);
			if (uniformGroups == null)
			{
				return false;
			}
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (uniformGroups.GetBool(node) && groups.IsGroupNode(node))
				{
					return true;
				}
				nodeCursor.Next();
			}
			return false;
		}

		private void ReorderExactCoordinateNodes(LayoutGraph graph, ILayoutDataProvider layoutData, ILayers layers)
		{
			// Nodes with exact coordinates keep their order and x positions; between two of them
			// the other nodes are packed from the right border of the earlier one, and normal
			// nodes that would pass the left border of the later one are moved behind it.
			double nodeDistance;
			double nodeToEdgeDistance;
			double edgeDistance;
			IDrawingDistanceCalculator drawingDistanceCalculator = DrawingDistanceCalculator;
			if (drawingDistanceCalculator is DefaultDrawingDistanceCalculator)
			{
				DefaultDrawingDistanceCalculator defaultDrawingDistanceCalculator = (DefaultDrawingDistanceCalculator)drawingDistanceCalculator;
				nodeToEdgeDistance = defaultDrawingDistanceCalculator.NodeToEdgeDistance;
				nodeDistance = defaultDrawingDistanceCalculator.NodeToNodeDistance;
				edgeDistance = defaultDrawingDistanceCalculator.EdgeToEdgeDistance;
			}
			else
			{
				nodeDistance = 10;
				nodeToEdgeDistance = 5;
				edgeDistance = 5;
			}
			// Each layer is handled on its own; nodes before the first exact-coordinate node stay
			// where they are.
			for (int i = 0; i < layers.Size(); i++)
			{
				ILayer layer = layers.GetLayer(i);
				bool changed = false;
				NodeList nodeList = new NodeList();
				Node lastFixed = null;
				NodeList pending = new NodeList();
				INodeCursor nodeCursor = layer.List.Nodes();
				while (nodeCursor.Ok)
				{
					Node node2 = nodeCursor.Node;
					if (UsesExactCoordinates(layoutData, node2))
					{
						if (lastFixed != null)
						{
							double limit = graph.GetX(node2);
							double position = graph.GetX(lastFixed) + graph.GetWidth(lastFixed);
							int previousType = 0;
							NodeList postponed = new NodeList();
							// Nodes that are neither normal nor bends are kept without taking
							// space, bends take space but are never moved, and only normal nodes
							// can be postponed.
							INodeCursor nodeCursor2 = pending.Nodes();
							while (nodeCursor2.Ok)
							{
								Node node3 = nodeCursor2.Node;
								sbyte nodeType = (sbyte)layoutData.GetNodeData(node3).Type;
								bool isNormal = nodeType == (sbyte) NodeDataType.Normal;
								if (!isNormal && nodeType != (sbyte) NodeDataType.Bend)
								{
									nodeList.Add(node3);
								}
								else
								{
									double distance;
									// The gap depends on the raw type value of the previously
									// packed node, which starts at 0, and on the type of the
									// current node: node distance, edge distance or node-to-edge
									// distance.
									if (previousType == 0 && nodeType == (sbyte) NodeDataType.Normal)
									{
										distance = nodeDistance;
									}
									else if (previousType == 1 && nodeType == (sbyte) NodeDataType.Bend)
									{
										distance = edgeDistance;
									}
									else
									{
										distance = nodeToEdgeDistance;
									}
									// Worked example, assuming a gap of 10: the earlier fixed node
									// ends at x = 30 and the next one starts at x = 100; a normal
									// node of width 40 reaches 80 and stays, and a second one
									// would reach 130 and is postponed behind the fixed node.
									double nextPosition = position + distance + graph.GetWidth(node3);
									if (isNormal && nextPosition > limit)
									{
										postponed.Add(node3);
										changed = true;
									}
									else
									{
										position = nextPosition;
										nodeList.Add(node3);
									}
									previousType = nodeType;
								}
								nodeCursor2.Next();
							}
							// Postponed nodes become the pending nodes after the new fixed node,
							// so they are tested again against the next one.
							pending.Clear();
							pending.Splice(postponed);
						}
						nodeList.Add(node2);
						lastFixed = node2;
					}
					else if (lastFixed == null)
					{
						nodeList.Add(node2);
					}
					else
					{
						pending.Add(node2);
					}
					nodeCursor.Next();
				}
				// The layer is rewritten only when something was postponed, since otherwise the
				// collected order equals the original; pending nodes left after the last fixed
				// node are appended at the end.
				if (changed)
				{
					nodeList.Splice(pending);
					layer.SetNodeOrder(nodeList);
				}
			}
		}

		private static bool UsesExactCoordinates(ILayoutDataProvider layoutData, Node node)
		{
			// Null nodes and non-normal nodes never count. A normal node must carry an
			// IncrementalHint here, since its type is read without a null test, and only the exact
			// sequence (Bigger) and exact coordinates (Large) hint types count.
			if (node == null)
			{
				return false;
			}
			INodeData nodeData = layoutData.GetNodeData(node);
			return nodeData != null && nodeData.Type == NodeDataType.Normal && (((IncrementalHint)nodeData.IncrementalHint).HintType() == ScaleSetting.Bigger || ((IncrementalHint)nodeData.IncrementalHint).HintType() == ScaleSetting.Large);
		}

		private void AssignLayersRecursively(LayoutGraph graph, ILayoutDataProvider layoutData, ILayers layers, IncrementalHintProvider hintProvider, ILayerer incrementalLayerer, INodeMap incrementalNodes, GroupHierarchy groups, BusStructureSupport busSupport)
		{
			// Group nodes are unhidden only to choose between the two paths and are hidden again
			// on both, so callers keep the hidden state they had. With a non-flat hierarchy, bus
			// nodes are hidden while GroupedLayerer runs; otherwise the flat incremental path runs
			// with the configured Layerer and no item factory.
			groups.UnhideGroupNodes();
			if (groups.IsGroupingEnabled() && !GroupingSupport.IsFlat(graph))
			{
				NodeList busNodes = busSupport.HideBusNodes(graph);
				new GroupedLayerer(this, incrementalLayerer, hintProvider, incrementalNodes, false, (sbyte)GetGroupAlignment()).AssignLayers(graph, layers, layoutData);
				busSupport.ShowBusNodes(graph, busNodes);
				groups.HideGroupNodes();
				return;
			}
			groups.HideGroupNodes();
			AssignLayersIncrementally(graph, hintProvider, Layerer, layers, layoutData, incrementalLayerer, incrementalNodes, groups, null);
		}

		private static bool HasLayerHint(Node node, IncrementalHintProvider hintProvider)
		{
			// A null provider means no node has a layer hint.
			IncrementalHint hint = (hintProvider == null ? null : (IncrementalHint)hintProvider.Get(node));
			return hint != null && hint.HintType() == ScaleSetting.Unset;
		}

		private static bool HasDirectedRecursiveEdge(Node node, ILayoutDataProvider layoutData)
		{
			// Every incident edge must have edge data with a layout descriptor, since both are
			// dereferenced without a null test.
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (layoutData.GetEdgeData(edge).EdgeLayoutDescriptor.RecursiveEdgeStyle == RecursiveEdgeStyle.Directed)
				{
					return true;
				}
				edgeCursor.Next();
			}
			return false;
		}

		private static void PostProcessLayering(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, GroupHierarchy groups, BusStructureSupport busSupport, bool incrementalOnly, IncrementalHintProvider hintProvider)
		{
			// Moves unconstrained normal nodes in groups to the group's first or last layer when
			// their neighbours lie on that side, then drops layers left empty; group nodes are
			// unhidden only for the duration of this method.
			groups.UnhideGroupNodes();
			INodeMap constrainedNodes = graph.CreateNodeMap();
			// Nodes tied by a layer constraint, on either end of it, are never moved.
			MarkLayerConstrainedNodes(graph, constrainedNodes);
			bool changed = false;
			bool hasRows = PartitionGrid.HasMultipleRows(graph);
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				// The caller passes its deleteReversal flag as incrementalOnly; when it is true
				// only nodes with a layer hint may move, so without a hint provider nothing moves.
				if (!groups.IsGroupNode(node) && !constrainedNodes.GetBool(node) && (!incrementalOnly || HasLayerHint(node, hintProvider)))
				{
					if (!HasDirectedRecursiveEdge(node, layoutData))
					{
						INodeData nodeData = layoutData.GetNodeData(node);
						Node groupNode = nodeData.GroupNode;
						// Nodes outside groups and nodes in groups that have a bus are left alone.
						if (groupNode != null && !busSupport.HasBusFor(groupNode))
						{
							GroupNodeInfo groupInfo = groups.GetGroupInfo(groupNode);
							int layer = nodeData.Layer;
							int newLayer = GetPreferredGroupLayer(node, groupInfo, layoutData, groups);
							if (newLayer != layer && (groupInfo.FirstLayer.Index == newLayer || groupInfo.LastLayer.Index == newLayer))
							{
								ILayer targetLayer = layers.GetLayer(newLayer);
								// With several partition rows, a move also needs the node's row
								// range to cover the rows shared by the target layer.
								if (!hasRows || FitsLayerRows(node, targetLayer, graph))
								{
									layers.GetLayer(layer).Remove(node);
									targetLayer.Add(node);
									changed = true;
								}
							}
						}
					}
				}
				nodeCursor.Next();
			}
			if (changed)
			{
				// Empty layers are collected first and removed afterwards, because removing a
				// layer shifts the indices of the layers behind it.
				YList emptyLayers = new YList();
				int i;
                ILayer layer3;
				for (i = 0; i < layers.Size(); i++)
				{
                    layer3 = layers.GetLayer(i);
					if (layer3.List.Count == 0)
					{
						emptyLayers.Add(layer3);
					}
				}
				ICursor cursor = emptyLayers.Cursor();
				while (cursor.Ok)
				{
					((ILayer)cursor.Current).Remove();
					cursor.Next();
				}
			}
			graph.DisposeNodeMap(constrainedNodes);
			groups.HideGroupNodes();
			if (changed)
			{
				groups.UpdateLayers(layers);
			}
		}

		private static bool FitsLayerRows(Node node, ILayer layer, LayoutGraph graph)
		{
			// Nodes without a partition cell always fit. Otherwise the loop intersects the row
			// ranges of the layer's nodes, and the node fits only if its own range contains that
			// intersection. Example: ranges [1,3] and [2,4] intersect in [2,3]; a node with [0,5]
			// fits and one with [2,2] does not. An empty layer leaves the bounds at Int32.MinValue
			// and Int32.MaxValue, so it accepts only a range spanning the whole int range.
			if ((PartitionCellId)graph.GetDataProvider(PartitionGrid.PartitionCellIdDpKey).Get(node) == null)
			{
				return true;
			}
			int maxOfMins = Int32.MinValue;
			int minOfMaxs = Int32.MaxValue;
			RowRange range;
			INodeCursor nodeCursor = layer.List.Nodes();
			while (nodeCursor.Ok)
			{
				RowRange otherRange = RowRange.GetRowRange(nodeCursor.Node, graph);
				maxOfMins = Math.Max(maxOfMins, otherRange.GetMin());
				minOfMaxs = Math.Min(minOfMaxs, otherRange.GetMax());
				nodeCursor.Next();
			}
			range = RowRange.GetRowRange(node, graph);
			return range.GetMin() <= maxOfMins && !(range.GetMax() < minOfMaxs);
		}

		private static int GetPreferredGroupLayer(Node node, GroupNodeInfo groupInfo, ILayoutDataProvider layoutData, GroupHierarchy groups)
		{
			int layer = layoutData.GetNodeData(node).Layer;
			// Isolated nodes, nodes without group info, and nodes not in the group's first or last
			// layer keep their layer.
			if (node.Degree == 0 || groupInfo == null)
			{
				return layer;
			}
			int firstIndex = groupInfo.FirstLayer.Index;
			int lastIndex = groupInfo.LastLayer.Index;
			if (layer != firstIndex && layer != lastIndex)
			{
				return layer;
			}
			// Each neighbour entirely after the group's last layer adds 1, each entirely before
			// its first layer subtracts 1, and any neighbour overlapping the group's layer span
			// keeps the node where it is; group neighbours are judged by their own span.
			int balance = 0;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Node opposite = edgeCursor.Edge.Opposite(node);
				if (groups.IsGroupNode(opposite))
				{
					GroupNodeInfo otherInfo = groups.GetGroupInfo(opposite);
					int otherFirst = otherInfo.FirstLayer.Index;
					int otherLast = otherInfo.LastLayer.Index;
					if (otherFirst > lastIndex)
					{
						balance++;
					}
					else
					{
						if (otherLast >= firstIndex)
						{
							return layer;
						}
						balance--;
					}
				}
				else
				{
					int otherLayer = layoutData.GetNodeData(opposite).Layer;
					if (otherLayer > lastIndex)
					{
						balance++;
					}
					else
					{
						if (otherLayer >= firstIndex)
						{
							return layer;
						}
						balance--;
					}
				}
				edgeCursor.Next();
			}
			// A tie goes to the first layer. Example: a group spans layers 2 to 5 and the node
			// sits in layer 2; neighbours in layers 7, 8 and 0 give 1 + 1 - 1 = 1, so the node
			// moves to layer 5.
			if (balance <= 0)
			{
				return firstIndex;
			}
			return lastIndex;
		}

		private static void MarkLayerConstrainedNodes(LayoutGraph graph, INodeMap constrainedNodes)
		{
			// Queried with the graph, the layer-constraint provider yields a provider from node
			// ids to lists of constraints; without it nothing is marked.
			IDataProvider dataProvider = graph.GetDataProvider(LayerConstraintsKeys.LayerConstraintsKey);
			IDataProvider constraints = (dataProvider == null ? null : (IDataProvider)dataProvider.Get(graph));
			if (constraints == null)
			{
				return;
			}
			// Ids come from NodeIdDpKey when present, with the node itself used when it has no id;
			// when two nodes share an id, the later one in cursor order wins.
			IDataProvider nodeIds = graph.GetDataProvider(LayoutKeys.NodeIdDpKey);
			HashMap nodesById = new HashMap();
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				Node node = nodeCursor.Node;
				if (nodeIds == null)
				{
					nodesById[node] = node;
				}
				else
				{
					object obj = ((nodeIds.Get(node) != null) ? nodeIds.Get(node) : node);
					nodesById[obj] = node;
				}
				nodeCursor.Next();
			}
			GroupingSupport groupingSupport = new GroupingSupport(graph);
			INodeCursor nodeCursor2 = graph.GetNodeCursor();
			while (nodeCursor2.Ok)
			{
				Node node2 = nodeCursor2.Node;
				object obj2 = ((nodeIds == null || nodeIds.Get(node2) == null) ? node2 : nodeIds.Get(node2));
				YList list = (YList)constraints.Get(obj2);
				if (list != null)
				{
					ICursor cursor = list.Cursor();
					while (cursor.Ok)
					{
						object obj3 = cursor.Current;
						// Both the node owning the constraint and its subject are marked; a
						// subject with no matching node marks only the owner.
						if (obj3 is LayerConstraint)
						{
							constrainedNodes.SetBool(node2, true);
							Object subject = ((LayerConstraint)obj3).Subject();
							Node node3 = (Node)nodesById[subject];
							if (node3 != null)
							{
								constrainedNodes.SetBool(node3, true);
							}
						}
						cursor.Next();
					}
				}
				nodeCursor2.Next();
			}
			groupingSupport.Dispose();
		}

		private void SetEdgeRoutingDuration(ILayeringStage edgeRouter, long duration)
		{
			// Only HierarchicEdgeRouter has a settable limit; for any other router the value is
			// dropped.
			if (edgeRouter is HierarchicEdgeRouter)
			{
				((HierarchicEdgeRouter)edgeRouter).SetTimeLimit(duration);
			}
		}

		private long GetEdgeRoutingDuration(ILayeringStage edgeRouter)
		{
			if (edgeRouter is HierarchicEdgeRouter)
			{
				return ((HierarchicEdgeRouter)edgeRouter).GetTimeLimit();
			}
			// Returning Int64.MaxValue for other routers leaves the Min in ApplyLayoutCore at the
			// computed share, which the setter then ignores.
			return Int64.MaxValue;
		}

		private void SetLayeringDuration(ILayerer layerer, long duration)
		{
			// Unwraps MultiComponentLayerer and then DelegatingLayerer to reach a WeightedLayerer;
			// any other layerer keeps its own limit.
			object obj = layerer;
			if (obj is MultiComponentLayerer)
			{
				obj = ((MultiComponentLayerer)obj).SingleComponentLayerer;
			}
			if (obj is DelegatingLayerer)
			{
				obj = ((DelegatingLayerer)obj).LayerAssigner;
			}
			if (obj is WeightedLayerer)
			{
				((WeightedLayerer)obj).MaximumDuration = duration;
			}
		}

		private long GetLayeringDuration(ILayerer layerer)
		{
			// Mirrors SetLayeringDuration and returns Int64.MaxValue when no WeightedLayerer is
			// reached.
			object obj = layerer;
			if (obj is MultiComponentLayerer)
			{
				obj = ((MultiComponentLayerer)obj).SingleComponentLayerer;
			}
			if (obj is DelegatingLayerer)
			{
				obj = ((DelegatingLayerer)obj).LayerAssigner;
			}
			if (obj is WeightedLayerer)
			{
				return ((WeightedLayerer)obj).MaximumDuration;
			}
			return Int64.MaxValue;
		}

		private void SetSequencingDuration(ISequencer sequencer, long duration)
		{
			// The two recognised sequencer types expose their limit under different property
			// names; other sequencers are left unchanged.
			if (sequencer is DefaultLayerSequencer)
			{
				((DefaultLayerSequencer)sequencer).MaximumDuration = duration;
				return;
			}
			if (sequencer is SubgraphLayerSequencer)
			{
				((SubgraphLayerSequencer)sequencer).MaximalDuration = duration;
			}
		}

		private long GetSequencingDuration(ISequencer sequencer)
		{
			if (sequencer is DefaultLayerSequencer)
			{
				return ((DefaultLayerSequencer)sequencer).MaximumDuration;
			}
			if (sequencer is SubgraphLayerSequencer)
			{
				return ((SubgraphLayerSequencer)sequencer).MaximalDuration;
			}
			return Int64.MaxValue;
		}

		private void SetPlacementDuration(INodePlacer nodePlacer, long duration)
		{
			if (nodePlacer is SimplexNodePlacer)
			{
				((SimplexNodePlacer)nodePlacer).MaximumDuration = duration;
			}
		}

		private long GetPlacementDuration(INodePlacer nodePlacer)
		{
			if (nodePlacer is SimplexNodePlacer)
			{
				return ((SimplexNodePlacer)nodePlacer).MaximumDuration;
			}
			return Int64.MaxValue;
		}

		private void AssignLayersIncrementally(LayoutGraph graph, IDataProvider hints, ILayerer layerer, ILayers layers, ILayoutDataProvider layoutData, ILayerer incrementalLayerer, INodeMap incrementalNodes, GroupHierarchy groups, IItemFactory itemFactory)
		{
			// Group edges may be redirected first; then incremental items are hidden, the
			// remaining graph is layered, LayerIncrementalItems adds the hidden items back, and
			// the group edges are restored last.
			EdgeList redirectedEdges = new EdgeList();
			EdgeList hiddenEdges = new EdgeList();
			IEdgeMap redirectedEdgeMap = Maps.CreateHashedEdgeMap();
			// When group-node edges are considered, edges inside groups are hidden and edges at
			// group nodes are replaced by edges to the group members, so the layerer sees group
			// connections on the member nodes.
			if (IsGroupNodeEdgeConsiderationEnabled() && groups != null && groups.IsGroupingEnabled())
			{
				groups.UnhideGroupNodes();
				HideInnerGroupEdges(graph, hiddenEdges, groups, null);
				RedirectGroupEdges(graph, redirectedEdges, hiddenEdges, groups, null, redirectedEdgeMap, itemFactory);
				groups.HideGroupNodes();
			}
			IncrementalState state = HideIncrementalItems(graph, hints, groups,
																 redirectedEdgeMap);
			INodeMap virtualNodes = Maps.CreateHashedNodeMap();
			// A ConstraintIncrementalLayerer sees the fixed nodes during the main layering but
			// flagged in virtualNodes; only the nodes are unhidden, they are hidden again
			// afterwards and layered for real by LayerIncrementalItems.
			if (layerer is ConstraintIncrementalLayerer)
			{
				IToggleable enumerator = CollectionExtensions.AsIterator<object>(state.FixedNodes);
				Node node;
				while (enumerator.IsEnabled())
				{
					node = (Node)enumerator.GetValue();
					graph.Unhide(node);
					virtualNodes.SetBool(node, true);
				}
				((ConstraintIncrementalLayerer)layerer).SetVirtualNodeMap(virtualNodes);
				layerer.AssignLayers(graph, layers, layoutData);
				IToggleable enumerator2 = CollectionExtensions.AsIterator<object>(state.FixedNodes);
				while (enumerator2.IsEnabled())
				{
					Node node2 = (Node)enumerator2.GetValue();
					virtualNodes.SetBool(node2, false);
					graph.Hide(node2);
				}
			}
			else
			{
				// Other layerers reach the group hierarchy through a temporary provider that is
				// removed right after layering.
				graph.AddDataProvider(AspectRatioComponentLayerer.GroupingSupportDpKey, DataProviders.CreateConstantDataProvider(groups));
				layerer.AssignLayers(graph, layers, layoutData);
				graph.RemoveDataProvider(AspectRatioComponentLayerer.GroupingSupportDpKey);
			}
			// Partition grid layers are applied before the incremental items are inserted.
			SwimlaneLayerAssigner.ApplyPartitionGridLayers(graph, layers);
			LayerIncrementalItems(incrementalLayerer, graph, layers, layoutData, state, incrementalNodes, virtualNodes);
			if (IsGroupNodeEdgeConsiderationEnabled() && groups != null && groups.IsGroupingEnabled())
			{
				groups.UnhideGroupNodes();
				RestoreGroupEdges(graph, redirectedEdges, hiddenEdges);
				groups.HideGroupNodes();
			}
		}

		private void RestoreGroupEdges(LayoutGraph graph, EdgeList redirectedEdges, EdgeList hiddenEdges)
		{
			// Redirected edges existed only for layering and are removed for good; the original
			// edges hidden in their place are unhidden.
			IEdgeCursor edgeCursor = redirectedEdges.Edges();
			Edge edge;
			while (edgeCursor.Ok)
			{
				edge = edgeCursor.Edge;
				graph.RemoveEdge(edge);
				edgeCursor.Next();
			}
			IEdgeCursor edgeCursor2 = hiddenEdges.Edges();
			while (edgeCursor2.Ok)
			{
				Edge edge2 = edgeCursor2.Edge;
				graph.Unhide(edge2);
				edgeCursor2.Next();
			}
		}

		private void RedirectGroupEdges(LayoutGraph graph, EdgeList redirectedEdges, EdgeList hiddenEdges, GroupHierarchy groups, Node groupNode, IEdgeMap redirectedEdgeMap, IItemFactory itemFactory)
		{
			NodeList nodeList;
			IEdgeCursor edgeCursor;
			Edge edge;
			Node node;
			INodeCursor nodeCursor;
			Node node2;
			IEdgeCursor edgeCursor2;
			Edge edge2;
			Node node3;
			INodeCursor nodeCursor2;
			Node node4;
			// The first call passes null, which skips this block and only recurses into the
			// top-level groups.
			if (groupNode != null)
			{
				nodeList = groups.GetNodesInGroup(groupNode);
				// In-edges are copied into a list first so hiding them does not disturb the
				// traversal. Example: with members a and b, an edge from x to the group becomes x
				// to a and x to b; if x is itself a group with members c and d, four edges are
				// created.
				EdgeList inEdges = new EdgeList(groupNode.GetInEdgeCursor(null));
				edgeCursor = inEdges.Edges();
				while (edgeCursor.Ok)
				{
					edge = edgeCursor.Edge;
					node = edge.Source;
					// Self-loops on the group node are left in place.
					if (node != groupNode)
					{
						if (groups.IsGroupNode(node))
						{
							nodeCursor = groups.GetNodesInGroup(node).Nodes();
							while (nodeCursor.Ok)
							{
								node2 = nodeCursor.Node;
								CreateRedirectedEdges(nodeList, node2, redirectedEdges, redirectedEdgeMap, true, itemFactory, edge);
								nodeCursor.Next();
							}
						}
						else
						{
							CreateRedirectedEdges(nodeList, node, redirectedEdges, redirectedEdgeMap, true, itemFactory, edge);
						}
						hiddenEdges.Add(edge);
						graph.Hide(edge);
					}
					edgeCursor.Next();
				}
				EdgeList outEdges = new EdgeList(groupNode.GetOutEdgeCursor(null));
				edgeCursor2 = outEdges.Edges();
				while (edgeCursor2.Ok)
				{
					edge2 = edgeCursor2.Edge;
					node3 = edge2.Target;
					if (node3 != groupNode)
					{
						if (groups.IsGroupNode(node3))
						{
							nodeCursor2 = groups.GetNodesInGroup(node3).Nodes();
							while (nodeCursor2.Ok)
							{
								node4 = nodeCursor2.Node;
								CreateRedirectedEdges(nodeList, node4, redirectedEdges, redirectedEdgeMap, false, itemFactory, edge2);
								nodeCursor2.Next();
							}
						}
						else
						{
							CreateRedirectedEdges(nodeList, node3, redirectedEdges, redirectedEdgeMap, false, itemFactory, edge2);
						}
						hiddenEdges.Add(edge2);
						graph.Hide(edge2);
					}
					edgeCursor2.Next();
				}
			}
			// The recursion covers every nested group, so edges at inner groups are redirected as
			// well.
			INodeCursor nodeCursor3 = groups.GetChildNodes(groupNode).Nodes();
			while (nodeCursor3.Ok)
			{
				Node node5 = nodeCursor3.Node;
				if (groups.IsGroupNode(node5))
				{
					RedirectGroupEdges(graph, redirectedEdges, hiddenEdges, groups, node5, redirectedEdgeMap, itemFactory);
				}
				nodeCursor3.Next();
			}
		}

		private void HideInnerGroupEdges(LayoutGraph graph, EdgeList hiddenEdges, GroupHierarchy groups, Node groupNode)
		{
			// Hides each edge between a group node and itself or one of its descendants;
			// CollectGroupNodes returns null when grouping is off, so this relies on the caller's
			// grouping check.
			IObjectSet members;
			EdgeList edgeList;
			Edge edge;
			IEdgeCursor edgeCursor;
			Edge edge2;
			Edge edge3;
			IEdgeCursor edgeCursor2;
			Edge edge4;
			if (groupNode != null)
			{
				members = CollectGroupNodes(groups, groupNode);
				members.TryAdd(groupNode);
				edgeList = new EdgeList();
				for (edge = groupNode.FirstInEdge; edge != null; edge = edge.NextInEdge)
				{
					if (members.Contains(edge.Source))
					{
						edgeList.Add(edge);
					}
				}
				edgeCursor = edgeList.Edges();
				while (edgeCursor.Ok)
				{
					edge2 = edgeCursor.Edge;
					hiddenEdges.Add(edge2);
					graph.Hide(edge2);
					edgeCursor.Next();
				}
				edgeList = new EdgeList();
				for (edge3 = groupNode.FirstOutEdge; edge3 != null; edge3 = edge3.NextOutEdge)
				{
					if (members.Contains(edge3.Target))
					{
						edgeList.Add(edge3);
					}
				}
				edgeCursor2 = edgeList.Edges();
				while (edgeCursor2.Ok)
				{
					edge4 = edgeCursor2.Edge;
					hiddenEdges.Add(edge4);
					graph.Hide(edge4);
					edgeCursor2.Next();
				}
			}
			INodeCursor nodeCursor3 = groups.GetChildNodes(groupNode).Nodes();
			while (nodeCursor3.Ok)
			{
				Node node3 = nodeCursor3.Node;
				if (groups.IsGroupNode(node3))
				{
					HideInnerGroupEdges(graph, hiddenEdges, groups, node3);
				}
				nodeCursor3.Next();
			}
		}

		private IObjectSet CollectGroupNodes(GroupHierarchy groups, Node groupNode)
		{
			// The visitor adds every visited node and every parent except the root, so the set
			// holds the members reached by VisitGroupMembers.
			if (!groups.IsGroupingEnabled())
			{
				return null;
			}
			IObjectSet members = new HashSet();
			groups.VisitGroupMembers(groupNode, new GroupNodeCollector(groupNode, members));
			return members;
		}

		private void CreateRedirectedEdges(NodeList groupMembers, Node node, EdgeList redirectedEdges, IEdgeMap redirectedEdgeMap, bool incoming, IItemFactory itemFactory, Edge originalEdge)
		{
			// Skipping the member equal to node avoids self-loops; incoming decides whether the
			// new edge runs from node to member or from member to node, and each new edge is
			// flagged in redirectedEdgeMap so HideIncrementalItems leaves it visible.
			INodeCursor nodeCursor = groupMembers.Nodes();
			while (nodeCursor.Ok)
			{
				Node member = nodeCursor.Node;
				if (member != node)
				{
					Edge edge;
					if (incoming)
					{
						edge = itemFactory.CreateRedirectedGroupEdge(node, member, originalEdge);
					}
					else
					{
						edge = itemFactory.CreateRedirectedGroupEdge(member, node, originalEdge);
					}
					redirectedEdges.Add(edge);
					redirectedEdgeMap.SetBool(edge, true);
				}
				nodeCursor.Next();
			}
		}

		/// <summary>
		///
		/// Factory method that creates a <see cref="zaldaNia.Layout.Grouping.GroupingSupport"/> implementation for
		/// a given graph.
		/// <p>
		/// The default implementation of this method creates a new instance of
		/// <see cref="zaldaNia.Layout.Grouping.GroupingSupport"/> if the graph contains a non-flat group hierarchy.
		/// </p>
		/// </summary>
		/// <param name="graph">the graph that the returned <see cref="zaldaNia.Layout.Grouping.GroupingSupport"/> instance must keep track of</param>
		/// <returns>
		/// a new <see cref="zaldaNia.Layout.Grouping.GroupingSupport"/> instance or null to not use group layout.
		/// </returns>
		protected virtual GroupingSupport CreateGrouping(LayoutGraph graph)
		{
			if (!zaldaNia.Layout.Grouping.GroupingSupport.IsFlat(graph))
			{
				return new zaldaNia.Layout.Grouping.GroupingSupport(graph);
			}
			return null;
		}

		private IncrementalHintProvider CreateIncrementalHintProvider(LayoutGraph graph, bool nonIncremental)
		{
			// With explicit hints the provider wraps them. Otherwise an empty provider is still
			// returned when alternative group bounds exist, or when the run is non-incremental and
			// has bus edges, because the bounds handling and leaf hiding in ApplyLayoutCore test
			// for a non-null provider; in every other case the result is null.
			IDataProvider hints = GetIncrementalHints(graph);
			if (hints != null)
			{
				return new IncrementalHintProvider(hints);
			}
			IDataProvider alternativeBounds = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			if (!HasAlternativeGroupBounds(graph, alternativeBounds))
			{
				if (!nonIncremental || !HasBusEdges(graph))
				{
					return null;
				}
			}
			return new IncrementalHintProvider(Maps.CreateHashedDataMap());
		}

		private bool HasBusEdges(LayoutGraph graph)
		{
			// True on the first edge with a bus descriptor; a missing provider means no bus edges.
			IDataProvider busDescriptors = graph.GetDataProvider(HierarchicLayout.BusDescriptorDpKey);
			if (busDescriptors != null)
			{
				IEdgeCursor edgeCursor = graph.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge edge = edgeCursor.Edge;
					if (busDescriptors.Get(edge) != null)
					{
						return true;
					}
					edgeCursor.Next();
				}
			}
			return false;
		}

		private bool HasAlternativeGroupBounds(LayoutGraph graph, IDataProvider alternativeBounds)
		{
			// True on the first node with non-null alternative bounds; a missing provider means
			// none.
			if (alternativeBounds == null)
			{
				return false;
			}
			INodeCursor nodeCursor = graph.GetNodeCursor();
			while (nodeCursor.Ok)
			{
				if (alternativeBounds.Get(nodeCursor.Node) != null)
				{
					return true;
				}
				nodeCursor.Next();
			}
			return false;
		}

		/// <summary>
		///
		/// Retrieves the <see cref="zaldaNia.Algorithms.IDataProvider"/> that contains incremental hints for
		/// the HierarchicLayoutCore. The <see cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHintsDpKey"/> data provider of the
		/// graph is used for this.
		/// </summary>
		/// <returns>
		///
		/// a data provider that contains incremental hints, or <c>null</c> if no incremental
		/// hints are provided.
		/// </returns>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.IncrementalHintsDpKey"/>
		protected virtual IDataProvider GetIncrementalHints(LayoutGraph graph)
		{
            return graph.GetDataProvider(IncrementalHintsDpKey);
		}

		/// <summary>
		///
		/// Retrieves an edge data provider that returns edge layout descriptors for
		/// individual edges (that may be <c>null</c> for specific edges).
		/// <p>
		/// The <see cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey"/> of the graph is used for this.
		/// </p>
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.EdgeLayoutDescriptorDpKey"/>
		protected virtual IDataProvider GetEdgeLayoutDescriptors(LayoutGraph graph)
		{
			return graph.GetDataProvider(EdgeLayoutDescriptorDpKey);
		}

		/// <summary>
		///
		/// Retrieves a node data provider that returns node layout descriptors for
		/// individual nodes (that may be <c>null</c> for specific nodes).
		/// <p>
		/// The <see cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey"/> of the graph is used for this.
		/// </p>
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.NodeLayoutDescriptorDpKey" />
		protected virtual IDataProvider GetNodeLayoutDescriptors(LayoutGraph graph)
		{
			return graph.GetDataProvider(NodeLayoutDescriptorDpKey);
		}

		/// <summary>
		///
		/// Retrieves a node data provider that returns swimlane descriptors for
		/// individual nodes or groups.
		/// <p>
		/// The <see cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.SwimlaneDescriptorDpKey"/> of the graph is used for this.
		/// </p>
		/// </summary>
		/// <seealso cref="zaldaNia.Layout.Hierarchic.HierarchicLayoutCore.SwimlaneDescriptorDpKey" />
		protected virtual IDataProvider GetSwimLaneDescriptors(LayoutGraph graph)
		{
			return graph.GetDataProvider(SwimlaneDescriptorDpKey);
		}

		/// <summary>
		///
		/// Creates the layout data for all nodes and edges of the graph using the given item factory.
		/// </summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="itemFactory">The factory that creates the node and edge data.</param>
		protected virtual void CreateItemData(LayoutGraph graph, IItemFactory itemFactory)
		{
			// Group data is swapped for a GroupNodeAdapter during item creation, so only group
			// nodes with children are treated as groups; the original provider is put back, or the
			// key removed, in the finally block.
			GroupingSupport groupingSupport = new GroupingSupport(graph);
			IDataProvider groupDp = graph.GetDataProvider(GroupingKeys.GroupDpKey);
			DataProviderAdapter newGroupDp = new GroupNodeAdapter(groupingSupport);
			graph.AddDataProvider(GroupingKeys.GroupDpKey, newGroupDp);
			try
			{
				INodeCursor nc = graph.GetNodeCursor();
				while (nc.Ok)
				{
					Node node = nc.Node;
					itemFactory.CreateNormalNodeData(node);
					// Edge data is created while walking out-edges, so each edge is handled
					// exactly once, from its source.
					for (Edge edge = node.FirstOutEdge; edge != null; edge = edge.NextOutEdge)
					{
						itemFactory.CreateNormalEdgeData(edge);
					}
					nc.Next();
				}
			}
			finally
			{
				if (groupDp != null)
				{
					graph.AddDataProvider(GroupingKeys.GroupDpKey, groupDp);
				}
				else
				{
					graph.RemoveDataProvider(GroupingKeys.GroupDpKey);
				}
				groupingSupport.Dispose();
			}
		}

		/// <summary>
		///
		/// Factory method that returns the <see cref="zaldaNia.Layout.Hierarchic.ISequencer"/> instance used to sequence
		/// nodes within a layer when there are subgraphs to be considered.
		/// </summary>
		/// <returns>An <code>ISequencer</code> instance. Must not be null.</returns>
		protected virtual ISequencer CreateSubgraphLayerSequencer()
		{
			SubgraphLayerSequencer localLayerSequencer = new SubgraphLayerSequencer();
			// This reads the sequencer field rather than the Sequencer property, so the
			// transposition flags are copied only if a sequencer was created or assigned before
			// this call.
			if (sequencer is DefaultLayerSequencer)
			{
				localLayerSequencer.TranspositionEnabled = ((DefaultLayerSequencer)sequencer).Transposition;
				localLayerSequencer.GroupTranspositionEnabled = ((DefaultLayerSequencer)sequencer).GroupTransposition;
			}
			localLayerSequencer.Configure(algorithmProperties);
			return localLayerSequencer;
		}
		/// <summary>
		///
		/// Creates a new <see cref="zaldaNia.Layout.Hierarchic.ILayers"/> instance for use with the LayoutGraph.
		/// </summary>
		/// <param name="layoutData">The <see cref="zaldaNia.Layout.Hierarchic.ILayoutDataProvider"/> of the LayoutGraph.</param>
		/// <returns>a new <see cref="zaldaNia.Layout.Hierarchic.ILayers"/> object</returns>
		protected virtual ILayers CreateLayers(ILayoutDataProvider layoutData)
		{
			return new LayerList(layoutData);
		}

		/// <summary>
		///
		/// Factory method that returns the instance used to handle self-loops.
		/// </summary>
		/// <param name="gridSupport">the grid support used by the edge router.</param>
		/// <param name="elSupport">the edge label support used by the edge router.</param>
		/// <returns>A new self-loop router. May not return null.</returns>
		internal virtual HierarchicSelfLoopRouter CreateSelfloopSupport(GridSnapper gridSupport, EdgeLabelPlacer	elSupport)
		{
			// Orientation and mirror mask use the same defaults as ApplyLayoutCore.
			Object lo = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
			sbyte layoutOrientation = lo is IConvertible ? LangSupport.ConvertToSByte((IConvertible)lo) : (sbyte)0;
		    Object mirrorMask = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.mirrorMask");
			int mask = mirrorMask is IConvertible ? LangSupport.ConvertToInt32((IConvertible)mirrorMask) : 4;
			HierarchicSelfLoopRouter selfLoopSupport = new HierarchicSelfLoopRouter(layoutOrientation, mask, gridSupport, elSupport);

			bool nonIncrementalOverride = true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.routeNonIncrementalSelfloopsFromScratch"));
			// The same sbyte rule as in ApplyLayoutCore applies; self-loops are routed from
			// scratch in incremental mode, or when the override property is a boxed true.
			bool deleteReversal = LangSupport.ConvertToSByte((IConvertible)(sbyte?)GetAlgorithmProperty("HierarchicLayouter.isIncrementalMode")) == 0;
			selfLoopSupport.SetRouteFromScratch(!deleteReversal || nonIncrementalOverride);
			return selfLoopSupport;
		}

		/// <summary>
		///
		/// Factory method that returns the instance used to handle same-layer edges.
		/// </summary>
		/// <param name="layoutDataProvider">The <see cref="zaldaNia.Layout.Hierarchic.ILayoutDataProvider"/> of the LayoutGraph.</param>
		/// <param name="itemFactory">The item factory to use.</param>
		/// <param name="gridSupport">the grid support used by the edge router.</param>
		/// <param name="elSupport">the edge label support used by the edge router.</param>
		/// <param name="recursiveEdgeSupport"> the recursive edge support used by the edge router.</param>
		/// <returns>A new same-layer edge handler. May not return <code>null</code>.</returns>
		internal virtual SameLayerEdgeHandler CreateSameLayerEdgeSupport(ILayoutDataProvider layoutDataProvider, IItemFactory itemFactory, GridSnapper gridSupport, EdgeLabelPlacer elSupport, RecursiveEdgeStage recursiveEdgeSupport)
		{
			SameLayerEdgeHandler localSameLayerEdgeSupport = new SameLayerEdgeHandler(layoutDataProvider, itemFactory, gridSupport, elSupport, recursiveEdgeSupport);
			localSameLayerEdgeSupport.ApplyOptions(algorithmProperties);
			return localSameLayerEdgeSupport;
		}
		/// <summary>
		///
		/// Factory method that returns the instance used to perform grouping.
		/// </summary>
		/// <param name="graph">the LayoutGraph to layout.</param>
		/// <param name="layoutDataProvider">The <see cref="zaldaNia.Layout.Hierarchic.ILayoutDataProvider"/> of the LayoutGraph.</param>
		/// <param name="swimlaneDescriptors">the swimlane descriptors to use during grouping.</param>
		/// <seealso cref="HierarchicLayoutCore.GetSwimLaneDescriptors(zaldaNia.Layout.LayoutGraph)"/>
		internal virtual GroupHierarchy CreateGroupingSupport(LayoutGraph graph, ILayoutDataProvider layoutDataProvider, IDataProvider swimlaneDescriptors)
		{
			GroupHierarchy groupingSupport = new GroupHierarchy(graph, layoutDataProvider, swimlaneDescriptors);
			// Any IConvertible value is accepted for the minimum group distance; the second
			// property, when it is a bool, is passed to SetKeepGroupOrder.
			Object mindist = GetAlgorithmProperty("GroupingSupport.minimumGroupDistance");
			if (mindist is IConvertible)
			{
				groupingSupport.SetMinimumDistance(LangSupport.ConvertToDouble((IConvertible)mindist));
			}
			mindist = GetAlgorithmProperty("GroupingSupport.minimumFirstLastSegmentLengthConsiderationEnabled");
			if (mindist is bool)
			{
				groupingSupport.SetKeepGroupOrder(LangSupport.ConvertToBoolean((IConvertible)mindist));
			}
			return groupingSupport;
		}

		/// <summary>
		///
		/// Factory method that returns the instance used to remember
		/// the intersection points of the incoming and outgoing edges with the bounding box of each node.
		/// </summary>
		/// <param name="edgeLabelingSupport">the instance responsible for edge labeling</param>
		/// <returns>A new instance. May not return <code>null</code>.</returns>
		internal virtual PortLabelPlacer CreateNodeBorderSupport(EdgeLabelPlacer edgeLabelingSupport)
		{
			PortLabelPlacer localNodeBorderSupport = new PortLabelPlacer(edgeLabelingSupport);
			// Only a boxed double overrides Scale.
			if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist") is double)
			{
				double mned = LangSupport.ConvertToDouble((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist"));
				localNodeBorderSupport.Scale = mned;
			}
			return localNodeBorderSupport;
		}

		/// <summary>
		///
		/// Factory method that returns the edge labeling instance.
		/// </summary>
		/// <param name="orientationSupport">the <code>EdgeLabelOrientationSupport</code> instance to use</param>
		/// <param name="gridSupport">The grid support instance to use</param>
		internal virtual EdgeLabelPlacer CreateEdgeLabelingSupport(EdgeLabelOrientationSupport orientationSupport, GridSnapper gridSupport)
		{
			// Label-to-label and label-to-element distances default to 10 and layer compression to
			// true; each property needs exactly the boxed type tested here to override.
			double num = 10;
			if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.labelToLabelDist") is double)
			{
				num = LangSupport.ConvertToDouble((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.labelToLabelDist"));
			}
			double num2 = 10;
			if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.labelToElementDist") is double)
			{
				num2 = LangSupport.ConvertToDouble((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.labelToElementDist"));
			}
			bool useLayerCompression = true;
			if (GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.useLayerCompression") is bool)
			{
                useLayerCompression = LangSupport.ConvertToBoolean((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.useLayerCompression"));
			}
			return new EdgeLabelPlacer(orientationSupport, gridSupport, num, num2, useLayerCompression);
		}

		/// <summary>
		///
		/// Factory method that returns the instance used to determine
		/// the sequence of swimlanes.
		/// </summary>
		internal virtual SwimlaneLayerAssigner CreateSwimLaneSupport()
		{
			return new SwimlaneLayerAssigner();
		}

		/// <summary>
		///
		/// Factory method that returns the instance used to compute
		/// and apply sequence constraints in the graph.
		/// </summary>
		/// <param name="graph">the LayoutGraph to layout</param>
		/// <param name="edgeGroupSupport">the edge group support instance</param>
		/// <returns>a new instance or <c>null</c> if no sequence constraints are given</returns>
		internal virtual INodeOrdering CreateConstraintSupport(LayoutGraph graph, EdgeGroupProcessor edgeGroupSupport)
		{
			// Queried with the graph, the sequence-constraint provider must yield a Graph; a
			// missing or empty one gives null, which ApplyLayoutCore treats as no constraints.
			IDataProvider cd = graph.GetDataProvider(SequenceConstraintsKeys.SequenceConstraintsKey);
			Graph girs = (Graph)(cd == null ? null : cd.Get(graph));
			if (girs != null && !girs.Empty)
			{
				return new SequenceConstraintFilter(
									  true.Equals(GetAlgorithmProperty("HierarchicLayouter.keepInterGroupConstraints")),
									  true.Equals(
												   GetAlgorithmProperty(
													"HierarchicLayouter.useAllPairShortestPathBasedSuccessorCalculation")),
									  edgeGroupSupport
					);
			}
			return null;
		}

		/// <summary>
		///
		/// Factory method that returns the edge router instance.
		/// </summary>
		/// <param name="sameLayerEdgeSupport">the same layer edge support used by the edge router.</param>
		/// <param name="groupingSupport">the grouping support used by the edge router.</param>
		/// <param name="gridSupport">the grid support used by the edge router.</param>
		/// <returns>A new edge router. May not be <c>null</c>.</returns>
		internal virtual ILayeringStage CreateEdgeRouter(SameLayerEdgeHandler sameLayerEdgeSupport, GroupHierarchy groupingSupport,
			GridSnapper gridSupport)
		{
			HierarchicEdgeRouter edgeRouter = new HierarchicEdgeRouter(sameLayerEdgeSupport, groupingSupport, gridSupport);
			// The router reads its options from the shared property map.
			edgeRouter.ApplySettings(algorithmProperties);
			return edgeRouter;
		}

		/// <summary>
		///
		/// Factory method that returns the layerer
		/// instance which should be used if incremental layering is activated.
		/// </summary>
		/// <returns>A new layerer. May not be <c>null</c>.</returns>
		protected virtual ILayerer CreateIncrementalLayerer()
		{
			// LayerIncrementalItems hands its virtual node map to the incremental layerer when it
			// has this type.
			return new ConstraintIncrementalLayerer(new TopologicalLayerer());
		}

		/// <summary>
		///
		/// Factory method that returns the instance to be used for grouping edges.
		/// </summary>
		internal virtual EdgeGroupProcessor CreateEdgeGroupSupport()
		{
			return new EdgeGroupProcessor();
		}

		/// <summary>
		///
		/// Factory method that returns the instance to be used for edge splitting.
		/// </summary>
		internal virtual LongEdgeRouter CreateEdgeSplitter()
		{
			return new LongEdgeRouter();
		}

		/// <summary>
		///
		/// Factory method that returns the <see cref="zaldaNia.Layout.Hierarchic.IEdgeReverser"/>
		/// instance to be used for reversing edges.
		/// </summary>
		/// <returns>a new <see cref="zaldaNia.Layout.Hierarchic.IEdgeReverser"/> instance. May not be <c>null</c>.</returns>
		protected virtual IEdgeReverser CreateEdgeReverser()
		{
			return new EdgeReverser();
		}

		/// <summary>
		///
		/// Runs the port constraint optimizer after layering and assigns temporary port constraints
		/// to edges between different layers.
		/// </summary>
		private static void AssignTemporaryPortConstraints(IPortConstraintOptimizer optimizer, LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, IItemFactory itemFactory)
		{
			// The optimizer runs first; edges whose port candidates it handles are then skipped
			// below.
			if (optimizer != null)
			{
				optimizer.OptimizeAfterLayering(graph, layers, layoutData, itemFactory);
			}
			PortConstraint strongSouth = PortConstraint.Create(PortSide.South, true);
			PortConstraint strongNorth = PortConstraint.Create(PortSide.North, true);
			PortConstraint weakSouth = PortConstraint.Create(PortSide.South, false);
			PortConstraint weakNorth = PortConstraint.Create(PortSide.North, false);

			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeData edgeData = layoutData.GetEdgeData(edge);
				INodeData sourceData = layoutData.GetNodeData(edge.Source);
				INodeData targetData = layoutData.GetNodeData(edge.Target);
				int deltaLayer = targetData.Layer - sourceData.Layer;
				// Same-layer edges get no temporary constraint.
				if (deltaLayer != 0)
				{
					EdgeLayoutDescriptor elDesc = edgeData.EdgeLayoutDescriptor;
					// A source end gets one only if it is a normal node without a node port
					// candidate set, its candidates are not left to the optimizer, port
					// optimization is off in its descriptor, and its constraint is missing or
					// allows any side; the strength of an existing constraint is kept.
					if (sourceData.Type == NodeDataType.Normal && !HasNodePortCandidateSet(edge.Source))
					{
					    if (edgeData.SourcePortCandidates == null || optimizer == null)
					    {
					        if (elDesc == null || !elDesc.SourcePortOptimization)
					        {
					            if (edgeData.SourcePortConstraint == null || edgeData.SourcePortConstraint.AtAnySide)
					            {
					                if (edgeData.SourcePortConstraint != null && edgeData.SourcePortConstraint.Strong)
					                {
					                    // Example: an edge from layer 2 to layer 5 has delta 3, so
					                    // the source gets South and the target North; for an
					                    // upward edge the sides swap.
					                    itemFactory.SetTemporaryPortConstraint(edge, true, deltaLayer > 0 ? strongSouth : strongNorth);
					                }
					                else
					                {
					                    itemFactory.SetTemporaryPortConstraint(edge, true, deltaLayer > 0 ? weakSouth : weakNorth);
					                }
					            }
					        }
					    }
					}
					if (targetData.Type == NodeDataType.Normal)
					{
					    if (edgeData.TargetPortCandidates == null || optimizer == null)
					    {
					        if (!HasNodePortCandidateSet(edge.Target))
					        {
					            if (elDesc == null || !elDesc.TargetPortOptimization)
					            {
					                if (edgeData.TargetPortConstraint == null || edgeData.TargetPortConstraint.AtAnySide)
					                {
					                    if (edgeData.TargetPortConstraint != null && edgeData.TargetPortConstraint.Strong)
					                    {
					                        itemFactory.SetTemporaryPortConstraint(edge, false, deltaLayer > 0 ? strongNorth : strongSouth);
					                    }
					                    else
					                    {
					                        itemFactory.SetTemporaryPortConstraint(edge, false, deltaLayer > 0 ? weakNorth : weakSouth);
					                    }
					                }
					            }
					        }
					    }
					}
				}
				edgeCursor.Next();
			}

		}

		private static bool HasNodePortCandidateSet(Node node)
		{
			IDataProvider dataProvider = node.Graph.GetDataProvider(PortCandidateSet.NodePortCandidateSetDpKey);
			return dataProvider != null && dataProvider.Get(node) != null;
		}

		private void OptimizeAfterSequencing(IPortConstraintOptimizer optimizer, LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, IItemFactory itemFactory)
		{
			if (optimizer != null)
			{
				optimizer.OptimizeAfterSequencing(graph, layers, layoutData, itemFactory);
			}
		}

		private IncrementalState HideIncrementalElements(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, IDataProvider hints, GroupHierarchy groups)
		{
			// Endpoints of alternative edges are recorded so they can be counted as incremental
			// without being hidden.
			INodeMap alternativeEndNodes = Maps.CreateHashedNodeMap();
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				if (groups.IsAlternativeEdge(edge))
				{
					alternativeEndNodes.SetBool(edge.Source, true);
					alternativeEndNodes.SetBool(edge.Target, true);
				}
				edgeCursor.Next();
			}
			IncrementalState state = new IncrementalState();
			INodeMap incrementalMap = graph.CreateNodeMap();
			IDataProvider alternativeBounds = graph.GetDataProvider(HierarchicLayout.AlternativeGroupBoundsDpKey);
			// Pass 1 marks normal nodes with a layer (Unset) or sequence (Minimal) hint and no
			// alternative bounds.
			for (int i = 0; i < layers.Size(); i++)
			{
				for (ListCell listCell = layers.GetLayer(i).List.FirstCell; listCell != null; listCell = listCell.Succ())
				{
					Node node = (Node)listCell.Info;
					INodeData nodeData = layoutData.GetNodeData(node);
					if (nodeData.Type == NodeDataType.Normal)
					{
						IncrementalHint hint = (IncrementalHint)nodeData.IncrementalHint;
						if (hint.HintType() == ScaleSetting.Unset || hint.HintType() == ScaleSetting.Minimal)
						{
							if (alternativeBounds == null || alternativeBounds.Get(node) == null)
							{
								incrementalMap.SetBool(node, true);
							}
						}
					}
				}
			}
			// Later passes read marks set by earlier ones, proxies after normal nodes, group
			// connectors after proxies and dummies last, so the order of the passes matters.
			INodeMap groupBoundsNodes = groups.ComputeGroupBoundsNodes(graph, layoutData, alternativeBounds, null);
			for (int j = 0; j < layers.Size(); j++)
			{
				for (ListCell listCell2 = layers.GetLayer(j).List.FirstCell; listCell2 != null; listCell2 = listCell2.Succ())
				{
					Node node2 = (Node)listCell2.Info;
					if (IsProxyIncremental(node2, layoutData.GetNodeData(node2), layoutData, hints, incrementalMap, groupBoundsNodes, groups))
					{
						incrementalMap.SetBool(node2, true);
					}
				}
			}
			for (int k = 0; k < layers.Size(); k++)
			{
				for (ListCell listCell3 = layers.GetLayer(k).List.FirstCell; listCell3 != null; listCell3 = listCell3.Succ())
				{
					Node node3 = (Node)listCell3.Info;
					if (IsGroupConnectorIncremental(node3, layoutData.GetNodeData(node3), layoutData, hints, incrementalMap))
					{
						incrementalMap.SetBool(node3, true);
					}
				}
			}
			for (int l = 0; l < layers.Size(); l++)
			{
				for (ListCell listCell4 = layers.GetLayer(l).List.FirstCell; listCell4 != null; listCell4 = listCell4.Succ())
				{
					Node node4 = (Node)listCell4.Info;
					if (IsDummyIncremental(node4, layoutData.GetNodeData(node4), layoutData, hints, incrementalMap, groupBoundsNodes))
					{
						incrementalMap.SetBool(node4, true);
					}
				}
			}
			groups.MarkGroupLayerNodes(layers, incrementalMap);
			IEdgeCursor edgeCursor2 = graph.GetEdgeCursor();
			while (edgeCursor2.Ok)
			{
				Edge edge2 = edgeCursor2.Edge;
				// Every edge touching a marked node is hidden except alternative edges.
				if (incrementalMap.GetBool(edge2.Source) || incrementalMap.GetBool(edge2.Target))
				{
					if (!groups.IsAlternativeEdge(edge2))
					{
						graph.Hide(edge2);
						state.HiddenEdges.Add(edge2);
					}
				}
				edgeCursor2.Next();
			}
			for (int m = 0; m < layers.Size(); m++)
			{
				YList list = layers.GetLayer(m).List;
				for (ListCell listCell5 = list.FirstCell; listCell5 != null; listCell5 = listCell5.Succ())
				{
					Node node5 = (Node)listCell5.Info;
					if (incrementalMap.GetBool(node5))
					{
						// Marked nodes are hidden and removed from their layer unless they end an
						// alternative edge; every marked node is recorded in ProxyNodes, which
						// RestoreIncrementalElements uses to put back the hidden ones.
						if (!alternativeEndNodes.GetBool(node5))
						{
							graph.Hide(node5);
							list.RemoveCell(listCell5);
							for (Edge edge3 = node5.FirstInEdge; edge3 != null; edge3 = edge3.NextInEdge)
							{
								graph.Hide(edge3);
								state.HiddenEdges.Add(edge3);
							}
							for (Edge edge4 = node5.FirstOutEdge; edge4 != null; edge4 = edge4.NextOutEdge)
							{
								graph.Hide(edge4);
								state.HiddenEdges.Add(edge4);
							}
						}
						state.ProxyNodes.Add(node5);
					}
				}
			}
			// Edges that carry a hint of their own are hidden too.
			IEdgeCursor edgeCursor3 = graph.GetEdgeCursor();
			while (edgeCursor3.Ok)
			{
				Edge edge5 = edgeCursor3.Edge;
				if (hints.Get(edge5) != null)
				{
					graph.Hide(edge5);
					state.HiddenEdges.Add(edge5);
				}
				edgeCursor3.Next();
			}
			groups.UpdateGroupLayers(layers);
			// The marks are local to this call; the caller sees the result only through the
			// returned state.
			graph.DisposeNodeMap(incrementalMap);
			return state;
		}

		private static bool IsGroupConnectorIncremental(Node node, INodeData nodeData, ILayoutDataProvider layoutData, IDataProvider hints, INodeMap incrementalMap)
		{
			// A source group node counts as incremental if it is marked, or if it has in-edges and
			// every one qualifies: its source is marked, the target of its associated edge is
			// marked, the source of that associated edge is an incremental connector (checked
			// recursively), or the associated edge has a hint. A connector with no in-edges does
			// not count, and each edge checked must have an associated edge.
			if (nodeData.Type == NodeDataType.SourceGroupNode)
			{
				if (incrementalMap.GetBool(node))
				{
					return true;
				}
				bool result = false;
				for (Edge edge = node.FirstInEdge; edge != null; edge = edge.NextInEdge)
				{
					bool incremental;
					if (!(incremental = incrementalMap.GetBool(edge.Source)))
					{
						Edge associatedEdge = layoutData.GetEdgeData(edge).AssociatedEdge;
						bool viaAssociated = incrementalMap.GetBool(associatedEdge.Target) || IsGroupConnectorIncremental(associatedEdge.Source, layoutData.GetNodeData(associatedEdge.Source), layoutData, hints, incrementalMap);
						incremental = viaAssociated;
						if (!viaAssociated)
						{
							incremental = hints.Get(associatedEdge) != null;
						}
					}
					if (!incremental)
					{
						return false;
					}
					result = true;
				}
				return result;
			}
			// The target case mirrors this on out-edges.
			if (nodeData.Type == NodeDataType.TargetGroupNode)
			{
				if (incrementalMap.GetBool(node))
				{
					return true;
				}
				bool result2 = false;
				for (Edge edge2 = node.FirstOutEdge; edge2 != null; edge2 = edge2.NextOutEdge)
				{
					bool incremental2;
					if (!(incremental2 = incrementalMap.GetBool(edge2.Target)))
					{
						Edge associatedEdge2 = layoutData.GetEdgeData(edge2).AssociatedEdge;
						bool viaAssociated2 = incrementalMap.GetBool(associatedEdge2.Source) || IsGroupConnectorIncremental(associatedEdge2.Target, layoutData.GetNodeData(associatedEdge2.Target), layoutData, hints, incrementalMap);
						incremental2 = viaAssociated2;
						if (!viaAssociated2)
						{
							incremental2 = hints.Get(associatedEdge2) != null;
						}
					}
					if (!incremental2)
					{
						return false;
					}
					result2 = true;
				}
				return result2;
			}
			return false;
		}

		private static bool IsProxyIncremental(Node node, INodeData nodeData, ILayoutDataProvider layoutData, IDataProvider hints, INodeMap incrementalMap, INodeMap groupBoundsNodes, GroupHierarchy groups)
		{
			// A back-loop proxy counts if its associated node or either end of its associated edge
			// is marked, or if that edge, or the edge it is associated with in turn, has a hint.
			if (nodeData.Type == NodeDataType.SourceBackLoopProxy)
			{
				bool flag2 = incrementalMap.GetBool(nodeData.AssociatedNode) || incrementalMap.GetBool(nodeData.AssociatedEdge.Source) || incrementalMap.GetBool(nodeData.AssociatedEdge.Target);
				bool flag = flag2;
				if (!flag2)
				{
					Edge associatedEdge = nodeData.AssociatedEdge;
					if (!(flag = hints.Get(associatedEdge) != null))
					{
						IEdgeData edgeData = layoutData.GetEdgeData(associatedEdge);
						if (edgeData != null && edgeData.AssociatedEdge != null)
						{
							flag = hints.Get(edgeData.AssociatedEdge) != null;
						}
					}
				}
				return flag;
			}
			if (nodeData.Type == NodeDataType.TargetBackLoopProxy)
			{
				bool flag4 = incrementalMap.GetBool(nodeData.AssociatedNode) || incrementalMap.GetBool(nodeData.AssociatedEdge.Source) || incrementalMap.GetBool(nodeData.AssociatedEdge.Target);
				bool flag3 = flag4;
				if (!flag4)
				{
					Edge associatedEdge2 = nodeData.AssociatedEdge;
					if (!(flag3 = hints.Get(associatedEdge2) != null))
					{
						IEdgeData edgeData2 = layoutData.GetEdgeData(associatedEdge2);
						if (edgeData2 != null && edgeData2.AssociatedEdge != null)
						{
							flag3 = hints.Get(edgeData2.AssociatedEdge) != null;
						}
					}
				}
				return flag3;
			}
			// A recursive-edge dummy counts if its edge has a hint; otherwise, on an alternative
			// edge at group bounds it follows the end that is a group bounds node and not an edge
			// proxy, on an alternative edge away from the bounds it needs both ends marked, and on
			// other edges one marked end is enough.
			if (nodeData.Type == NodeDataType.RecursiveEdgeDummy)
			{
				Edge edge3 = nodeData.AssociatedEdge;
				bool flag5;
				if (!(flag5 = hints.Get(edge3) != null))
				{
					Node source = edge3.Source;
					Node target = edge3.Target;
					if (groups.IsAlternativeEdge(edge3))
					{
						if (groupBoundsNodes.GetBool(node))
						{
							if (groupBoundsNodes.GetBool(source) && layoutData.GetNodeData(source).Type != NodeDataType.ProxyForEdgeAtGroup)
							{
								flag5 = incrementalMap.GetBool(source);
							}
							else if (groupBoundsNodes.GetBool(target) && layoutData.GetNodeData(target).Type != NodeDataType.ProxyForEdgeAtGroup)
							{
								flag5 = incrementalMap.GetBool(target);
							}
						}
						else
						{
							flag5 = incrementalMap.GetBool(source) && incrementalMap.GetBool(target);
						}
					}
					else
					{
						flag5 = incrementalMap.GetBool(source) || incrementalMap.GetBool(target);
					}
				}
				return flag5;
			}
			return false;
		}

		private static bool IsDummyIncremental(Node node, INodeData nodeData, ILayoutDataProvider layoutData, IDataProvider hints, INodeMap incrementalMap, INodeMap groupBoundsNodes)
		{
			bool flag = false;
			sbyte type = (sbyte)nodeData.Type;
			if (type <= 10)
			{
				switch (type)
				{
				// A source back-loop proxy counts if its associated node is marked and is not an
				// edge proxy at a group, if its associated edge has a hint, or if the source of
				// its first same-layer edge is marked and not such a proxy.
				case (sbyte) NodeDataType.SourceBackLoopProxy:
					{
						Node associatedNode = nodeData.AssociatedNode;
						bool flag4 = !(layoutData.GetNodeData(associatedNode).Type == NodeDataType.ProxyForEdgeAtGroup) && incrementalMap.GetBool(associatedNode);
						flag = flag4;
						if (flag4)
						{
							return flag;
						}
						Edge associatedEdge = nodeData.AssociatedEdge;
						if (flag = (IncrementalHint)hints.Get(associatedEdge) != null)
						{
							return flag;
						}
						Node source = ((Edge)nodeData.FirstSameLayerEdgeCell.Info).Source;
						if (layoutData.GetNodeData(source).Type == NodeDataType.ProxyForEdgeAtGroup)
						{
							return flag;
						}
						flag = incrementalMap.GetBool(source);
						return flag;
					}
				case (sbyte) NodeDataType.TargetBackLoopProxy:
					{
						Node associatedNode2 = nodeData.AssociatedNode;
						bool flag5 = !(layoutData.GetNodeData(associatedNode2).Type == NodeDataType.ProxyForEdgeAtGroup) && incrementalMap.GetBool(associatedNode2);
						flag = flag5;
						if (flag5)
						{
							return flag;
						}
						Edge associatedEdge2 = nodeData.AssociatedEdge;
						if (flag = (IncrementalHint)hints.Get(associatedEdge2) != null)
						{
							return flag;
						}
						Node target = ((Edge)nodeData.FirstSameLayerEdgeCell.Info).Target;
						if (layoutData.GetNodeData(target).Type == NodeDataType.ProxyForEdgeAtGroup)
						{
							return flag;
						}
						flag = incrementalMap.GetBool(target);
						return flag;
					}
				// A same-layer center node reads its first two same-layer edge cells, so it needs
				// at least two; it counts when its associated edge or either of those edges has a
				// hint, or when the far end of either edge is marked.
				case (sbyte) NodeDataType.SameLayerCenterNode:
					{
						if (hints.Get(nodeData.AssociatedEdge) != null)
						{
							return true;
						}
						ListCell listCell = nodeData.FirstSameLayerEdgeCell;
						Edge edge = (Edge)listCell.Info;
						if (flag = (IncrementalHint)hints.Get(edge) != null)
						{
							return flag;
						}
						Node node2 = edge.Opposite(node);
						if (flag = incrementalMap.GetBool(node2))
						{
							return flag;
						}
						listCell = listCell.Succ();
						edge = (Edge)listCell.Info;
						if (flag = (IncrementalHint)hints.Get(edge) != null)
						{
							return flag;
						}
						node2 = edge.Opposite(node);
						flag = incrementalMap.GetBool(node2);
						return flag;
					}
				// For bends: if exactly one end of the edge is a group bounds node, the bend
				// counts only when it is a bounds node too and that end is marked; otherwise one
				// marked end is enough.
				case (sbyte) NodeDataType.Bend:
					{
						Edge associatedEdge3 = nodeData.AssociatedEdge;
						if (flag = hints.Get(associatedEdge3) != null)
						{
							return flag;
						}
						if (groupBoundsNodes.GetBool(associatedEdge3.Source) != groupBoundsNodes.GetBool(associatedEdge3.Target))
						{
							flag = groupBoundsNodes.GetBool(node) && (groupBoundsNodes.GetBool(associatedEdge3.Source) ? incrementalMap.GetBool(associatedEdge3.Source) : incrementalMap.GetBool(associatedEdge3.Target));
						}
						else
						{
							flag = incrementalMap.GetBool(associatedEdge3.Source) || incrementalMap.GetBool(associatedEdge3.Target);
						}
						return flag;
					}
				default:
					return false;
				}
			}
			// Bus structure dummies are always marked as incremental.
			if (type == (sbyte) NodeDataType.BusStructureDummy)
			{
				return true;
			}
			if (type != (sbyte) NodeDataType.ProxyForEdgeAtGroup)
			{
				return false;
			}
			// An edge proxy at a group with more than one connection counts only if every
			// connected original edge has a hint or leads to a marked node; with one connection
			// only its associated edge and that edge's far end are checked.
			if (nodeData.SameLayerEdgeCount() + node.Degree > 1)
			{
				for (ListCell listCell2 = nodeData.FirstSameLayerEdgeCell; listCell2 != null; listCell2 = listCell2.Succ())
				{
					Edge originalEdge = HierarchicLayout.GetOriginalEdge((Edge)listCell2.Info, layoutData);
					if (hints.Get(originalEdge) == null && !incrementalMap.GetBool(originalEdge.Opposite(node)))
					{
						return false;
					}
				}
				IEdgeCursor edgeCursor = node.GetEdgeCursor();
				while (edgeCursor.Ok)
				{
					Edge originalEdge2 = HierarchicLayout.GetOriginalEdge(edgeCursor.Edge, layoutData);
					if (hints.Get(originalEdge2) == null && !incrementalMap.GetBool(originalEdge2.Opposite(node)))
					{
						return false;
					}
					edgeCursor.Next();
				}
				return true;
			}
			Edge associatedEdge4 = nodeData.AssociatedEdge;
			if (!(flag = hints.Get(associatedEdge4) != null))
			{
				Node other = associatedEdge4.Opposite(node);
				flag = incrementalMap.GetBool(other);
			}
			return flag;
		}

		private void RestoreIncrementalElements(IncrementalState state, IDataAcceptor incrementalNodes, LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData)
		{
			// Hidden proxy nodes are unhidden and appended to the layer stored in their node data;
			// every recorded node, hidden or not, is flagged incremental.
			for (int i = 0; i < state.ProxyNodes.Count; i++)
			{
				Node node = (Node)state.ProxyNodes[i];
				if (!graph.Contains(node))
				{
					graph.Unhide(node);
					layers.GetLayer(layoutData.GetNodeData(node).Layer).Add(node);
					incrementalNodes.SetBool(node, true);
				}
				else
				{
					incrementalNodes.SetBool(node, true);
				}
			}
			// Hidden edges come back with their bend points cleared, so they are routed from
			// scratch.
			for (int j = 0; j < state.HiddenEdges.Count; j++)
			{
				Edge edge = (Edge)state.HiddenEdges[j];
				graph.Unhide(edge);
				graph.GetEdgeLayout(edge).ClearPoints();
			}
		}

		/// <summary>
		///
		/// Publishes the graph's topological layering as <see cref="HierarchicLayoutCore.LayerIndexDpKey"/> data
		/// on the input graph.
		/// </summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="layers">The ILayers instance that provides the computed layering.</param>
		protected virtual void PublishLayers(LayoutGraph graph, ILayers layers)
		{
			// Layers of type SourceGroupNodes and TargetGroupNodes are skipped and the rest
			// numbered consecutively. Example: layers of types source group, normal, normal,
			// target group, normal get no number, 0, 1, no number, 2. Collapsed nodes get the
			// index of the node that represents them.
			IDataProvider layerIndices = graph.GetDataProvider(LayerIndexDpKey);
			if (layerIndices != null)
			{
				// A provider that is not an IDataAcceptor receives nothing, although the loop
				// still runs.
				bool acceptor = layerIndices is IDataAcceptor;
				int actualIndex = 0;
				for (int i = 0; i < layers.Size(); i++)
				{
					ILayer layer = layers.GetLayer(i);
					if (layer.Type != LayerType.SourceGroupNodes && layer.Type != LayerType.TargetGroupNodes)
					{
						for (ListCell lc = layer.List.FirstCell; lc != null; lc = lc.Succ())
						{
							Node n = (Node) lc.Info;
							if (nodeCollapser != null)
							{
								NodeList additionalNodes = nodeCollapser.GetNodeGroup(n);
								if (additionalNodes != null)
								{
									INodeCursor nc3 = additionalNodes.Nodes();
									while (nc3.Ok)
									{
										Node additional = nc3.Node;
										if (acceptor)
										{
											((IDataAcceptor) layerIndices).SetInt(additional, actualIndex);
										}
										nc3.Next();
									}
								}
							}
							if (acceptor)
							{
								((IDataAcceptor) layerIndices).SetInt(n, actualIndex);
							}
						}
						actualIndex++;
					}
				}
			}
		}

		/// <summary>
		///
		/// Publishes the graph's topological sequencing as <see cref="HierarchicLayoutCore.SequenceIndexDpKey"/> data
		/// on the input graph.
		/// </summary>
		/// <param name="graph">The graph to layout.</param>
		/// <param name="layers">The ILayers instance that provides the computed node sequence.</param>
		/// <param name="layoutData">The layout data of the graph's elements.</param>
		protected virtual void PublishSequences(LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData)
		{
			// Indices restart at 0 in each published layer and count only normal nodes, so dummy
			// nodes leave no gaps. Example: a layer with normal node a, a bend and normal node b
			// gives a 0 and b 1.
			IDataProvider sequenceIndices = graph.GetDataProvider(SequenceIndexDpKey);
			if (sequenceIndices != null)
			{
				bool acceptor = sequenceIndices is IDataAcceptor;
				for (int i = 0; i < layers.Size(); i++)
				{
					ILayer layer = layers.GetLayer(i);
					if (layer.Type != LayerType.SourceGroupNodes && layer.Type != LayerType.TargetGroupNodes)
					{
						int actualIndex = 0;
						for (ListCell lc = layer.List.FirstCell; lc != null; lc = lc.Succ())
						{
							Node n = (Node) lc.Info;
							if (layoutData.GetNodeData(n).Type == NodeDataType.Normal)
							{
								if (nodeCollapser != null)
								{
									NodeList additionalNodes = nodeCollapser.GetNodeGroup(n);
									if (additionalNodes != null)
									{
										INodeCursor nc3 = additionalNodes.Nodes();
										while (nc3.Ok)
										{
											Node additional = nc3.Node;
											if (acceptor)
											{
												((IDataAcceptor) sequenceIndices).SetInt(additional, actualIndex);
											}
											nc3.Next();
										}
									}
								}
								if (acceptor)
								{
									((IDataAcceptor) sequenceIndices).SetInt(n, actualIndex);
									actualIndex++;
								}
							}
						}
					}
				}
			}
		}

		private IncrementalState HideIncrementalItems(LayoutGraph graph, IDataProvider hints, GroupHierarchy groups, IDataProvider redirectedEdges)
		{
			IncrementalState state = new IncrementalState();
			// Without hints the state stays empty and nothing is hidden.
			if (hints != null)
			{
				INodeCursor nodeCursor = graph.GetNodeCursor();
				while (nodeCursor.Ok)
				{
					Node node = nodeCursor.Node;
					// Group nodes are never treated as incremental items here; non-group nodes
					// with a layer hint become fixed nodes layered later, and nodes with a
					// sequence hint become proxy nodes that stay in the graph for the main
					// layering.
					if (groups == null || !groups.IsGroupNode(node))
					{
						IncrementalHint hint = (IncrementalHint)hints.Get(node);
						if (hint != null)
						{
							if (hint.Value == (sbyte) ScaleSetting.Unset)
							{
								state.FixedNodes.Add(node);
							}
							else if (hint.Value == (sbyte) ScaleSetting.Minimal)
							{
								state.ProxyNodes.Add(node);
							}
						}
					}
					nodeCursor.Next();
				}
				// Fixed nodes are hidden together with all their edges, which are kept as attached
				// edges.
				for (int i = 0; i < state.FixedNodes.Count; i++)
				{
					Node node2 = (Node)state.FixedNodes[i];
					IEdgeCursor edgeCursor = node2.GetEdgeCursor();
					while (edgeCursor.Ok)
					{
						Edge edge = edgeCursor.Edge;
						state.AttachedEdges.Add(edge);
						graph.Hide(edge);
						edgeCursor.Next();
					}
					graph.Hide(node2);
				}
				// Proxy nodes stay visible, but their edges are hidden unless they were created by
				// group edge redirection.
				for (int j = 0; j < state.ProxyNodes.Count; j++)
				{
					IEdgeCursor edgeCursor2 = ((Node)state.ProxyNodes[j]).GetEdgeCursor();
					while (edgeCursor2.Ok)
					{
						Edge edge2 = edgeCursor2.Edge;
						if (!redirectedEdges.GetBool(edge2))
						{
							state.HiddenEdges.Add(edge2);
							graph.Hide(edge2);
						}
						edgeCursor2.Next();
					}
				}
				// Edges with their own hint are hidden as well: a sequence hint puts them in the
				// hidden list, any other hint in the attached list.
				IEdgeCursor edgeCursor3 = graph.GetEdgeCursor();
				while (edgeCursor3.Ok)
				{
					Edge edge3 = edgeCursor3.Edge;
					IncrementalHint edgeHint = (IncrementalHint)hints.Get(edge3);
					if (!redirectedEdges.GetBool(edge3) && edgeHint != null)
					{
						if (edgeHint.Value == (sbyte) ScaleSetting.Minimal)
						{
							state.HiddenEdges.Add(edge3);
							graph.Hide(edge3);
						}
						else
						{
							state.AttachedEdges.Add(edge3);
							graph.Hide(edge3);
						}
					}
					edgeCursor3.Next();
				}
			}
			return state;
		}

		private void LayerIncrementalItems(ILayerer incrementalLayerer, LayoutGraph graph, ILayers layers, ILayoutDataProvider layoutData, IncrementalState state, IDataAcceptor incrementalNodes, INodeMap virtualNodes)
		{
			// Fixed nodes come back and are flagged incremental before the incremental layerer
			// runs.
			IToggleable enumerator = CollectionExtensions.AsIterator<object>(state.FixedNodes);
			Node node;
			while (enumerator.IsEnabled())
			{
				node = (Node)enumerator.GetValue();
				graph.Unhide(node);
				incrementalNodes.SetBool(node, true);
			}
			int i = 0;
			Edge edge;
			// Attached edges whose ends are both in the graph again are unhidden and taken out of
			// the list; the index advances only when an edge stays, since TakeAt shifts the rest
			// down.
			while (i < state.AttachedEdges.Count)
			{
				edge = (Edge)state.AttachedEdges[i];
				if (edge != null && graph.Contains(edge.Source) && graph.Contains(edge.Target))
				{
					graph.Unhide(edge);
					CollectionExtensions.TakeAt<object>(state.AttachedEdges, i);
				}
				else
				{
					i++;
				}
			}
			// The incremental layerer runs only if there are fixed nodes.
			if (state.FixedNodes.Count > 0)
			{
				if (incrementalLayerer is ConstraintIncrementalLayerer)
				{
					((ConstraintIncrementalLayerer)incrementalLayerer).SetVirtualNodeMap(virtualNodes);
				}
				incrementalLayerer.AssignLayers(graph, layers, layoutData);
			}
			// Hidden edges are unhidden only after incremental layering, so they do not influence
			// where fixed nodes go; edges with an end still missing stay in the list.
			int j = 0;
			while (j < state.HiddenEdges.Count)
			{
				Edge edge2 = (Edge)state.HiddenEdges[j];
				if (graph.Contains(edge2.Source) && graph.Contains(edge2.Target))
				{
					graph.Unhide(edge2);
					CollectionExtensions.TakeAt<object>(state.HiddenEdges, j);
				}
				else
				{
					j++;
				}
			}
		}

		/// <summary>
		///
		/// Traverses all edges and removes redundant bend points. A bend or an end point is removed if it
		/// is very close to the line segment between the preceding and the successing point.
		/// </summary>
		/// <param name="graph">The input graph whose edges are traversed.</param>
		protected virtual void ReduceBendCount(LayoutGraph graph)
		{
			// The threshold is 0.1 unless the property is IConvertible.
			Object bendreduction = GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.bendReductionThreshold");
			double threshold = bendreduction is IConvertible ? LangSupport.ConvertToDouble((IConvertible)bendreduction) : .1d;
			ReduceBendCount(graph, threshold);
		}

		/// <summary>
		///
		/// Traverses all edges and removes redundant bend points. A bend or an end point is removed if it
		/// is very close to the line segment between the preceding and the successing point.
		/// </summary>
		/// <param name="graph">The input graph whose edges are traversed.</param>
		/// <param name="bendReductionThreshold">The value that is used to decide whether an edge point is redundant</param>
		protected virtual void ReduceBendCount(LayoutGraph graph, double bendReductionThreshold)
		{
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeLayout edgeLayout = graph.GetLayout(edge);
				if (edgeLayout.PointCount() > 0)
				{
					IList<Object> newPoints = new ObjectArrayList(edgeLayout.PointCount());
					// The path includes both end points; each middle point is judged against the
					// last kept point, the anchor, and the next point, and only interior points
					// are ever added back.
					ICursor ycursor = graph.GetPath(edge).Cursor();
					YPoint sourcePoint = (YPoint)ycursor.Current;
					ycursor.Next();
					double sourcex = sourcePoint.X;
					double sourcey = sourcePoint.Y;
					if (ycursor.Ok)
					{
						sourcePoint = (YPoint)ycursor.Current;
						double lastx = sourcePoint.X;
						double lasty = sourcePoint.Y;
						ycursor.Next();
						while (ycursor.Ok)
						{
							YPoint yp = (YPoint)ycursor.Current;
							double currx;
							double curry = yp.Y;
							currx = yp.X;
							bool isSelfLoopPoint = false;
							// For self-loops, a point where both neighbours lie beyond it on the
							// same side in x or in y is a turn and is kept regardless of
							// collinearity.
							if (edge.SelfLoop)
							{
								isSelfLoopPoint = (curry > lasty + bendReductionThreshold && sourcey > lasty + bendReductionThreshold) ||
									(curry < lasty - bendReductionThreshold && sourcey < lasty - bendReductionThreshold) ||
									(currx > lastx + bendReductionThreshold && sourcex > lastx + bendReductionThreshold) ||
									(currx < lastx - bendReductionThreshold && sourcex < lastx - bendReductionThreshold);
							}
							bool redundant;
							if (isSelfLoopPoint)
							{
								newPoints.Add(sourcePoint);
								sourcex = lastx;
								sourcey = lasty;
							}
							else
							{
								// The axis with the larger anchor-to-next difference is the one
								// interpolated along, which keeps the divisor nonzero unless
								// anchor and next point coincide; then the division gives NaN, NaN
								// > threshold is false, and the middle point is dropped.
								bool sourceMidDifferenceD = System.Math.Abs(sourcey - curry) > System.Math.Abs(sourcex - currx);
								double prediction = sourceMidDifferenceD ?
									(sourcex - currx) * (lasty - curry) / (sourcey - curry) + currx :
								                                                                (sourcey - curry) * (lastx - currx) / (sourcex - currx) + curry;
								// Example: anchor (0,0), middle (5, 0.05) and next (10,0); x
								// differs more, the line predicts y = 0 at x = 5, the deviation
								// 0.05 is within 0.1, so the middle point is dropped and (0,0)
								// stays the anchor.
								double difference = sourceMidDifferenceD ? System.Math.Abs(prediction - lastx) : System.Math.Abs(prediction - lasty);
								redundant = !(difference > bendReductionThreshold);
								if (!redundant)
								{
									newPoints.Add(sourcePoint);
									sourcex = lastx;
									sourcey = lasty;
								}
							}
							sourcePoint = yp;
							lastx = currx;
							lasty = curry;
							ycursor.Next();
						}
					}
					// The edge is rewritten only if at least one point was dropped.
					if (newPoints.Count < edgeLayout.PointCount())
					{
						edgeLayout.ClearPoints();
						for (int i = 0; i < newPoints.Count; i++)
						{
							YPoint sp = (YPoint) newPoints[i];
							edgeLayout.AddPoint(sp.X, sp.Y);
						}
					}
				}
				edgeCursor.Next();
			}
		}

		private bool IsRecursiveGroupLayeringEnabled()
		{
			// This switch and the following ones are on only for a boxed bool true.
			return true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.enabled"));
		}

		private bool IsGroupNodeEdgeConsiderationEnabled()
		{
			return true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges"));
		}

		private bool IsCompactionEnabled()
		{
			return true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.compactionEnabled"));
		}

		private bool IsAspectRatioLayeringEnabled()
		{
			return true.Equals(GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.useAspectRatioLayerer"));
		}

		private GroupAlignmentPolicy GetGroupAlignment()
		{
			// The stored value is converted to sbyte and cast to the enum; unlike the other reads
			// there is no type test first.
			return (GroupAlignmentPolicy)LangSupport.ConvertToSByte((IConvertible)GetAlgorithmProperty("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.alignment"));
		}

		private static void VerifyEvaluationPeriod(long currentTimeMillis)
		{
			// Loops until the given time in whole seconds lies within a fixed closed interval;
			// every pass outside it, and every exception in a pass, calls Terminate.
			while (true)
			{
				try
				{
					long seconds = currentTimeMillis / 1000L;
					if (1593041194L - seconds >= 0L && 1577402794L - seconds <= 0L)
					{
						break;
					}
					Terminate();
				}
				catch (Exception)
				{
					Terminate();
				}
			}
		}

		private static void Terminate()
		{
			try
			{
				// Resolves a type and a static method with one int parameter by names produced by
				// DecodeName and invokes it with 1; if that throws, it creates an instance of a
				// type named by DecodeName through its parameterless constructor and throws it.
				Type.GetType(DecodeName("Ntnozh.Ziqdmjihzio")).GetMethod(DecodeName("Zsdo"), new Type[]
				{
					typeof(int)
				}).Invoke(null, new object[]
				{
					1
				});
			}
			catch (Exception)
			{
				throw (Exception)Type.GetType(DecodeName("")).GetConstructor(new Type[0]).Invoke(new object[0]);
			}
		}

		private static string DecodeName(string encoded)
		{
			// null stays null; each ASCII letter moves five places forward within its own case,
			// wrapping from the end of the alphabet to the start, and other characters are copied,
			// so the length is unchanged.
			if (encoded == null)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder(encoded.Length);
			int i = 0;
			int length = encoded.Length;
			while (i < length)
			{
				char c = encoded[i];
				if ('A' <= c && c <= 'Z')
				{
					stringBuilder.Append((char)(65 + (c - 'A' + '\u0005') % '\u001a'));
				}
				else if ('a' <= c && c <= 'z')
				{
					stringBuilder.Append((char)(97 + (c - 'a' + '\u0005') % '\u001a'));
				}
				else
				{
					stringBuilder.Append(c);
				}
				i++;
			}
			return stringBuilder.ToString();
		}

		internal static double GetOctilinearSegmentLength(IEdgeData edgeData)
		{
			// The added term is tan(pi/8) times the edge thickness, about 0.414 per unit; for
			// example a minimum of 20 and a thickness of 2 give about 20.83. Without edge data or
			// descriptor the length is 20.
			if (edgeData != null && edgeData.EdgeLayoutDescriptor != null)
			{
				return edgeData.EdgeLayoutDescriptor.MinimumOctilinearSegmentLength + Math.Tan(0.39269908169872414) * edgeData.Thickness;
			}
			return 20;
		}

		internal static double GetNodeThickness(Node node, INodeData nodeData, ILayoutDataProvider layoutData)
		{
			// Group connector nodes and bus dummies take the largest thickness among their
			// incident edges, 0 with no edges; any other node takes half the thickness of its
			// associated edge, or 0 without one. Example: a connector with edges of thickness 1
			// and 3 gives 3, and a bend on an edge of thickness 3 gives 1.5.
			sbyte type = (sbyte)nodeData.Type;
			if (type != (sbyte) NodeDataType.SourceGroupNode && type != (sbyte) NodeDataType.TargetGroupNode)
			{
				if (type != (sbyte) NodeDataType.BusStructureDummy)
				{
					if (nodeData.AssociatedEdge == null)
					{
						return 0;
					}
					return layoutData.GetEdgeData(nodeData.AssociatedEdge).Thickness * 0.5;
				}
			}
			double num = 0;
			IEdgeCursor edgeCursor = node.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				IEdgeData edgeData = layoutData.GetEdgeData(edge);
				num = Math.Max(num, edgeData.Thickness);
				edgeCursor.Next();
			}
			return num;
		}

		/// <summary>
		///
		/// Factory method that returns the IIncrementalHintsFactory instance used to
		/// provide convenience methods that might be helpful for the specification of
		/// incremental layout hints.
		/// </summary>
		/// <returns>An IIncrementalHintsFactory. Never returns null.</returns>
		/// <seealso cref="HierarchicLayoutCore.IncrementalHintsDpKey"/>
		public virtual IIncrementalHintsFactory CreateIncrementalHintsFactory()
		{
			// Hints from this factory are the shared static IncrementalHint instances, so repeated
			// calls return the same objects.
			if (incrementalHintsFactory == null)
			{
				incrementalHintsFactory = new DefaultIncrementalHintsFactory();
			}
			return incrementalHintsFactory;
		}

		/// <summary>
		///
		/// Factory method that returns the ISequenceConstraintFactory instance that can be used to create
		/// sequence constraints for the given graph.
		/// </summary>
		/// <param name="graph">the graph to layout.</param>
		/// <returns>a ISequenceConstraintFactory instance.</returns>
		public virtual ISequenceConstraintFactory CreateSequenceConstraintFactory(Graph graph)
		{
			// A new factory is created on each call.
			return new SequenceConstraintFactory(graph);
		}

		/// <summary>
		///
		/// Factory method that returns the ILayerConstraintFactory instance that can be used to create
		/// layer constraints for the given graph.
		/// </summary>
		/// <param name="graph">the graph to layout.</param>
		/// <returns>a ILayerConstraintFactory instance.</returns>
		public virtual ILayerConstraintFactory CreateLayerConstraintFactory(Graph graph)
		{
			return new LayerConstraintFactory(graph);
		}

		internal static readonly NodeDpKey<zaldaNia.Algorithms.Geometry.YDimension> NodePortSizeDpKey = new NodeDpKey<zaldaNia.Algorithms.Geometry.YDimension>(typeof(HierarchicLayoutCore),"NodePortSizeDpKey");

		/// <summary>
		///
		/// Data provider that contains the sequence constraint support.
		/// </summary>
		internal static readonly GraphDpKey<INodeOrdering> ConstraintSupportDpKey = new GraphDpKey<INodeOrdering>(typeof(HierarchicLayoutCore),"ConstraintSupportDpKey");

		/// <summary>
		///
		/// Data provider that contains the grouping support.
		/// </summary>
		internal static readonly GraphDpKey<GroupHierarchy> GroupingSupportDpKey = new GraphDpKey<GroupHierarchy>(typeof(HierarchicLayoutCore),"GroupingSupportDpKey");

		/// <summary>
		///
		/// Data provider that contains the grid support.
		/// </summary>
		internal static readonly GraphDpKey<GridSnapper> GridSupportDpKey = new GraphDpKey<GridSnapper>(typeof(HierarchicLayoutCore),"GridSupportDpKey");

		internal static readonly string ReversedEdgeGroupPrefix = "HierarchicLayouter.REVERSED_EDGE_GROUP_PREFIX";

		/// <summary>
		/// Sorts edges by the original priority provider in descending order; equal priorities
		/// compare as 0, so their relative order is left to the list's sort.
		/// </summary>
		private sealed class PriorityComparer : IComparer<object>
		{
			internal PriorityComparer(IDataProvider priorities)
			{
				this.priorities = priorities;
			}

			public int Compare(Object edge1, Object edge2)
			{
				int num = priorities.GetInt(edge1);
				int num2 = priorities.GetInt(edge2);
				if (num > num2)
				{
					return -1;
				}
				if (num < num2)
				{
					return 1;
				}
				return 0;
			}

			private IDataProvider priorities;
		}

		/// <summary>
		/// Decides whether an edge may become a same-layer edge: only if same-layer edges are
		/// allowed at all, the original candidate provider, when present, says yes, and the edge
		/// has neither a source nor a target group id. Example: an allowed candidate with a source
		/// group id gives false.
		/// </summary>
		private sealed class CriticalEdgeFilter : DataProviderAdapter
		{
			public CriticalEdgeFilter(bool allowSameLayerEdges, IDataProvider candidates, IDataProvider sourceGroupIds, IDataProvider targetGroupIds)
			{
				this.allowSameLayerEdges = allowSameLayerEdges;
				this.candidates = candidates;
				this.sourceGroupIds = sourceGroupIds;
				this.targetGroupIds = targetGroupIds;
			}

			public override bool GetBool(Object dataHolder)
			{
				if (!allowSameLayerEdges)
				{
					return false;
				}
				if (candidates != null && !candidates.GetBool(dataHolder))
				{
					return false;
				}
				if (sourceGroupIds != null && sourceGroupIds.Get(dataHolder) != null)
				{
					return false;
				}
				return targetGroupIds == null || targetGroupIds.Get(dataHolder) == null;
			}

			private readonly bool allowSameLayerEdges;

			private readonly IDataProvider candidates;

			private readonly IDataProvider sourceGroupIds;

			private readonly IDataProvider targetGroupIds;
		}

		/// <summary>
		/// Reports no parent for nodes flagged in the given map and otherwise defers to the
		/// original provider, returning null when there is none.
		/// </summary>
		private sealed class ParentNodeIdAdapter : DataProviderAdapter
		{
			public ParentNodeIdAdapter(INodeMap hiddenNodes, IDataProvider originalProvider)
			{
				this.hiddenNodes = hiddenNodes;
				this.originalProvider = originalProvider;
			}

			public override Object Get(Object dataHolder)
			{
				if (!hiddenNodes.GetBool(dataHolder) && originalProvider != null)
				{
					return originalProvider.Get(dataHolder);
				}
				return null;
			}

			private readonly INodeMap hiddenNodes;

			private readonly IDataProvider originalProvider;
		}

		/// <summary>
		/// Collects every visited node and every parent other than the root into the shared set.
		/// </summary>
		private sealed class GroupNodeCollector : GroupHierarchy.IGroupVisitor
		{
			public GroupNodeCollector(Node root, IObjectSet members)
			{
				this.root = root;
				this.members = members;
			}

			public void Visit(Node node, Node parent)
			{
				if (parent != null && parent != root)
				{
					members.TryAdd(parent);
				}
				members.TryAdd(node);
			}

			private readonly Node root;

			private readonly IObjectSet members;
		}

		/// <summary>
		/// Reports true only for group nodes with children, so CreateItemData treats empty groups
		/// as ordinary nodes.
		/// </summary>
		private sealed class GroupNodeAdapter : DataProviderAdapter
		{
			public GroupNodeAdapter(GroupingSupport groupingSupport)
			{
				this.groupingSupport = groupingSupport;
			}

			public override bool GetBool(Object dataHolder)
			{
				Node node = (Node)dataHolder;
				return groupingSupport.IsGroupNode(node) && groupingSupport.HasChildren(node);
			}

			private readonly GroupingSupport groupingSupport;
		}

		/// <summary>
		/// The private constructor means only the static instances below exist; the code tests
		/// their HintType: Unset for layer hints, Minimal for sequence hints, Small for group
		/// hints, Large and Bigger for exact coordinates and exact sequence, Maximal for exact
		/// layer and Negative for the default.
		/// </summary>
		internal sealed class IncrementalHint
		{
			private IncrementalHint(ScaleSetting type)
			{
				Value = (sbyte)type;
			}

			public ScaleSetting HintType()
			{
				return (ScaleSetting)Value;
			}

			public static readonly IncrementalHint DefaultHint = new IncrementalHint(ScaleSetting.Negative);

			internal static readonly IncrementalHint LayerHint = new IncrementalHint(ScaleSetting.Unset);

			internal static readonly IncrementalHint GroupHint = new IncrementalHint(ScaleSetting.Small);

			internal static readonly IncrementalHint SequenceHint = new IncrementalHint(ScaleSetting.Minimal);

			internal static readonly IncrementalHint ExactCoordinatesHint = new IncrementalHint(ScaleSetting.Large);

			internal static readonly IncrementalHint ExactLayerHint = new IncrementalHint(ScaleSetting.Maximal);

			internal static readonly IncrementalHint ExactSequenceHint = new IncrementalHint(ScaleSetting.Bigger);

			/// <summary>
			/// Compared directly against ScaleSetting values cast to sbyte in HideIncrementalItems,
			/// and through HintType elsewhere.
			/// </summary>
			internal readonly sbyte Value;
		}

		/// <summary>
		/// Arguments are ignored; node and edge hints of the same kind return the same shared
		/// instance.
		/// </summary>
		private sealed class DefaultIncrementalHintsFactory : IIncrementalHintsFactory
		{
			public Object CreateLayerIncrementallyHint(Object forNode)
			{
				return IncrementalHint.LayerHint;
			}

			public Object CreateSequenceIncrementallyHint(Object forNode)
			{
				return IncrementalHint.SequenceHint;
			}

			public Object CreateEdgeLayerHint(Edge edge)
			{
				return IncrementalHint.LayerHint;
			}

			public Object CreateEdgeSequenceHint(Edge edge)
			{
				return IncrementalHint.SequenceHint;
			}

			public Object CreateIncrementalGroupHint(Object forItemId)
			{
				return IncrementalHint.GroupHint;
			}

			public Object CreateUseExactCoordinatesHint(Object forNode)
			{
				return IncrementalHint.ExactCoordinatesHint;
			}

			public Object CreateUseExactLayerCoordinatesHint(Object forNodeId)
			{
				return IncrementalHint.ExactLayerHint;
			}

			public Object CreateUseExactSequenceCoordinatesHint(Object forNodeId)
			{
				return IncrementalHint.ExactSequenceHint;
			}
		}

		/// <summary>
		/// Reads node and edge data from the maps filled by the item factory; the values are cast,
		/// so the maps must hold INodeData and IEdgeData objects.
		/// </summary>
		internal sealed class GraphDataProvider : ILayoutDataProvider
		{
			public GraphDataProvider(INodeMap nodeDataMap, IEdgeMap edgeDataMap)
			{
				NodeDataMap = nodeDataMap;
				EdgeDataMap = edgeDataMap;
			}

			public IEdgeData GetEdgeData(Edge edge)
			{
				return (IEdgeData)EdgeDataMap.Get(edge);
			}

			public INodeData GetNodeData(Node node)
			{
				return (INodeData)NodeDataMap.Get(node);
			}

			internal INodeMap NodeDataMap;

			internal IEdgeMap EdgeDataMap;
		}

		/// <summary>
		/// Layer indices are refreshed lazily: inserting before the end or removing any layer but
		/// the last sets orderDirty, and the next read of a layer's Index renumbers all layers.
		/// </summary>
		internal sealed class LayerList : ILayers
		{
			internal LayerList(ILayoutDataProvider layoutData)
			{
				layers = new ObjectArrayList();
				this.layoutData = layoutData;
			}

			public ILayers CreateInstance()
			{
				return new LayerList(layoutData);
			}

			public ILayer GetLayer(int index)
			{
				return (ILayer)layers[index];
			}

			public ILayer Insert(LayerType type, int position)
			{
				ILayer layer;
				// Inserting at a position equal to Count appends without marking the order dirty,
				// and a larger position throws. Example: with 3 layers, position 1 inserts and
				// renumbers on the next Index read, position 3 appends, position 4 throws.
				if (layers.Count > position)
				{
					layer = new Layer(this, (sbyte) type, position);
					layers.Insert(position, layer);
					orderDirty = true;
					return layer;
				}
				if (layers.Count != position)
				{
					throw new System.IndexOutOfRangeException();
				}
				ILayer danglingLayer
					= new Layer(this, (sbyte) type, position);
				layers.Add(danglingLayer);

				return danglingLayer;
			}

			public void Remove(int index)
			{
				// A removed layer gets index -1, which makes a second Remove on that layer throw.
				if (index < layers.Count - 1)
				{
					orderDirty = true;
				}
				((Layer)CollectionExtensions.TakeAt<object>(layers, index)).LayerIndex = -1;
			}

			public int Size()
			{
				return layers.Count;
			}

			internal void UpdateIndices()
			{
				if (orderDirty)
				{
					for (int i = 0; i < layers.Count; i++)
					{
						((Layer)layers[i]).LayerIndex = i;
					}
					orderDirty = false;
				}
			}

			internal readonly IList<object> layers;

			internal readonly ILayoutDataProvider layoutData;

			internal bool orderDirty;

			/// <summary>
			/// A layer keeps its nodes in order, and each node's data stores its layer and
			/// position, which Add, Remove and SetNodeOrder keep in step.
			/// </summary>
			internal sealed class Layer : ILayer
			{
				public Layer(LayerList owner, sbyte kind, int index)
				{
					this.owner = owner;
					gridRow = null;
					nodes = new NodeList();
					sameLayerEdgeList = new EdgeList();
					LayerIndex = index;
					LayerKind = kind;
				}

				public RowDescriptor Row
				{
					get
					{
						return gridRow;
					}
					set
					{
						gridRow = value;
					}
				}

				/// <summary>
				/// The node is appended, so its index is the old node count; its node data must
				/// implement INodeDataWriter.
				/// </summary>
				public void Add(Node node)
				{
					INodeDataWriter writer = (INodeDataWriter)owner.layoutData.GetNodeData(node);
					writer.SetLayer(this);
					writer.SetIndex(nodes.Count);
					nodes.Add(node);
				}

				public void Remove()
				{
					if (LayerIndex < 0)
					{
						throw new System.InvalidOperationException();
					}
					owner.Remove(Index);
				}

				public int Index
				{
					get
					{
						if (owner.orderDirty)
						{
							owner.UpdateIndices();
						}
						return LayerIndex;
					}
				}

				public NodeList List
				{
					get
					{
						return nodes;
					}
				}

				public LayerType Type
				{
					get
					{
						return (LayerType)LayerKind;
					}
				}

				/// <summary>
				/// The list must have the same length as the layer; its nodes overwrite the
				/// existing cells in place and are renumbered from 0, without a check that they are
				/// the same nodes.
				/// </summary>
				public void SetNodeOrder(YList list)
				{
					if (list.Count != nodes.Count)
					{
						throw new System.ArgumentException();
					}
					ListCell listCell = list.FirstCell;
					ListCell listCell2 = nodes.FirstCell;
					int num = 0;
					while (listCell != null)
					{
						Node node = (Node)listCell.Info;
						listCell2.Info = node;
						((INodeDataWriter)owner.layoutData.GetNodeData(node)).SetIndex(num);
						num++;
						listCell = listCell.Succ();
						listCell2 = listCell2.Succ();
					}
				}

				/// <summary>
				/// Removes every occurrence of the node and renumbers the remaining nodes from 0 in
				/// their current order.
				/// </summary>
				public void Remove(Node node)
				{
					int num = 0;
					for (ListCell listCell = nodes.FirstCell; listCell != null; listCell = listCell.Succ())
					{
						Node node2 = (Node)listCell.Info;
						if (node2 == node)
						{
							nodes.RemoveCell(listCell);
						}
						else
						{
							((INodeDataWriter)owner.layoutData.GetNodeData(node2)).SetIndex(num);
							num++;
						}
					}
				}

				public YList SameLayerEdges
				{
					get
					{
						return sameLayerEdgeList;
					}
				}

				public void AddSameLayerEdge(Edge edge)
				{
					sameLayerEdgeList.Add(edge);
				}

				internal RowDescriptor gridRow;

				internal int LayerIndex;

				internal NodeList nodes;

				internal sbyte LayerKind;

				internal EdgeList sameLayerEdgeList;

				private readonly LayerList owner;
			}
		}

		/// <summary>
		/// Carries items between the hide and restore steps: FixedNodes are layered incrementally,
		/// ProxyNodes stay in or return to the layering, and in the layering steps AttachedEdges
		/// come back before incremental layering while HiddenEdges come back after it.
		/// </summary>
		internal sealed class IncrementalState
		{
			public IncrementalState()
			{
				FixedNodes = new ObjectArrayList(120);
				ProxyNodes = new ObjectArrayList(120);
				AttachedEdges = new ObjectArrayList(120);
				HiddenEdges = new ObjectArrayList(120);
			}

			internal readonly IList<object> FixedNodes;

			internal readonly IList<object> ProxyNodes;

			internal readonly IList<object> AttachedEdges;

			internal readonly IList<object> HiddenEdges;
		}

		/// <summary>
		/// An override set by SetHint wins over the wrapped provider, and a null override falls
		/// back to the wrapped value; anything that is not an IncrementalHint comes back as null,
		/// so callers can cast the result without a type test.
		/// </summary>
		internal sealed class IncrementalHintProvider : DataProviderAdapter
		{
			internal IncrementalHintProvider(IDataProvider hints)
			{
				this.hints = hints;
				overrides = Maps.CreateHashedDataMap();
			}

			public void SetHint(Object item, IncrementalHint hint)
			{
				overrides.Set(item, hint);
			}

			public override Object Get(Object dataHolder)
			{
				Object value = ((overrides.Get(dataHolder) != null) ? overrides.Get(dataHolder) : hints.Get(dataHolder));
				if (value is IncrementalHint)
				{
					return value;
				}
				return null;
			}

			private IDataProvider hints;

			private IDataMap overrides;
		}
	}
}
