/*
 * Holds one OJS per node of a layout graph and a reusable pool of GVS pairs between them. The
 * constructor reads each node's centre, its size plus spacing, and its fixed flag from the graph's
 * NQC.OC map; when that map is absent, no node is fixed. T clears all pairs and S(OJS, OJS) adds a
 * new one. V then zeroes each info's force and adds every pair's value to both of its ends. R
 * writes the movable infos' coordinates back to the graph.
 */
using System;

namespace A
{

	internal class YJS
	{
        private readonly FZE layoutGraph;

        private readonly OJS[] infoByIndex;

        private readonly MBE allInfos;

        private IES pairPool;
        private IES movableInfos;

        private int usedPairs;

		internal YJS(FZE graph, double spacing)
		{
			layoutGraph = graph;
			usedPairs = 0;
			// The pool grows as pairs are added and is never shrunk. T only resets usedPairs, so
			// later calls to S reuse the GVS objects already created.
			pairPool = new IES(graph.XE * 4);
			infoByIndex = new OJS[graph.XE];
			movableInfos = new IES(graph.XE);
			allInfos = new MBE();
			// Nodes missing from the map get whatever fixedMap.M returns for them.
			OBE fixedMap = graph.RE(NQC.OC);
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				bool isFixed;
				OJS info;
				if (fixedMap == null)
				{

                    isFixed = false;
                }
				else
				{

                    isFixed = fixedMap.M(node);
                }
				double width;
				double height;
				// spacing is added to both dimensions, so the bounds and overlap tests in OJS use
				// the padded size.
				width = graph.SN(node) + spacing;
				height = graph.CN(node) + spacing;
				info = new OJS(node, isFixed, graph.WC(node), width, height);
				if (!isFixed)
				{
					movableInfos.M(info);
				}
				// infoByIndex is indexed by node.U and sized graph.XE.
				infoByIndex[node.U] = info;
				allInfos.M(info);
				nodes.G();
			}
		}

		public virtual FZE F()
		{
			return layoutGraph;
		}

		public virtual RY S(KSE node)
		{
			return P(node).P();
		}

		public virtual OJS P(KSE node)
		{
			return P(node.U);
		}

		public virtual OJS P(int index)
		{
			return infoByIndex[index];
		}

		/// <summary>
		/// Returns a copy, so callers such as the sort in XJS can reorder it without changing the
		/// lookup by node index.
		/// </summary>
		public virtual OJS[] L()
		{
			OJS[] copy = new OJS[infoByIndex.Length];
			Array.Copy(infoByIndex, 0, copy, 0, infoByIndex.Length);
			return copy;
		}

		/// <summary>
		/// Each info first moves its force to previousForce and resets it to 0. A pair's value is
		/// then added to both ends and to the total, except when both ends are fixed.
		/// </summary>
		public virtual double V()
		{
			double total = 0;
			for (int i = 0; i < infoByIndex.Length; i++)
			{
				((OJS)infoByIndex[i]).D();
			}
			for (int j = 0; j < usedPairs; j++)
			{
				GVS pair = (GVS) pairPool.NS(j);
				OJS first = pair.S();
				OJS second = pair.P();
				if (first.V() && second.V())
				{
					continue;
				}
				double value = pair.V();
				first.P(value);
				second.P(value);
				total += value;
			}
			return total;
		}

		public virtual GVS S(int index)
		{
			return (GVS)pairPool.NS(index);
		}

		public virtual int S()
		{
			return infoByIndex.Length;
		}

		public virtual int K()
		{
			return usedPairs;
		}

		public virtual IES P()
		{
			return movableInfos;
		}

		public virtual MBE I()
		{
			return allInfos;
		}

		/// <summary>
		/// The first free pool slot is reused once and then filled with the new ends; a new GVS is
		/// created only when all pooled pairs are in use. The pair is also recorded on both infos.
		/// </summary>
		public virtual GVS S(OJS first, OJS second)
		{
			GVS pair;
			if (usedPairs >= pairPool.Count)
			{
				pair = new GVS(first, second);
				pairPool.M(pair);
			}
			else
			{
				pair = (GVS) pairPool.NS(usedPairs);
				pair.P(first);
				pair.L(second);
			}
			usedPairs++;
			first.S(pair);
			second.S(pair);
			return pair;
		}

		/// <summary>
		/// Only movable infos are written back, so fixed nodes keep their graph coordinates.
		/// </summary>
		public virtual void R()
		{
			for (int i = 0; i < movableInfos.Count; i++)
			{
				OJS info = (OJS) movableInfos.NS(i);
				layoutGraph.LN(info.Z(), info.T(), info.L());
			}
		}

		/// <summary>
		/// Both the used-pair count and every info's pair list are cleared, so pair indices start
		/// again at 0.
		/// </summary>
		public virtual void T()
		{
			usedPairs = 0;
			for (int i = 0; i < infoByIndex.Length; i++)
			{
				((OJS)infoByIndex[i]).Q();
			}
		}
	}

	/// <summary>
	/// Keeps one node's centre, padded size, fixed flag, force values and pair list. A location and
	/// a bounds object are cached and rebuilt after any coordinate change.
	/// </summary>
	internal class OJS:EY
	{
        private readonly KSE node;

        private readonly bool isFixed;

        private readonly double width;

        private readonly double height;

        private AY bounds;

        private double x;

        private double y;

        private RY location;

        private IES pairs;

        private double force;

        private bool marked;

        /// <summary>
        /// minY is a lower bound on y. It starts at double.MinValue and can only rise through
        /// T(double).
        /// </summary>
        private double minY;

        private double previousForce;

		internal OJS(KSE graphNode, bool fixedNode, RY position, double nodeWidth, double nodeHeight)
		{
			node = graphNode;
			width = nodeWidth;
			height = nodeHeight;
			x = position.T;
			y = position.R;
			isFixed = fixedNode;
			pairs = new IES();
			// Both force values start at double.MaxValue, so I() and R() return that value until V
			// has run D().
			force = double.MaxValue;
			previousForce = double.MaxValue;
			minY = double.MinValue;
		}

		public virtual KSE Z()
		{
			return node;
		}

		public virtual double I()
		{
			return previousForce;
		}

		public virtual double R()
		{
			return force;
		}

		public virtual void P(double amount)
		{
			force += amount;
		}

		public virtual void D()
		{
			previousForce = force;
			force = 0;
			marked = false;
		}

		public virtual bool S()
		{
			return marked;
		}

		public virtual void S(bool value)
		{
			marked = value;
		}

		public virtual double K()
		{
			return minY;
		}

		/// <summary>
		/// Raising the bound also pushes y up to it. With minY 2 and y 3, T(5) sets both to 5,
		/// while T(1) changes nothing.
		/// </summary>
		public virtual void T(double value)
		{
			if (minY < value)
			{
				minY = value;
				if (y < value)
				{
					bounds = null;
					location = null;
					y = value;
				}
			}
		}

		internal virtual void S(GVS pair)
		{
			pairs.M(pair);
		}

		internal virtual void Q()
		{
			pairs.Clear();
		}

		public virtual int M()
		{
			return pairs.Count;
		}

		public virtual GVS S(int index)
		{
			return (GVS) pairs.NS(index);
		}

		public virtual RY P()
		{
			if (location == null)
			{
				location = new RY(x, y);
			}
			return location;
		}

		public virtual double L()
		{
			return y;
		}

		/// <summary>
		/// The new y is taken only when it is strictly above minY. With minY 2, S(1) and S(2) are
		/// ignored and S(3) sets y to 3.
		/// </summary>
		public virtual void S(double value)
		{
			if (minY < value)
			{
				bounds = null;
				location = null;
				y = value;
			}
		}

		public virtual double T()
		{
			return x;
		}

		public virtual void L(double value)
		{
			bounds = null;
			location = null;
			x = value;
		}

		public virtual bool V()
		{
			return isFixed;
		}

		public virtual double F()
		{
			return height;
		}

		public virtual double J()
		{
			return width;
		}

		/// <summary>
		/// The box is centred on (x, y) and built once, then reused until x or y changes.
		/// </summary>
		public virtual AY U
		{
			get
			{
				if (bounds == null)
				{
					double left = x - width / 2;
					double top = y - height / 2;
					bounds = new AY(left, top, width, height);
				}
				return bounds;
			}
		}

		public static bool S(OJS first, OJS second)
		{

                double firstLeft = first.T() - first.J() / 2;
                double firstTop = first.L() - first.F() / 2;
                double secondLeft = second.T() - second.J() / 2;
                double secondTop = second.L() - second.F() / 2;
                // The comparisons are strict, so boxes that only touch do not count. Centres 0 and
                // 2 with width 2 give edges at 1 and 1, and 1 > 1 fails.
                if ((firstTop < secondTop + second.F()) && (firstTop + first.F() > secondTop) && (firstLeft + first.J() > secondLeft) && (firstLeft < secondLeft + second.J()))
                {
                    return true;
                }
                else
                {
                    return false;
                }

		}
	}
}
