/*
 * Holds a non-null interactive organic layouter and the layout graph it works on, for subclasses.
 * Null for either argument throws ArgumentException. The two nested variants only pass their
 * arguments to this constructor.
 */
using System;

namespace zaldaNia.jalsaTro.Algorithms
{
	/// <summary>
	/// Base for objects that bind an interactive layouter to a layout graph.
	/// </summary>
	internal abstract class InteractiveLayoutBinding
	{
		protected InteractiveOrganicLayouter layouter;
		protected LayoutGraph graph;

		protected InteractiveLayoutBinding(InteractiveOrganicLayouter layouter, LayoutGraph graph)
		{
			if(graph == null)
			{
				throw new ArgumentException("LayoutGraph must not be null");
			}
			if(layouter == null)
			{
				throw new ArgumentException("Layouter must not be null");
			}
			this.layouter = layouter;
			this.graph = graph;
		}

		/// <summary>
		/// Adds no members beyond the base.
		/// </summary>
		public sealed class PrimaryBinding : InteractiveLayoutBinding
		{
			public PrimaryBinding(InteractiveOrganicLayouter layouter, LayoutGraph graph) : base(layouter, graph)
			{
			}
		}

		public sealed class SecondaryBinding : InteractiveLayoutBinding
		{
			public SecondaryBinding(InteractiveOrganicLayouter layouter, LayoutGraph graph) : base(layouter, graph)
			{
			}
		}
	}
}
