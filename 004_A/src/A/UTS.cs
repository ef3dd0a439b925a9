/*
 * Models single elements that sit beside a node at an edge's attachment coordinate, with their
 * extents on each side of that coordinate, plus a per-node index of those attachment coordinates.
 * YTS gathers the qualifying incoming and outgoing coordinates of a node and maps each edge to its
 * UTS anchor. S(OTS) reports whether an OTS placed at that anchor would come within 10 units of a
 * neighbouring coordinate. OTS.S() then writes the element's final location relative to the anchor
 * node's bounds, using the minor coordinate set beforehand through S(double).
 */
using System;

namespace A
{
	internal class OTS
	{
		private readonly double width;
		private readonly double leading;
		private readonly double trailing;
		private readonly ZDE node;
		private readonly OTS.UTS anchor;
		private readonly FZE graph;
		private readonly double coord;
		private double minorCoord;

		/// <summary>
		/// Leading and trailing are the element's reach before and after the anchor coordinate
		/// along the major axis, and K is its size across it.
		/// </summary>
		internal OTS(ZDE node, bool flipped, OTS.UTS anchor, double coord, FZE graph)
		{
			this.node = node;
			this.anchor = anchor;
			this.graph = graph;
			this.coord = coord;
			width = node.K;
			AHE info = node.Q;
			// A centered element spreads R evenly, half before and half after the anchor.
			if (info.RE)
			{
				double half = node.R / 2d;
				trailing = half;
				leading = half;
			}
			else if (info.TE ^ flipped)
			{
				trailing = node.R + WTS.S(node);
				leading = 0d;
			}
			else
			{
				trailing = 0d;
				leading = node.R + WTS.S(node);
			}
		}

		/// <summary>
		/// With leading space the element ends at the anchor. Otherwise it starts at anchor +
		/// trailing - R, which is the anchor itself unless WTS.S(node) adds a nonzero extra.
		/// </summary>
		public virtual void S()
		{
			RY bounds = graph.WC(anchor.P());
			double x;
			if (leading > 0d)
			{
				x = bounds.T + anchor.L() - leading;
			}
			else
			{
				x = bounds.T + anchor.L() + trailing - node.R;
			}
			// Subtracting half the width centres the element on the stored minor coordinate.
			this.R().F(x, bounds.R + minorCoord - this.T() * 0.5);
		}

		public virtual OTS.UTS L()
		{
			return anchor;
		}

		public virtual double P()
		{
			return coord;
		}

		public virtual ZDE R()
		{
			return node;
		}

		public virtual double K()
		{
			return minorCoord;
		}

		public virtual void S(double value)
		{
			minorCoord = value;
		}

		public virtual double T()
		{
			return width;
		}

		public virtual double I()
		{
			return leading + trailing;
		}

		public virtual double F()
		{
			return leading;
		}

		public virtual double V()
		{
			return trailing;
		}

		internal static OTS.YTS S(KSE node, GVE patterns, FZE graph)
		{
			return new OTS.YTS(node, patterns, graph);
		}

		/// <summary>
		/// A missing state or one with W set accepts either flag; otherwise J must equal the flag
		/// exactly.
		/// </summary>
		internal static bool S(RHE state, sbyte flag)
		{
			return state == null || state.W || (sbyte) state.J == flag;
		}

		/// <summary>
		/// Immutable record of one attachment: its node, its direction and its coordinate.
		/// </summary>
		internal class UTS
		{
			private readonly double coord;
			private readonly bool incoming;
			private readonly KSE node;

			internal UTS(KSE node, bool incoming, double coord)
			{
				this.node = node;
				this.incoming = incoming;
				this.coord = coord;
			}

			public virtual KSE P()
			{
				return node;
			}

			public virtual bool S()
			{
				return incoming;
			}

			public virtual double L()
			{
				return coord;
			}
		}

		internal class YTS
		{
			private readonly KSE node;
			private double[] incomingCoords;
			private double[] outgoingCoords;
			private readonly XBE entries;

			internal YTS(KSE node, GVE patterns, FZE graph)
			{
				this.node = node;
				entries = TJC.R();
				HVE pattern = patterns.T(node);
				int outgoingCount = 0;
				// Sized for every outgoing edge plus every pattern cell, the most the two loops
				// below can add.
				double[] outgoing = new double[node.VE + pattern.W()];
				for (YBE it = node.JE(); it.O; it.G())
				{
					ABE edge = it.PE;
					RHE state = patterns.L(edge).J;
					if (OTS.S(state, 2))
					{
						double position = graph.DN(edge).T;
						entries.H(edge, new OTS.UTS(node, false, position));
						outgoing[outgoingCount++] = position;
					}
				}
				int incomingCount = 0;
				double[] incoming = new double[node.FE + pattern.W()];
				for (YBE it = node.DE(); it.O; it.G())
				{
					ABE edge = it.PE;
					RHE state = patterns.L(edge).O;
					if (OTS.S(state, 1))
					{
						double position = graph.JN(edge).T;
						entries.H(edge, new OTS.UTS(node, true, position));
						incoming[incomingCount++] = position;
					}
				}
				// Pattern cells add edges touching the node at either end. U sends an edge to the
				// outgoing list and H to the incoming list, and edges with neither are skipped.
				for (QEE cell = pattern.G; cell != null; cell = cell.T())
				{
					ABE edge = (ABE) cell.K;
					UVE edgePattern = patterns.L(edge);
					bool isSource = edge.O == node;
					if (!isSource && edge.G != node)
					{
						continue;
					}
					RHE state = isSource ? edgePattern.J : edgePattern.O;
					if (state == null)
					{
						continue;
					}
					double position = isSource ? graph.DN(edge).T : graph.JN(edge).T;
					if (state.U)
					{
						entries.H(edge, new OTS.UTS(node, false, position));
						outgoing[outgoingCount++] = position;
					}
					else if (state.H)
					{
						entries.H(edge, new OTS.UTS(node, true, position));
						incoming[incomingCount++] = position;
					}
				}
				// Trimmed to the counts actually used and passed to JVC.S, before the searches in
				// S(OTS) look values up.
				outgoingCoords = new double[outgoingCount];
				Array.Copy(outgoing, 0, outgoingCoords, 0, outgoingCount);
				incomingCoords = new double[incomingCount];
				Array.Copy(incoming, 0, incomingCoords, 0, incomingCount);
				JVC.S(outgoingCoords);
				JVC.S(incomingCoords);
			}

			/// <returns>true if the placement would overlap a neighbouring coordinate
			/// </returns>
			public virtual bool S(OTS placement)
			{
				OTS.UTS anchor = placement.L();
				double[] coords = anchor.S() ? this.L() : this.S();
				int index = JVC.S(coords, anchor.L());
				// An anchor coordinate not found in the list counts as overlapping.
				if (index < 0)
				{
					return true;
				}
				// For example, with coordinates [0, 40, 80] and an anchor at 40 with leading 25
				// and trailing 35, 10 > 15 fails, but 70 < 75 holds, so S reports an overlap.
				if (index > 0 && coords[index - 1] + 10d > anchor.L() - placement.F())
				{
					return true;
				}
				if (index + 1 >= coords.Length)
				{
					return false;
				}
				return coords[index + 1] - 10d < anchor.L() + placement.V();
			}

			public virtual OTS.UTS S(ABE edge)
			{
				return (OTS.UTS) entries.Q(edge);
			}

			public virtual double[] S()
			{
				return outgoingCoords;
			}

			public virtual KSE P()
			{
				return node;
			}

			public virtual double[] L()
			{
				return incomingCoords;
			}
		}
	}
}
