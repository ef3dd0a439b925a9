/*
 * Keeps lookup tables linking a graph's nodes, edges and labels to data objects and per-element
 * info records. The constructor scans a graph once, reads each element's data from graph data
 * providers keyed by GGt constants, indexes elements by that data and registers info for every
 * node, edge and label. Elements created later on the graph set by k can be tagged with data,
 * which links them back to the element that originally carried that data. GGO builds on this to
 * create sized nodes and edges and to copy labels from an original node to a new one.
 */
using System;

namespace p
{
	public class GGy : GWf
	{
		/// <summary>
		/// The graph argument is only read here. N, n and o use the graph field, which stays null
		/// until k sets it.
		/// </summary>
		internal GGy(WO graph, GGt owner)
		{
			this.owner = owner;
			dataMap = new uV();
			nodeInfos = ud.R();
			nodeLabelInfos = new uV();
			nodesByData = new uV();
			linkedNodes = new uV();
			linkedEdges = new uV();
			fZ tracker = new fZ(graph);
			Gt nodeData = graph.lm(GGt.bww);
			Gt nodeLabelData = graph.lm(GGt.bwy);
			// The extra-data provider may be missing and is null-checked. The label data provider
			// is not, and it is dereferenced for every label.
			Gt nodeExtraData = graph.lm(GGt.a);
			Wu nodeCursor = graph.Ug();
			while (nodeCursor.e)
			{
				Wc node = nodeCursor.h;
				object data = nodeData.g(node);
				nodesByData.S(data, node);
				object extra = nodeExtraData == null ? null : nodeExtraData.g(node);
				iN(node, new GGt.jUj(node, data, tracker.I(node), extra, this));
				Qn[] labels = graph.lN((object) node);
				for (int i = 0; i < labels.Length; i++)
				{
					iN(labels[i], new GGt.jPQ(labels[i], nodeLabelData.g(labels[i])));
				}
				nodeCursor.V();
			}
			// Called once, after every node has been queried through the tracker.
			tracker.P();

			edgeInfos = ud.Q();
			edgeLabelInfos = new uV();
			edgesByData = new uV();
			Gt edgeExtraData = graph.lm(GGt.bwx);
			Gt edgeData = graph.lm(GGt.N);
			WG edgeCursor = graph.Ue();
			while (((GA) edgeCursor).e)
			{
				GZ edge = edgeCursor.e;
				object data = edgeData.g(edge);
				edgesByData.S(data, edge);
				// Each edge is registered with a zero sbyte flag and its extra data.
				iN(edge, new GGt.jPZ(edge, edgeExtraData.g(edge), (sbyte) 0, this));
				iZ[] labels = graph.lJ(edge);
				for (int i = 0; i < labels.Length; i++)
				{
					iN(labels[i], new GGt.jUN(labels[i], edgeData.g(labels[i])));
				}
				edgeCursor.V();
			}
		}

		/// <summary>
		/// Data is recorded only when it is not null; a null data leaves the new edge untagged.
		/// </summary>
		public virtual GZ n(Wc source, Wc target, object data)
		{
			GZ edge = N.v(source, target);
			if (data != null)
			{
				iV(edge, data);
			}
			return edge;
		}

		public virtual Wc o(object data)
		{
			Wc node = N.L();
			if (data != null)
			{
				iV(node, data);
			}
			return node;
		}

		/// <summary>
		/// Grows the label array by one, with the new label last. When node.t is not a uk, the call
		/// does nothing.
		/// </summary>
		public virtual void w(Qn label, Wc node)
		{
			if (node.t is uk)
			{
				Qn[] labels = ((uk) node.t).lb(node);
				Qn[] extended = new Qn[labels.Length + 1];
				GeP.F<Array, Array>(labels, 0, extended, 0, labels.Length, 746, 747);
				extended[labels.Length] = label;
				((uk) node.t).U(node, extended);
			}
		}

		public virtual void c(iZ label, GZ edge)
		{
			if (edge.t is uk)
			{
				iZ[] labels = ((uk) edge.t).lb(edge);
				iZ[] extended = new iZ[labels.Length + 1];
				GeP.F<Array, Array>(labels, 0, extended, 0, labels.Length, 618, 619);
				extended[labels.Length] = label;
				((uk) edge.t).U(edge, extended);
			}
		}

		public virtual bool B(Qn label, Wc node)
		{
			bool anyRemoved = false;
			if (node.t is uk)
			{
				Qn[] labels = ((uk) node.t).lb(node);
				Gd remaining = new Gd();
				for (int i = 0; i < labels.Length; i++)
				{
					// Every label equal to the given one under this comparison is dropped, so
					// duplicates are all removed at once.
					if (!Gsy.jTf.G<object, object>(labels[i], label, 395, 504))
					{
						remaining.Add(labels[i]);
					}
					else
					{
						anyRemoved = true;
					}
				}
				Qn[] result = new Qn[remaining.w];
				int index = 0;
				for (GA cursor = remaining.S(); cursor.e; cursor.V())
				{
					result[index++] = (Qn) cursor.s;
				}
				((uk) node.t).U(node, result);
			}
			// True when at least one label was removed.
			return anyRemoved;
		}

		public virtual bool j(iZ label, GZ edge)
		{
			bool anyRemoved = false;
			if (edge.t is uk)
			{
				iZ[] labels = ((uk) edge.t).lb(edge);
				Gd remaining = new Gd();
				for (int i = 0; i < labels.Length; i++)
				{
					if (!Gsy.jTf.G<object, object>(labels[i], label, 212, 167))
					{
						remaining.Add(labels[i]);
					}
					else
					{
						anyRemoved = true;
					}
				}
				iZ[] result = new iZ[remaining.w];
				int index = 0;
				for (GA cursor = remaining.S(); cursor.e; cursor.V())
				{
					result[index++] = (iZ) cursor.s;
				}
				((uk) edge.t).U(edge, result);
			}
			return anyRemoved;
		}

		/// <summary>
		/// When A finds no original node for data, the next step depends on D(data). If D(data) is
		/// null, GGt.Mk ties the node registered for data by iY (via B) to the new node. Otherwise
		/// iV repeats with D(data) in place of data.
		/// </summary>
		internal virtual void iV(Wc node, object data)
		{
			dataMap.S(node, data);
			if (A(data) == null)
			{
				if (D(data) == null)
				{
					Wc linked = B(data);
					GGt.Mk(linked, node);
				}
				else
				{
					iV(node, D(data));
				}
			}
		}

		internal virtual void iV(GZ edge, object data)
		{
			dataMap.S(edge, data);
			if (x(data) == null)
			{
				if (D(data) == null)
				{
					GZ linked = R(data);
					GGt.Mk(linked, edge);
				}
				else
				{
					iV(edge, D(data));
				}
			}
		}

		internal virtual object D(object element)
		{
			return dataMap.lf(element);
		}

		/// <summary>
		/// Null until k has been called.
		/// </summary>
		public virtual WO N
		{
			get { return graph; }
		}

		public virtual GGt G
		{
			get { return owner; }
		}

		internal virtual void k(WO graph)
		{
			this.graph = graph;
		}

		internal virtual void iY(Wc node, object data)
		{
			linkedNodes.S(data, node);
		}

		internal virtual void iY(GZ edge, object data)
		{
			linkedEdges.S(data, edge);
		}

		public virtual Wc B(object data)
		{
			return (Wc) linkedNodes.lf(data);
		}

		public virtual GZ R(object data)
		{
			return (GZ) linkedEdges.lf(data);
		}

		internal virtual object E(Wc node)
		{
			if (node == null) return null;
			GWk info = bV(node);
			return info.O;
		}

		public virtual Wc A(object data)
		{
			if (data == null) return null;
			return (Wc) nodesByData.lf(data);
		}

		public virtual GZ x(object data)
		{
			if (data == null) return null;
			return (GZ) edgesByData.lf(data);
		}

		public virtual GWc bb(iZ label)
		{
			return edgeLabelInfos != null ? (GWc) edgeLabelInfos.lf(label) : null;
		}

		public virtual GGZ bW(Qn label)
		{
			return nodeLabelInfos != null ? (GGZ) nodeLabelInfos.lf(label) : null;
		}

		internal virtual void iN(Qn label, GGZ info)
		{
			if (nodeLabelInfos != null) nodeLabelInfos.S(label, info);
		}

		internal virtual void iN(iZ label, GWc info)
		{
			if (edgeLabelInfos != null) edgeLabelInfos.S(label, info);
		}

		internal virtual void iN(GZ edge, GWQ info)
		{
			if (edgeInfos != null) edgeInfos.V(edge, info);
		}

		internal virtual void iN(Wc node, GWk info)
		{
			if (nodeInfos != null)
			{
				nodeInfos.V(node, info);
			}
		}

		public virtual GWk bV(Wc node)
		{
			if (nodeInfos != null)
			{
				return (GWk) nodeInfos.g(node);
			}
			return null;
		}

		public virtual GWQ bY(GZ edge)
		{
			if (edgeInfos != null)
			{
				return (GWQ) edgeInfos.g(edge);
			}
			return null;
		}

		private WV edgeInfos;
		private WQ nodeInfos;
		private uV nodeLabelInfos;
		private uV edgeLabelInfos;
		private uV nodesByData;
		private uV linkedNodes;
		private uV linkedEdges;
		private uV edgesByData;
		private WO graph;
		private uV dataMap;
		private GGt owner;
	}

	/// <summary>
	/// Factory for nodes and edges built on a GGy structure. Node sizes come from u, and original
	/// labels are copied over by E.
	/// </summary>
	public class GGO : GGR
	{
		public virtual GZ Y(GGy structure, Wc source, Wc target, object data, bool forward)
		{
			// forward chooses the direction. The original edge is found by data through x before
			// GGt.XV pairs it with the new edge.
			GZ edge = forward ? structure.n(source, target, data) : structure.n(target, source, data);
			GZ original = structure.x(data);
			GGt.XV(original, edge, structure);
			return edge;
		}

		/// <summary>
		/// The node gets no data of its own, a kind-4 size, and copies of the labels of the node
		/// originally carrying data, with resizing.
		/// </summary>
		public virtual Wc Xb(GGy structure, Gd items, object data)
		{
			Wc node = structure.o(null);
			structure.N.k(node, u(structure, data, 4));
			Wc original = structure.A(data);
			E(original, node, structure, true);
			return node;
		}

		public virtual Wc ib(GGy structure, object data)
		{
			Wc node = structure.o(null);
			structure.N.k(node, u(structure, data, 3));
			return node;
		}

		public virtual Wc iW(GGy structure, object data)
		{
			Wc node = structure.o(data);
			structure.N.k(node, u(structure, data, 2));
			Wc original = structure.A(data);
			E(original, node, structure, true);
			return node;
		}

		/// <summary>
		/// Prefers an edge registered by iY for data and falls back to the scanned edge with that
		/// data. When original.s is target, the new edge runs source to target; otherwise the
		/// endpoints are swapped.
		/// </summary>
		public virtual GZ N(GGy structure, Wc source, Wc target, object data, object hint)
		{
			GZ original = structure.R(data);
			if (original == null)
			{
				original = structure.x(data);
			}
			GZ edge = original.s == target ? structure.n(source, target, data) : structure.n(target, source, data);
			GGt.XV(original, edge, structure);
			return edge;
		}

		/// <summary>
		/// All three kinds use 40 by 30. Only kinds other than 2, 3 and 4 get 30 by 30.
		/// </summary>
		private static readonly Gj MergedNodeSize = new Gj(40, 30);
		private static readonly Gj EmptyNodeSize = new Gj(40, 30);
		private static readonly Gj DataNodeSize = new Gj(40, 30);
		private static readonly Wb LabelInsets = new Wb(5, 5, 5, 5);

		protected virtual Gj u(GGy structure, object data, sbyte kind)
		{
			return kind == 4 ? MergedNodeSize : (kind == 3 ? EmptyNodeSize : (kind == 2 ? DataNodeSize : new Gj(30, 30)));
		}

		/// <summary>
		/// Returns early when source has no labels, whether the array is null or empty.
		/// </summary>
		internal static void E(Wc source, Wc target, GGy structure, bool resize)
		{
			Qn[] labels = ((WO) source.t).lN((object) source);
			if (labels == null)
			{
				return;
			}
			if (labels.Length == 0)
			{
				return;
			}
			if (resize)
			{
				double width = 0;
				double height = 0;
				for (int i = 0; i < labels.Length; i++)
				{
					Gn model = labels[i].C;
					height = Gfs.jWK.w(height, model.l, 201, 201);
					// Width is the widest label. With all insets at 5, 10 is added to each
					// dimension before the value is passed to Gfs.jWK.w with the target's current
					// size. For example, widths 20 and 50 give 60.
					width = Math.Max(width, ((Gj) model).B);
				}
				WO graph = (WO) target.t;
				Gj size = graph.D(target);
				graph.h(target, Gfs.jWK.w(size.db, width + LabelInsets.n + LabelInsets.o, 598, 598), Gfs.jWK.w(size.dc, height + LabelInsets.q + LabelInsets.d, 709, 709));
			}
			uh layout = ((WO) target.t).lV(target);
			for (int i = 0; i < labels.Length; i++)
			{
				Qn copy = h(labels[i], target, structure);
				Wl position = labels[i].k;
				// Repositions the original label's k value against the target's layout. The copy's
				// N then derives the parameter stored in the copy's R.
				position.G(layout.s + layout.J*0.5, layout.W + layout.w*0.5);
				object parameter = copy.N.lU(position, layout);
				copy.R = parameter;
			}
		}

		internal static Qn h(Qn label, Wc node, GGy structure)
		{
			ZW copy = new ZW();
			copy.k = label.k;
			copy.R = label.R;
			copy.N = label.N;
			GGZ info = structure.bW(label);
			if (info != null)
			{
				// The copy gets info only when the original label had some registered.
				structure.iN((Qn) copy, new GGt.jPQ((Qn) copy, info));
			}
			// Adds the copy to the node through w, which has no effect unless node.t is a uk.
			structure.w(copy, node);
			return copy;
		}
	}
}
