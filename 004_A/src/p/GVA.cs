/*
 * Holds layout settings for an Xh subclass and checks them as they are set: node model and layout
 * style each accept 0 to 6, grid size must be at least 1, and the spacing object is created on
 * first read through the overridable CreateSpacing. The two label flags, read through J and a, are
 * kept in step with the translator stored in the base member s. Setting the node model to 0 or 1
 * also sets the layout style g. The nested jPP runs its base layout and then shifts every node by
 * an offset taken from one reference node.
 */
namespace p
{
	using System;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	public class GVA:Xh
	{
		private int layoutStyle;
		private int gridSize;
		private bool optionP;
		private bool optionO;
		private bool optionG;
		private bool optionC;
		private bool optionR;
		private int nodeModel;
		private bool extraOption;
		private bool optionU;
		private bool edgeLabelingEnabled;
		private bool labelPreferenceEnabled;
		private uy labelTranslator;
		private GVn spacing;
		public virtual int b
		{
			get
			{
				return nodeModel;
			}
			set
			{
				// Values 2 to 6 are stored without touching g, but 0 and 1 also overwrite the
				// layout style, so setting b after g replaces the style chosen for g.
				if(value < 0 || value > 6)
				{
					throw new ArgumentException(yu.R<object, object>("Illegal value for node model: ", (object) value, 'Ϣ', 978));
				}
				if(value == 0)
				{
					g = GVP.b;
				}
				else if(value == 1)
				{
					g = GVP.n;
				}
				nodeModel = value;
			}
		}
		protected virtual GVn CreateSpacing()
		{
			return new GVn();
		}
		/// <summary>
		/// Null is rejected on set, so the getter can only return null if CreateSpacing does.
		/// </summary>
		public virtual GVn B
		{
			get
			{
				if(spacing == null)
				{
					spacing = CreateSpacing();
				}
				return spacing;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException();
				}
				spacing = value;
			}
		}
		public virtual bool J
		{
			get
			{
				// When s holds an hR the answer is its U flag; otherwise a stored true is reported
				// as an error instead of being returned, and false is returned.
				uy translator = ((Xh) this).s;
				if(translator is hR)
				{
					return ((hR) translator).U;
				}
				if(labelPreferenceEnabled)
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set
			{
				labelPreferenceEnabled = value;
				// Running the a setter again with the unchanged edge flag reinstalls the
				// translator and pushes the new preference to its U flag, or clears x when both
				// flags are off.
				a = edgeLabelingEnabled;
			}
		}
		public virtual bool a
		{
			get
			{
				uy translator = ((Xh) this).s;
				if(translator is hR)
				{
					if(!((hR) translator).M)
					{
						return false;
					}
					// Edge labeling reads as on only when both M and R are set on the translator.
					return ((hR) translator).R;
				}
				if(edgeLabelingEnabled)
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			set
			{
				edgeLabelingEnabled = value;
				// Either flag turns on x; the translator is installed from labelTranslator before
				// its flags are written, so the object configured is the one later read back
				// through s.
				if(edgeLabelingEnabled || labelPreferenceEnabled)
				{
					((Xh) this).s = labelTranslator;
					uy translator = ((Xh) this).s;
					if(translator is hR)
					{
						((hR) translator).M = edgeLabelingEnabled;
						((hR) translator).R = edgeLabelingEnabled;
						((hR) translator).U = labelPreferenceEnabled;
					}
					((Xh) this).x = true;
				}
				else
				{
					((Xh) this).x = false;
				}
			}
		}
		public virtual bool G
		{
			get
			{
				return optionG;
			}
			set
			{
				optionG = value;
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
		public virtual bool O
		{
			get
			{
				return optionO;
			}
			set
			{
				optionO = value;
			}
		}
		public virtual bool U
		{
			get
			{
				return optionU;
			}
			set
			{
				optionU = value;
			}
		}
		public virtual int k
		{
			get
			{
				return gridSize;
			}
			set
			{
				if(value < 1)
				{
					throw new ArgumentException(yu.R<object, object>("Illegal value for grid size: ", (object) value, 'Ϝ', 1004));
				}
				gridSize = value;
			}
		}
		public virtual GVP g
		{
			get
			{
				return (GVP) layoutStyle;
			}
			set
			{
				int style = (int) value;
				// The enum value is range-checked as an int, so any GVP outside 0 to 6 is
				// rejected, and the getter casts the stored int back.
				if(style < 0 || style > 6)
				{
					throw new ArgumentException(yu.R<object, object>("Illegal value for layout style: ", (object) style, 'ά', 924));
				}
				layoutStyle = style;
			}
		}
		public virtual bool M
		{
			// M always reads false and its setter discards the value.
			get
			{
				return false;
			}
			set
			{
			}
		}
		public virtual bool P
		{
			get
			{
				return optionP;
			}
			set
			{
				optionP = value;
			}
		}
		public virtual bool C
		{
			get
			{
				return optionC;
			}
			set
			{
				optionC = value;
			}
		}
		public override bool qW(WO graph)
		{
			return true;
		}
		/// <summary>
		/// Copies per-edge and per-node boolean hints from the providers registered under the two
		/// incremental keys into the given marks; a key with no provider leaves its marks
		/// unchanged.
		/// </summary>
		private void CopyIncrementalHints(WO graph, WQ nodeMarks, WV edgeMarks)
		{
			Gt edgeHints = graph.lm(IncrementalEdgesKey);
			if(edgeHints != null)
			{
				for(WG edges = graph.Ue(); ((GA) edges).e; edges.V())
				{
					GZ edge = edges.e;
					edgeMarks.Y(edge, edgeHints.z(edge));
				}
			}
			Gt nodeHints = graph.lm(IncrementalNodesKey);
			if(nodeHints != null)
			{
				for(Wu nodes = graph.Ug(); nodes.e; nodes.V())
				{
					Wc node = nodes.h;
					nodeMarks.Y(node, nodeHints.z(node));
				}
			}
		}
		private static readonly object IncrementalNodesKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_NODES_DPKEY";
		private static readonly object IncrementalEdgesKey = "y.layout.orthogonal.OrthogonalLayouter.INCREMENTAL_EDGES_DPKEY";
		public static readonly object S = "y.layout.orthogonal.OrthogonalLayouter.EDGE_LAYOUT_DESCRIPTOR_DPKEY";
		internal sealed class jPP:GVy
		{
			public override void qV(WO graph)
			{
				// The reference node is picked before the base layout runs, but its E and v values
				// are read afterwards, so the shift uses its position after the layout.
				Wc referenceNode = PM.I((Graph) graph);
				base.qV(graph);
				double dx = -graph.E(referenceNode);
				double dy = -graph.v(referenceNode);
				Qk.w(graph, graph.Ug(), dx, dy);
			}
			public jPP()
			{
			}
		}
	}
}
