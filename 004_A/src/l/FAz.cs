/*
 * Post-processes the node positions held in a layout descriptor. eA registers the nodes whose
 * descriptor reports h9() == 1 with a Yh, runs Q, and then calls s on that Yh. s measures the box
 * around all node centers, and l moves each center through a transform built from a center and two
 * factors.
 */
using System;
using cJ;
using D;
using Oy;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	internal sealed partial class FAz:FYu
	{
		private Fv.Tb area;
		public FAz(Fv.Tb anArea)
		{
			this.area = anArea;
		}

		public void eA(FYY aLayout, FYc aFCLayout)
		{
			uM graph = aFCLayout.@do();
			Yh commitLayout = new Yh(graph);
			uu wasLassoed = new uu();
			uY nodesIterator = graph.OF();
			while (nodesIterator.l)
			{
				uA node = nodesIterator.t;
				if (aFCLayout.DF(node).h9() == 1)
				{
					wasLassoed.Add(node);
				}
				nodesIterator.D();
			}
			commitLayout.Yx(wasLassoed);
			Q(aLayout, aFCLayout);
			commitLayout.s();
		}

		internal Fv s(FYY aLayout, FYc aFCLayout)
		{
			double minX = System.Double.MaxValue;
			double minY = System.Double.MaxValue;
			double maxX = System.Double.MinValue;
			double maxY = System.Double.MinValue;
			uY nodesIterator = aFCLayout.@do().OF();
			while (nodesIterator.l)
			{
				FYc.TVd aNodeLayout = aFCLayout.DF(nodesIterator.t);
				minX = Fec.O(minX, aNodeLayout.h1(), '\u034D', 853);
				minY = Fec.O(minY, aNodeLayout.h2(), '\u0381', 921);
				maxX = Fxi.K(maxX, aNodeLayout.h1(), 735, '\u02D3');
				maxY = Fxi.K(maxY, aNodeLayout.h2(), 906, '\u0386');
				nodesIterator.D();
			}
			// With no nodes the extremes keep their start values, so width and height are MinValue
			// minus MaxValue, which gives negative infinity.
			return new Fv.Tb(minX, minY, maxX - minX, maxY - minY);
		}

		internal void l(FYY aLayout, FYc aFCLayout, double cx, double cy, double sx, double sy)
		{
			uM graph = aFCLayout.@do();
			Fx transform = new Fx();
			ud nodeCenter = new ud.hL();
			// The transform is composed from the center, then the factors, then the negated
			// center. It is applied to each center in place before x and y are written back.
			transform.f(cx, cy);
			transform.w(sx, sy);
			transform.f(- cx, - cy);

			uY nodesIterator = graph.OF();
			while (nodesIterator.l)
			{
				uA node = nodesIterator.t;
				FYc.TVd nodeLayoutDescriptor = aFCLayout.DF(node);
				nodeCenter.h(nodeLayoutDescriptor.h1(), nodeLayoutDescriptor.h2());
				transform.s(nodeCenter, nodeCenter);
				nodeLayoutDescriptor.g(nodeCenter.S);
				nodeLayoutDescriptor.f(nodeCenter.O);
				nodesIterator.D();
			}
		}
	}
}
