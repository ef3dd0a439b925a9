using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// A <seealso cref="WCE"/> implementation that decorates another <seealso cref="WCE"/> and afterwards
	/// aligns the nodes of each row at their alignment points.
	/// <para>
	/// Alignment points are stored in a map with the special key <seealso cref="RS"/>
	/// that maps nodes to <seealso cref="T:System.Double"/>s, for instance by a <seealso cref="T:A.PO"/>.
	/// </para>
	/// </summary>
	/// <seealso cref="RS"/>
	public class NNE : WCE
	{
		/// <summary>
		/// A special key that specifies a <seealso cref="T:System.Double"/> alignment point relative to a node`s <b>center</b>.
		/// </summary>
		public static readonly object RS = "y.layout.hierarchic.AlignmentDrawer.NODE_ALIGNMENT_POINT_DPKEY";

		public virtual double KI{ set { decorated.KI = value; } }
		/// <summary>
		/// Specifies the desired minimal vertical distance between adjacent layers.
		/// </summary>
		public virtual double GR{ set { decorated.GR = value; } }
		public virtual double FI{ set { decorated.FI = value; } }
		public virtual double RI{ set { decorated.RI = value; } }
		public virtual IEE TI{ set { decorated.TI = value; } }
		private WCE decorated;

		/// <summary>
		/// Creates a new instance of this class.
		///
		/// </summary>
		/// <param name="delegatee">
		/// the <seealso cref="T:A.WCE"/> that places the rows before they are aligned.</param>
		public NNE (WCE delegatee)
		{
			if (delegatee == null)
			{
				throw new System.ArgumentNullException();
			}

			this.decorated = delegatee;
		}

		/// <summary>
		/// shift adds up how much earlier rows grew through alignment, so each later row is moved
		/// down by that total.
		/// </summary>
		protected virtual void NZ(FZE S, VSE[] P)
		{
			double shift = 0.0d;
			for (int row = 0; row < P.Length; row++)
			{
				double above = 0.0d;
				double below = 0.0d;
				double top = double.MaxValue;
				double bottom = double.MinValue;
				REE cursor = P[row].OS();
				cursor.BE();

				while (cursor.O)
				{
					KSE node = cursor.RE;
					FQE box = S.IC(node);
					top = System.Math.Min(top, box.K);
					bottom = System.Math.Max(bottom, box.K + box.V);
					// Alignment points are relative to the node center. above and below are the
					// furthest extents of the row's nodes above and below the common alignment
					// line.
					double point = NNE.S(node);
					above = System.Math.Max(above, box.V * 0.5d + point);
					below = System.Math.Max(below, box.V * 0.5d - point);
					cursor.G();
				}

				double height = above + below;
				// Example: top 0, above 15, shift 5 gives an alignment line at 20. A node with
				// point -5 is then placed at 25.
				double alignment = top + shift + above;
				cursor.BE();

				while (cursor.O)
				{
					KSE node = cursor.RE;
					double point = NNE.S(node);
					S.LN(node, S.YC(node), alignment - point);
					cursor.G();
				}

				// The growth is the aligned height minus the row's original span.
				shift += height - (bottom - top);
			}
		}

		private static double S(KSE S)
		{
			// Without the map, the point is 0, so nodes are aligned at their centers.
			OBE B = S.H.RE(NNE.RS);
			if (B == null)
			{
				return 0.0d;
			}
			return B.D(S);
		}

		/**
		* Lets the decorated instance place the rows and then aligns the nodes
		* of each row at their alignment points.
		* @param graph the graph to lay out
		* @param rows all rows as sequence of nodes
		* @param alignment passed on to the decorated instance
		*/

		public virtual void LI(FZE graph, VSE[] rows, OBE alignment)
		{
			// The decorated instance must place the rows first, because alignment reads the
			// resulting boxes.
			decorated.LI(graph, rows, alignment);
			NZ(graph, rows);
		}

		/**
		* Places the alignment point of each node at its top border,
		* i.e. at minus half of its height.
		*/
		public sealed class BNE : PO
		{
			public BNE()
			{
			}

			public override double D(object S)
			{
				KSE node = (KSE)S;
				FZE graph = (FZE)node.H;
				double height = graph.CN(node);
				double point = -0.5 * height;
				return point;
			}
		}

		/**
		* Places the alignment point of each node at minus half of its width.
		*/
		public sealed class ENE : PO
		{
			public ENE()
			{
			}

			public override double D(object S)
			{
				KSE node = (KSE)S;
				FZE graph = (FZE)node.H;
				double width = graph.SN(node);
				double point = -0.5 * width;
				return point;
			}
		}

		/**
		* Places the alignment point of each node at half of its width.
		*/
		public sealed class SNE : PO
		{
			public SNE()
			{
			}

			public override double D(object S)
			{
				KSE node = (KSE)S;
				FZE graph = (FZE)node.H;
				double width = graph.SN(node);
				double point = 0.5 * width;
				return point;
			}
		}

		/**
		* Places the alignment point of each node at its bottom border,
		* i.e. at half of its height.
		*/
		public sealed class CNE : PO
		{
			public CNE()
			{
			}

			public override double D(object S)
			{
				KSE node = (KSE)S;
				FZE graph = (FZE)node.H;
				double height = graph.CN(node);
				double point = 0.5 * height;
				return point;
			}
		}
	}
}
