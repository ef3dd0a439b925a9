using System;

namespace b
{
	/// <summary>
	/// Default settings for orthogonal layout.
	/// </summary>
	public class Yqb : tL
	{
		/// <summary>
		/// Constructs a layouter instance with default settings for orthogonal layout.
		/// </summary>
		public Yqb()
		{
			labelTranslator = new Vd();
			B = false;
			f = false;
			LO labelLayoutTranslator = h;
			if (labelLayoutTranslator is tz)
			{
				((tz)labelLayoutTranslator).q = false;
			}
			iU defaultSubMinimumCostEvaluator = new iU();
			defaultSubMinimumCostEvaluator.H = false;
			S = defaultSubMinimumCostEvaluator;
		}



		public virtual bool V
		{
			set
			{
				optionV = value;
			}
			get
			{
				return optionV;
			}
		}

		public virtual bool X
		{
			set
			{
				optionX = value;
			}
			get
			{
				return optionX;
			}
		}

		public virtual bool P
		{
			set
			{
				optionP = value;
			}
			get
			{
				return optionP;
			}
		}

		public virtual bool k
		{
			set
			{
				optionK = value;
			}
			get
			{
				return optionK;
			}
		}

		/// <summary>
		/// Returns the value used for the grid size. </summary>
		/// <returns> the value of the grid size </returns>
		public virtual int i
		{
			set
			{
				// Grid size must be at least 1. Zero or a negative value throws.
				if (value < 1)
				{
					throw new System.ArgumentException("Illegal value for grid size: " + value);
				}
				gridSize = value;
			}
			get
			{
				return gridSize;
			}
		}

		/// <summary>
		/// Returns the layout style. </summary>
		public virtual YqL I
		{
			get
			{
				return (YqL) (sbyte) layoutStyle;
			}
			set
			{
				// Only styles whose sbyte value lies in 0 to 6 are accepted.
				if ((sbyte) value < 0 || (sbyte) value > 6)
				{
					throw new System.ArgumentException("Illegal value for layout style: " + (sbyte) value);
				}
				layoutStyle = (sbyte) value;
			}
		}

		/// <summary>
		/// Returns the mode of the node model used. </summary>
		public virtual int NodeModel
		{
			get
			{
				return nodeModel;
			}
			set
			{
				if (value < 0 || value > 6)
				{
					throw new System.ArgumentException("Illegal value for node model: " + value);
				}
				else if (value == 0)
				{
					I = YqL.t;
				}
				else if (value == 1)
				{
					I = YqL.M;
				}
				nodeModel = value;
			}
		}

		/// <summary>
		/// Creates the edge layout descriptor that is used if no descriptor is currently set. </summary>
		/// <returns> a new edge layout descriptor </returns>
		protected virtual Yqi l()
		{
			return new Yqi();
		}

		/// <summary>
		/// Returns the general description of edge layout requirements. </summary>
		/// <returns> the current description edge layout requirements. </returns>
		public virtual Yqi D
		{
			get
			{
				// Created lazily through the overridable l, so a subclass can supply its own
				// default descriptor.
				if (edgeLayoutDescriptor == null)
				{
					edgeLayoutDescriptor = l();
				}
				return edgeLayoutDescriptor;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				edgeLayoutDescriptor = value;
			}
		}


		/// <summary>
		/// Returns whether edge labels are taken into account. </summary>
		/// <returns> whether edge labels are taken into account </returns>
		public virtual bool Q
		{
			set
			{
				// Reassigns the node-label setting so the translator flags are refreshed with the
				// new edge flag.
				edgeLabels = value;
				L = nodeLabels;
			}
			get
			{
				LO labelLayoutTranslator = C;
				if (labelLayoutTranslator is Vd)
				{
					return ((Vd) labelLayoutTranslator).q;
				}
				else if (edgeLabels)
				{
					// Without a Vd translator, reading this while edge labels are on throws
					// instead of returning a guess.
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				else
				{
					return false;
				}
			}
		}


		/// <summary>
		/// Returns whether node labels are taken into account. </summary>
		/// <returns> whether node labels are taken into account </returns>
		public virtual bool L
		{
			set
			{
				nodeLabels = value;
				// The translator is installed only when some label kind is on. Otherwise only H is
				// cleared, and C keeps whatever it held.
				if (nodeLabels || edgeLabels)
				{
					C = labelTranslator;
					LO labelLayoutTranslator = C;
					if (labelLayoutTranslator is Vd)
					{
						((Vd) labelLayoutTranslator).h = nodeLabels;
						((Vd) labelLayoutTranslator).s = nodeLabels;
						((Vd) labelLayoutTranslator).q = edgeLabels;
					}
					H = true;
				}
				else
				{
					H = false;
				}
			}
			get
			{
				LO labelLayoutTranslator = C;
				if (labelLayoutTranslator is Vd)
				{
					// Node labels count only when both h and s are set on the translator.
					if (((Vd) labelLayoutTranslator).h)
					{
						return ((Vd) labelLayoutTranslator).s;
					}
					else
					{
						return false;
					}
				}
				else if (nodeLabels)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				else
				{
					return false;
				}
			}
		}


		public virtual bool b
		{
			get
			{
				// Always false. Setting it has no effect.
				return false;
			}
			set
			{
			}
		}

		public virtual bool A
		{
			get
			{
				return optionA;
			}
			set
			{
				optionA = value;
			}
		}

		public virtual bool R
		{
			get
			{
				return optionR;
			}
			set
			{
				optionR = value;
			}
		}


		public override bool RO(RW graph)
		{
			return true;
		}

		private void K(RW g, Rb nodeMap, Yz edgeMap)
		{
			Yx incEdges = g.yT(IncrementalEdgesKey);
			if (incEdges != null)
			{
				Rq incrEdges = g.fp();
				while (incrEdges.h)
				{
					Yh edge = incrEdges.S;
					edgeMap.V(edge, incEdges.V(edge));
					incrEdges.G();
				}
			}
			Yx incNodes = g.yT(IncrementalNodesKey);
			if (incNodes != null)
			{
				RR incrNodes = g.fu();
				while (incrNodes.h)
				{
					RL node = incrNodes.d;
					nodeMap.V(node, incNodes.V(node));
					incrNodes.G();
				}
			}
		}

		private int layoutStyle;

		private bool optionR;

		private bool optionX;

		private int nodeModel;

		private bool reservedOption;

		private bool optionK;

		private bool nodeLabels;

		private bool edgeLabels;

		private LO labelTranslator;

		private Yqi edgeLayoutDescriptor;

		private int gridSize = 25;

		private bool optionA = true;

		private bool optionP = true;

		private bool optionV = true;

		private static readonly object IncrementalNodesKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_NODES_DPKEY";
		private static readonly object IncrementalEdgesKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_EDGES_DPKEY";

		/// <summary>
		/// Data provider key for the edge layout descriptors of the edges. </summary>
		public static readonly object bkj = "y.layout.orthogonal.OrthogonalLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";

		internal sealed class FPG:Yqj
		{
			public override void RG(RW graph)
			{
				// The node is taken before the base layout runs. Afterwards every node is shifted
				// by the negated values graph.l and graph.Q give for it.
				RL n = ER.yA(graph);
				base.RG(graph);
				double d = - graph.l(n);
				double e = - graph.Q(n);
				Lp.d(graph, graph.fu(), d, e);
			}
		}
	}

}
