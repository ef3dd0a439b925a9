using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	public partial class DMD : Oq
	{
		internal static int[] TP;
		private IComparer comparator;
		private int layoutStyle;
		private int alignmentMode;
		private bool defaultMode;
		private bool nodeLabeling;
		private bool edgeLabeling;
		private DPz.Nrr orientation;
		private sbyte policy;
		private double nodeDistance;
		private double layerDistance;
		private double spacingRatio;
		private double alignment;
		private bool policyOption;
		/// <summary>
		/// Policy 5 with policyOption true, alignment 0.5 and spacing ratio 0.3 are exactly the
		/// values NeedsGeneralLayout treats as neutral; t starts as the inverse of defaultMode, the
		/// same rule DefaultMode's setter keeps.
		/// </summary>
		public DMD() : base()
		{
			comparator = new Dqe();
			orientation = DPz.Nrr.T;
			defaultMode = true;
			policy = 5;
			t = !defaultMode;
			policyOption = true;
			nodeDistance = 20;
			layerDistance = 40;
			spacingRatio = 0.3;
			alignment = 0.5;
			Rn rn = q;
			if (rn is OT)
			{
				((OT)rn).M = false;
			}
			// DMD's own bool H hides Oq's H, so the cast is needed to reach the base member, which
			// receives a jK with T turned off.
			jK noSpacing = new jK();
			noSpacing.T = false;
			((Oq)this).H = noSpacing;
		}
		public virtual bool p
		{
			get
			{
				return policyOption;
			}
			set
			{
				policyOption = value;
			}
		}

		public virtual Dsv a
		{
			get
			{
				return (Dsv)policy;
			}
			set
			{
				// Only 0 through 5 are stored; any other value, such as 6 or -1, throws
				// ArgumentException and leaves policy as it was.
				switch ((sbyte)value)
				{
					case 0:
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
						policy = (sbyte)value;
						break;
					default:
						throw new System.ArgumentException("Invalid policy: " + (sbyte)value);
				}
			}
		}

		/// <summary>
		/// Returns 3 when alignment mode A is 0, and 1 otherwise; 3 is the value NOL.c resolves
		/// automatically.
		/// </summary>
		private sbyte ComputeSidePolicy()
		{
			if (A == 0)
			{
				return 3;
			}
			return 1;
		}

		public virtual bool DefaultMode
		{
			get
			{
				return defaultMode;
			}
			set
			{
				defaultMode = value;
				t = !value;
			}
		}

		public override void eh(KX graph)
		{
			// eA must accept the graph before either layout path runs; if it does not,
			// InvalidGraphStructureException is thrown.
			if (!eA(graph))
			{
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			else
			{
				if (NeedsGeneralLayout(graph))
				{
					B(graph);
				}
				else
				{
					I(graph);
					new RC().Ok(graph);
				}
			}
		}

		/// <summary>
		/// Returns false only for orientation T with both labeling flags off, D(graph) false,
		/// alignment exactly 0.5, spacing ratio 0.3 or alignment mode other than 1, policy 5 and
		/// policyOption true; any other combination, including every policy from 0 to 4, returns
		/// true.
		/// </summary>
		private bool NeedsGeneralLayout(KX graph)
		{
			if (orientation == DPz.Nrr.T)
			{
				if (nodeLabeling)
				{
					return true;
				}
				if (edgeLabeling)
				{
					return true;
				}
				if (D(graph))
				{
					return true;
				}
				// Exact double comparison, so even 0.5000001 counts as changed.
				if (alignment != 0.5)
				{
					return true;
				}
				if (alignmentMode == 1 && spacingRatio != 0.3)
				{
					return true;
				}
				if (policy == 3)
				{
					return true;
				}
				if (policy == 1)
				{
					return true;
				}
				if (policy == 2)
				{
					return true;
				}
				if (policy == 0)
				{
					return true;
				}
				// From here policy can only be 4 or 5, so policy 5 reaches the final false only
				// while policyOption is true.
				if (policy == 5 && !policyOption)
				{
					return true;
				}
				return policy == 4;
			}
			return true;
		}

		/// <summary>
		/// True only when edge labeling is on, a provider is registered under jG.h, and its value
		/// for the edge is a non-empty jC array; a null value gives false.
		/// </summary>
		private bool HasEntries(Dz edge, Graph graph)
		{
			Db haba = graph.Od(jG.h);
			if (H && haba != null)
			{
				jC[] p = (jC[])(haba.u(edge));
				if (p != null)
				{
					return p.Length > 0;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// D above 1 gives false and D of 0 gives true; otherwise the answer is measured against m,
		/// a per-parent value cached in portMap.
		/// </summary>
		private bool NeedsGeneralPlacement(eP node, KP portMap)
		{
			if (node.D > 1)
			{
				return false;
			}
			if (node.D == 0)
			{
				// root
				return true;
			}
			eP parent = node.H.c;
			int m = 0;
			// On a cache hit, m is read back from portMap. On a miss, m is built from the parent's
			// children: a child whose CountLeafChildren exceeds the running m sets m to that
			// child's e. The result is then stored for the parent, so later siblings reuse it.
			if (portMap.OV(parent))
			{
				m = eC.X((System.IConvertible)(System.Nullable<int>)portMap.Ox(parent));
			}
			else
			{
				eR it4 = parent.De();
				while (it4.L)
				{
					eP cn = it4.A;
					if (CountLeafChildren(cn) > m)
					{
						m = cn.e;
					}
					it4.h();
				}
				portMap.N(parent, m);
			}
			// Integer division: with m of 5 the bound is 2, so an e of 3 or more gives true, and
			// with m of 0 any positive e does.
			return node.e > m / 2;
		}

		/// <summary>
		/// Counts the children reached through De, but returns -1 as soon as any of them has e
		/// above 0; a node with no children gives 0.
		/// </summary>
		private int CountLeafChildren(eP root)
		{
			int m = 0;
			eR nit = root.De();
			while (nit.L)
			{
				m++;
				eP n = nit.A;
				if (n.e > 0)
				{
					return - 1;
				}
				nit.h();
			}
			return m;
		}

		public virtual IComparer L
		{
			get
			{
				return comparator;
			}
			set
			{
				comparator = value;
			}
		}

		public virtual Dsw E
		{
			get
			{
				return (Dsw)layoutStyle;
			}
			set
			{
				layoutStyle = (int)value;
			}
		}

		public virtual Dsy A
		{
			get
			{
				return (Dsy)alignmentMode;
			}
			set
			{
				alignmentMode = (int)value;
			}
		}

		public virtual double NodeDistance
		{
			get
			{
				return nodeDistance;
			}
			set
			{
				nodeDistance = value;
			}
		}

		public virtual double LayerDistance
		{
			get
			{
				return layerDistance;
			}
			set
			{
				layerDistance = value;
			}
		}

		public virtual bool O
		{
			get
			{
				return nodeLabeling;
			}
			set
			{
				nodeLabeling = value;
				// Both labeling setters go through UpdateLabelTranslator, so the base translator
				// and Oq's O flag always follow the current pair of flags.
				UpdateLabelTranslator();
			}
		}

		public virtual bool H
		{
			get
			{
				return edgeLabeling;
			}
			set
			{
				edgeLabeling = value;
				UpdateLabelTranslator();
			}
		}

		private void UpdateLabelTranslator()
		{
			// Each call with labeling on installs a fresh Cs in Oq's p, which DMD's bool p hides,
			// and reads it back; if the getter returns anything else, InvalidOperationException is
			// thrown.
			if (edgeLabeling || nodeLabeling)
			{
				((Oq)this).p = (Rn)new Cs();
				Rn g = ((Oq)this).p;
				if (!(g is Cs))
				{
					throw new InvalidOperationException("No LabelLayoutTranslator registered");
				}
				Cs p = (Cs)(object)g;
				p.y = edgeLabeling;
				// P is set from y as just assigned, so it follows edge labeling too.
				p.P = p.y;
				p.R = nodeLabeling;
				((Oq)this).O = true;
			}
			else
			{
				((Oq)this).O = false;
			}
		}

		public virtual double SpacingRatio
		{
			get
			{
				return spacingRatio;
			}
			set
			{
				spacingRatio = value;
			}
		}

		public virtual double F
		{
			get
			{
				return alignment;
			}
			set
			{
				alignment = value;
			}
		}

		public virtual DPz.Nrr LayoutOrientation
		{
			get
			{
				return orientation;
			}
			set
			{
				orientation = value;
			}
		}


		// ------------------------------------------------
		// INNER CLASS FOR LABEL HANDLING
		// ------------------------------------------------

		private sealed class NPz : aC
		{
			private readonly DMD owner;
			internal NPz(DMD owner) : base()
			{
				this.owner = owner;
			}

			/// <summary>
			/// Calls the base first; with edge labeling on, ns is then passed to the H of a Dqu
			/// built for the node and big, with 0, spacing (2) and H(), before it is returned.
			/// </summary>
			protected internal override aC.KM fm(eP node)
			{
				aC.KM ns = base.fm(node);
				if (owner.edgeLabeling)
				{
					Dqu sub = new Dqu(node, big);
					sub.H(ns, (sbyte)0, spacing, H());
				}
				return ns;
			}

			protected override aC.KM fu(eP node)
			{
				// With edge labeling on, base.e is false for the whole base.fu call and then set
				// to true, whatever it was before; if base.fu throws, it stays false.
				if (owner.edgeLabeling)
				{
					base.e = false;
					aC.KM ns = base.fu(node);
					base.e = true;
					return ns;
				}
				else
				{
					return base.fu(node);
				}
			}

			private double spacing = 2;
		}

		// -------------------------------------------------
		// INNER CLASS FOR PATH ADAPTION
		// -------------------------------------------------

		private sealed class NOL : aO
		{
			/// <summary>
			/// The in-edge policy is 1 or 2 for a side, 3 for automatic, and anything else for
			/// centered; the out-edge policy is 0 for a single point, 3 for alternating, 2 for a
			/// reversed fan, and anything else for a fan.
			/// </summary>
			private readonly sbyte inEdgePolicy;
			private readonly sbyte outEdgePolicy;
			internal NOL(sbyte inEdgePolicy, sbyte outEdgePolicy)
			{
				this.inEdgePolicy = inEdgePolicy;
				this.outEdgePolicy = outEdgePolicy;
			}

			/// <summary>
			/// Takes orientation from the aC.bhv provider when its value is a DPz, and T otherwise.
			/// It builds a DqR from that orientation and graph.Oh(node), then places the in-edge
			/// point when D is positive and the out-edge points when e is positive.
			/// </summary>
			public void Sm(KX graph, eP node)
			{
				Db hid = graph.Od(aC.bhv);
				av hd = (av)hid.u(node);
				DPz.Nrr dir = DPz.Nrr.T;
				if (hd is DPz)
				{
					dir = ((DPz)hd).x;
				}
				DqR loc = new DqR(dir.P(), graph.Oh(node));
				if (node.D > 0)
				{
					c(node, graph, loc);
				}
				if (node.e > 0)
				{
					J(node, graph, loc);
				}
			}

			// edges are incoming
			protected void c(eP node, KX graph, DqR loc)
			{
				Dz ptoedge = node.H;
				sbyte policy = inEdgePolicy;
				// Automatic policy comes from the node's position among its source's out-edges,
				// because side flips once per edge passed: the 1st, 3rd and 5th children get 1 and
				// the 2nd and 4th get 2. If the node is never found, the parity of the full count
				// decides.
				switch (3 == policy)
				{
					// equals AUTO
					case true:
						eP source = ptoedge.c;
						bool side = true;
						// preset to left/up
						eD outit = source.I();
						// is it first or last child/out-edge of his source

						while (outit.L)
						{
							Dz outedge = outit.h;
							if (outedge.J == node)
							{
								break;
							}
							// no, this out edge doesn't go to our node
							side = !side;
							((Df)outit).h();
						}
						if (side)
						{
							policy = 1;
						}
						else
						{
							policy = 2;
						}
						break;
				}
				sbyte nikePolicy = policy;
				// Policy 1 passes a DR of +k/2 on the first axis to graph.B, and policy 2 passes
				// -k/2; every other value, 0 included, uses -g/2 on the second axis.
				switch (nikePolicy)
				{
					case 1:
					{
						graph.B(ptoedge, new DR(loc.k() * 0.5, 0));
						break;
					}

					case 2:
					{
						graph.B(ptoedge, new DR(-1 * loc.k() * 0.5, 0));
						break;
					}

					default:
					{
						graph.B(ptoedge, new DR(0, -1 * loc.g() * 0.5));
						break;
					}
				}
			}

			// edges are outgoing
			protected void J(eP node, KX graph, DqR loc)
			{
				// Policy 0 gives every out-edge the same point, (0, g/2).
				if (outEdgePolicy == 0)
				{
					// single point
					DR pnt = new DR(0, loc.g() * 0.5);
					eD outit = node.I();
					while (outit.L)
					{
						graph.g(outit.h, pnt);
						((Df)outit).h();
					}
					return;
				}
				// other options has been selected, do a real shift
				int outcount = node.e;
				double maxw = loc.k();
				double minw = -1 * maxw * 0.5;
				double maxw2 = maxw * 0.5;
				// Width k is split into outcount + 1 gaps, so no point lands on an end: with k of
				// 40 and 3 edges, delta is 10, and the fan yields -10, 0 and 10.
				double delta = maxw / (outcount + 1);
				double y = loc.g() * 0.5;
				if (3 == outEdgePolicy)
				{
					// alternate between both ends towards the middle
					int i = 0;
					eD outit1 = node.I();
					while (outit1.L)
					{
						// Even i counts in from the low end and odd i from the high end, using
						// integer division; with k of 40 and 3 edges this gives -10, 10, then 0.
						if (i % 2 == 0)
						{
							graph.g(outit1.h, new DR(minw + (i / 2 + 1) * delta, y));
						}
						else
						{
							graph.g(outit1.h, new DR(maxw2 - ((i + 1) / 2) * delta, y));
						}
						i++;
						((Df)outit1).h();
					}
					return;
				}
				// Negating the start and the step makes the fan run downward from +k/2, giving 10,
				// 0 and -10 for that same case.
				if (2 == outEdgePolicy)
				{
					// rotate
					minw = minw * -1;
					delta = delta * -1;
				}
				// fan
				int j = 1;
				eD outit2 = node.I();
				while (outit2.L)
				{
					graph.g(outit2.h, new DR(minw + j * delta, y));
					j++;
					((Df)outit2).h();
				}
			}
		}
	}
}
