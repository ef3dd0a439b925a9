/*
 * Pairs a core layouter with a component layouter, and xV reports it usable only when both are
 * set. LayoutComponent runs the component layouter with the given provider registered on the graph
 * under DUMMY_NODE_DPKEY and removes that registration after xn returns. NodeSetProvider is such a
 * provider and answers only membership.
 */
using System;

namespace l
{
	public class TreeComponentLayouter : Yz
	{
		public TreeComponentLayouter(cA layouter) : base()
		{
			this.coreLayouter = layouter;
		}

		public virtual bool xV(uM g)
		{
			return this.componentLayouter != null && this.coreLayouter != null;
		}

		protected virtual void LayoutComponent(uM graph, Fs provider)
		{
			cA layouter = this.ComponentLayouter;
			graph.h(TreeComponentLayouter.DUMMY_NODE_DPKEY, provider);
			layouter.xn(graph);
			graph.wj(TreeComponentLayouter.DUMMY_NODE_DPKEY);
		}

		public virtual cA ComponentLayouter
		{
			get
			{
				return this.componentLayouter;
			}
			set
			{
				this.componentLayouter = value;
			}
		}

		public virtual cA CoreLayouter
		{
			get
			{
				return this.coreLayouter;
			}
			set
			{
				this.coreLayouter = value;
			}
		}

		public virtual bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

		public static readonly object DUMMY_NODE_DPKEY = "y.layout.tree.TreeComponentLayouter.DUMMY_NODE_DPKEY";

		private cA componentLayouter;


		private cA coreLayouter;


		private bool enabled;

		internal sealed class ComponentInfo
		{

			public uA Node;


			public Fz Edge;


			public Fv Bounds;

		}

		internal sealed class NodeSetProvider : Fs
		{
			private Yc nodes;

			internal NodeSetProvider(Yc nodes)
			{
				this.nodes = nodes;
			}

			public object U(object item)
			{
				throw new NotSupportedException("Objects not supported!");
			}

			/// <summary>
			/// Only boolean lookups work: an item is marked exactly when it is in nodes, while the
			/// object, double and int accessors throw NotSupportedException.
			/// </summary>
			public bool r(object item)
			{
				return this.nodes.Contains(item);
			}

			public double n(object item)
			{
				throw new NotSupportedException("doubles not supported!");
			}

			public int V(object item)
			{
				throw new NotSupportedException("ints not supported!");
			}
		}
	}
}
