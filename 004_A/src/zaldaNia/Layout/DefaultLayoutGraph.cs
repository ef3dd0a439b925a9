using System;
using System.Collections.Generic;
using zaldaNia.Algorithms;
using zaldaNia.Layout;
using zaldaNia.Utils.Annotations;

#pragma warning disable 1591
namespace zaldaNia.Layout
{
	/// <summary>
	/// Delegate implementation of {@link LayoutGraph} that stores all
	/// information as natural as possible.
	/// The labels are always stored in arrays.
	/// </summary>
	public class DefaultLayoutGraph : LayoutGraph
	{
		/// <summary>
		/// Creates a DefaultLayoutGraph instance for an empty graph.
		/// </summary>
		public DefaultLayoutGraph()
		{
			// These reverse maps hold the owner for each label and are kept in step with the label
			// arrays by SetLabelLayout and the label factory.
			nodeLabelFeatureMap = new ReferenceDictionary();
			edgeLabelFeatureMap = new ReferenceDictionary();
			nodeMap = CreateNodeMap();
			nodeLabelMap = CreateNodeMap();
			edgeMap = CreateEdgeMap();
			edgeLabelMap = CreateEdgeMap();
		}

		/// <summary>
		/// Copies the topological information and layout
		/// information of <code>argGraph</code> into this graph.
		/// </summary>
		public DefaultLayoutGraph(LayoutGraph argGraph)
			: this(argGraph, argGraph.GetNodeCursor())
		{
		}

		/// <summary>
		/// Copies the topological information and layout
		/// information of <code>graph</code> into this graph.
		/// <p>
		/// This includes copying all layout information
		/// for nodes and edges from the argument.
		/// </p>
		/// </summary>
		/// <param name="graph">a LayoutGraph to assign the values from</param>
		/// <param name="nodeSubset">the set of nodes of the argument graph that are to be copied to this instance</param>
		public DefaultLayoutGraph(LayoutGraph graph, ICursor nodeSubset)
			: base(graph, nodeSubset)
		{
			nodeLabelFeatureMap = new ReferenceDictionary();
			edgeLabelFeatureMap = new ReferenceDictionary();
			nodeMap = CreateNodeMap();
			edgeMap = CreateEdgeMap();
			nodeLabelMap = CreateNodeMap();
			edgeLabelMap = CreateEdgeMap();
		}

		internal DefaultLayoutGraph(DefaultLayoutGraph graph, ICursor nodeSubset)
			: this((LayoutGraph) graph, nodeSubset)
		{
		}

		/// <summary>
		/// Returns the node layout for the given node.
		/// </summary>
		public override INodeLayout GetLayout(Algorithms.Node node)
		{
			INodeLayout l = (INodeLayout) nodeMap.Get(node);
			if (l == null)
			{
				// A layout is created on first read and stored, so later calls return the same
				// instance.
				l = CreateNodeLayout();
				nodeMap.Set(node, l);
			}
			return l;
		}

		/// <summary>
		/// Sets the LayoutNode for the given node.
		/// </summary>
		public virtual void SetLayout([NotNull]Algorithms.Node node, INodeLayout layout)
		{
			nodeMap.Set(node, layout);
		}

		/// <summary>
		/// Sets the LayoutEdge for the given edge.
		/// </summary>
		public virtual void SetLayout([NotNull]Algorithms.Edge edge, IEdgeLayout layout)
		{
			edgeMap.Set(edge, layout);
		}

		/// <summary>
		/// Returns the LayoutEdge for the given edge.
		/// </summary>
		public override IEdgeLayout GetLayout(Algorithms.Edge edge)
		{
			IEdgeLayout l = (IEdgeLayout) edgeMap.Get(edge);
			if (l == null)
			{
				l = CreateEdgeLayout();
				edgeMap.Set(edge, l);
			}
			return l;
		}

		/// <summary>
		/// Returns an array of <code>LayoutNodeLabel</code>s in the graph for the given node.
		/// </summary>
		public override INodeLabelLayout[] GetLabelLayout(Algorithms.Node node)
		{
			INodeLabelLayout[] l = (INodeLabelLayout[]) nodeLabelMap.Get(node);
			if (l == null)
			{
				// An empty array is stored on first read, so a node without labels never returns
				// null.
				l = new INodeLabelLayout[0];
				nodeLabelMap.Set(node, l);
			}
			return l;
		}

		/// <summary>
		/// Convenience method for {@link #setLabelLayout(Algorithms.Node, Algorithms.LayoutNodeLabel[])}
		/// </summary>
		/// <seealso cref="SetLabelLayout(zaldaNia.Algorithms.Node,zaldaNia.Layout.INodeLabelLayout[])">
		/// </seealso>
		public virtual void SetLabelLayout(
			[NotNull]Algorithms.Node node,
			[NotNull]INodeLabelLayout layout)
		{
			INodeLabelLayout[] ll = new INodeLabelLayout[1];
			ll[0] = layout;
			SetLabelLayout(node, ll);
		}

		/// <summary>
		/// Sets the array of node label layouts for the given node.
		/// </summary>
		public virtual void SetLabelLayout(
			[NotNull]Algorithms.Node node,
			[NotNull]INodeLabelLayout[] layout)
		{
			// remove owner references of old labels
			Object old = nodeLabelMap.Get(node);
			// The owner entries of the replaced labels are removed first, so GetOwner does not
			// report this node for labels it no longer has.
			if (old is INodeLabelLayout[])
			{
				INodeLabelLayout[] old2 = (INodeLabelLayout[]) old;
				for (int i = 0; i < old2.Length; i++)
				{
					INodeLabelLayout label = old2[i];
					nodeLabelFeatureMap.Remove(label);
				}
			}
			// set new label layout  
			nodeLabelMap.Set(node, layout);
			// store reference label->node  
			for (int i = 0; i < layout.Length; i++)
			{
				INodeLabelLayout label = layout[i];
				// Each label now points back to this node; a label shared with another node is
				// reassigned here.
				nodeLabelFeatureMap[label] = node;
			}
		}

		/// <summary>
		/// Sets the array of edge label layouts for the given edge.
		/// </summary>
		public virtual void SetLabelLayout(
			[NotNull]Algorithms.Edge edge,
			[NotNull]IEdgeLabelLayout[] layout)
		{
			// remove owner references of old labels
			Object old = edgeLabelMap.Get(edge);
			// Same as for nodes: the old labels' owner entries are cleared before the new array is
			// stored.
			if (old is IEdgeLabelLayout[])
			{
				IEdgeLabelLayout[] old2 = (IEdgeLabelLayout[]) old;
				for (int i = 0; i < old2.Length; i++)
				{
					IEdgeLabelLayout label = old2[i];
					edgeLabelFeatureMap.Remove(label);
				}
			}
			// set new label layout  
			edgeLabelMap.Set(edge, layout);
			// store reference label->edge  
			for (int i = 0; i < layout.Length; i++)
			{
				edgeLabelFeatureMap[layout[i]] = edge;
			}
		}

		/// <summary>
		/// Returns an array of <code>LayoutEdgeLabel</code>s in the graph for the given edge.
		/// </summary>
		public override IEdgeLabelLayout[] GetLabelLayout(Algorithms.Edge edge)
		{
			IEdgeLabelLayout[] l = (IEdgeLabelLayout[]) edgeLabelMap.Get(edge);
			if (l == null)
			{
				// An empty array is stored on first read, so an edge without labels never returns
				// null.
				l = new IEdgeLabelLayout[0];
				edgeLabelMap.Set(edge, l);
			}
			return l;
		}

		public override Algorithms.Node GetOwner(INodeLabelLayout labelLayout)
		{
			// Indexer lookup on the reverse map; for a label that was never added, the result
			// depends on the dictionary implementation.
			return (Algorithms.Node) nodeLabelFeatureMap[labelLayout];
		}

		public override Algorithms.Edge GetOwner(IEdgeLabelLayout labelLayout)
		{
			return (Algorithms.Edge) edgeLabelFeatureMap[labelLayout];
		}

		/// <summary>
		/// Factory method for the LayoutFactory instance.
		/// The created instance adds the labels to the set of
		/// labels that belong to the nodes and edges, respectively.
		/// </summary>
		protected override ILabelLayoutFactory CreateLabelFactory()
		{
			return new LabelLayoutFactory(this);
		}
		private class LabelLayoutFactory : LayoutGraph.LabelLayoutFactoryBase
		{
			private readonly DefaultLayoutGraph ownerGraph;

			internal LabelLayoutFactory(DefaultLayoutGraph ownerGraph)
			{
				this.ownerGraph = ownerGraph;
			}

			public override LayoutGraph Graph
			{
				get
				{
					return ownerGraph;
				}
			}

			/// <summary>
			/// Overridden superclass method to use the data structures of DefaultLayoutGraph.
			/// </summary>
			public override void AddLabelLayout(Algorithms.Node node, INodeLabelLayout labelLayout)
			{
				LayoutGraph graph = Graph;
				// A label may belong to only one owner; adding it a second time throws.
				if (ContainsNodeLabel(graph, labelLayout))
				{
					throw new System.ArgumentException("NodeLabelLayout already added!");
				}

				INodeLabelLayout[] oldRoute = GetNodeLabelLayouts(graph, node);
				if (oldRoute == null)
				{
					oldRoute = new INodeLabelLayout[0];
				}
				INodeLabelLayout[] newRoute = new INodeLabelLayout[oldRoute.Length + 1];
				// The new array is stored before it is filled; this is valid because the map keeps
				// the array reference and the array is filled right after.
				SetNodeLabelLayouts(graph, node, newRoute);
				System.Array.Copy(oldRoute, 0, newRoute, 0, oldRoute.Length);
				newRoute[oldRoute.Length] = labelLayout;
				SetNodeLabelOwner(graph, node, labelLayout);
			}

			/// <summary>
			/// Overridden superclass method to use the data structures of DefaultLayoutGraph.
			/// </summary>
			public override void AddLabelLayout(Algorithms.Edge edge, IEdgeLabelLayout labelLayout)
			{
				LayoutGraph graph = Graph;
				if (ContainsEdgeLabel(graph, labelLayout))
				{
					throw new System.ArgumentException("EdgeLabelLayout already added!");
				}
				IEdgeLabelLayout[] oldRoute = GetEdgeLabelLayouts(graph, edge);
				if (oldRoute == null)
				{
					oldRoute = new IEdgeLabelLayout[0];
				}
				IEdgeLabelLayout[] newRoute = new IEdgeLabelLayout[oldRoute.Length + 1];
				// Same order as for node labels: store the enlarged array first, then copy and
				// append.
				SetEdgeLabelLayouts(graph, edge, newRoute);
				System.Array.Copy(oldRoute, 0, newRoute, 0, oldRoute.Length);
				newRoute[oldRoute.Length] = labelLayout;
				SetEdgeLabelOwner(graph, edge, labelLayout);
			}

			private void SetNodeLabelOwner(LayoutGraph graph, Algorithms.Node node, INodeLabelLayout layoutNodeLabel)
			{
				((DefaultLayoutGraph) graph).nodeLabelFeatureMap[layoutNodeLabel] = node;
			}

			private bool ContainsNodeLabel(LayoutGraph graph, INodeLabelLayout layoutNodeLabel)
			{
				return ((DefaultLayoutGraph) graph).nodeLabelFeatureMap.ContainsKey(layoutNodeLabel);
			}

			private void SetEdgeLabelOwner(LayoutGraph graph, Algorithms.Edge edge, IEdgeLabelLayout layoutEdgeLabel)
			{
				((DefaultLayoutGraph) graph).edgeLabelFeatureMap[layoutEdgeLabel] = edge;
			}

			private bool ContainsEdgeLabel(LayoutGraph graph, IEdgeLabelLayout layoutEdgeLabel)
			{
				return ((DefaultLayoutGraph) graph).edgeLabelFeatureMap.ContainsKey(layoutEdgeLabel);
			}

			internal override void SetNodeLabelLayouts(LayoutGraph graph, Algorithms.Node node, INodeLabelLayout[] layoutNodeLabels)
			{
				((DefaultLayoutGraph) graph).nodeLabelMap.Set(node, layoutNodeLabels);
			}

			internal override INodeLabelLayout[] GetNodeLabelLayouts(LayoutGraph graph, Algorithms.Node node)
			{
				return (INodeLabelLayout[]) ((DefaultLayoutGraph) graph).nodeLabelMap.Get(node);
			}

			internal override void ClearNodeLabelLayout(LayoutGraph graph, INodeLabelLayout layoutNodeLabel)
			{
				((DefaultLayoutGraph) graph).nodeLabelFeatureMap.Remove(layoutNodeLabel);
			}

			internal override void SetEdgeLabelLayouts(LayoutGraph graph, Algorithms.Edge edge, IEdgeLabelLayout[] layoutEdgeLabel)
			{
				((DefaultLayoutGraph) graph).edgeLabelMap.Set(edge, layoutEdgeLabel);
			}

			internal override IEdgeLabelLayout[] GetEdgeLabelLayouts(LayoutGraph graph, Algorithms.Edge edge)
			{
				return (IEdgeLabelLayout[]) ((DefaultLayoutGraph) graph).edgeLabelMap.Get(edge);
			}

			internal override void ClearEdgeLabelLayout(LayoutGraph graph, IEdgeLabelLayout layoutEdgeLabel)
			{
				((DefaultLayoutGraph) graph).edgeLabelFeatureMap.Remove(layoutEdgeLabel);
			}
		}

		/// <summary>
		/// Factory method for the IEdgeLayout instance
		/// </summary>
		protected virtual IEdgeLayout CreateEdgeLayout()
		{
			return new EdgeLayout();
		}

		/// <summary>
		/// Factory method for the INodeLayout instance
		/// </summary>
		protected virtual INodeLayout CreateNodeLayout()
		{
			return new NodeLayout();
		}


		/// <summary>
		/// Maps from Node to its node label layouts
		/// </summary>
		protected internal INodeMap nodeLabelMap;
		/// <summary>
		/// Maps from Edge to its edge label layouts
		/// </summary>
		protected internal IEdgeMap edgeLabelMap;
		private INodeMap nodeMap;
		private IEdgeMap edgeMap;

		/// <summary>
		/// The reverse direction map for node labels. 
		/// </summary>
		protected internal IDictionary<object, object> nodeLabelFeatureMap;

		/// <summary>
		/// The reverse direction map for edge labels. 
		/// </summary>
		protected internal IDictionary<object, object> edgeLabelFeatureMap;
	}
}
