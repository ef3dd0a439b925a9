/*
 * Builds the placement shape of a subtree root by wrapping the root's qP.xI from graphHelper in a
 * YCd rectangle and setting flags on that rectangle's grid. The flags depend on two things: the
 * policy, read as 0 to 3, and the port value of the root's o edge. That port value is taken from
 * layoutData, or built from Na.L when the edge or its stored value is null. QA and TA do no work
 * in this class.
 */
using s;
using r;
using o;
using zaldaNia.Algorithms.Styles;
using p;
using w;
namespace r
{
	public class YVt : qC
	{
		public virtual qw QA(qP graphHelper, tx layoutData, tK subTreeRoot)
		{
			return null;
		}
		
		public virtual void TA(tK node, tz consumer)
		{
		}
		
		public virtual qP.xI I(Yo graphHelper, Yo treeGraphHelper, tx layoutData, tK subTreeRoot, qi policy)
		{
			qP.xI info = (qP.xI)graphHelper.g(subTreeRoot);
			YCd rect = new YCd(YCK.qTJ.B, info);
			YCN.qTM grid = new YCN.qTM(rect, rect);
			rect.tn();
			Yz outEdge = subTreeRoot.o;
			Nj outEdgePortType;
			if (outEdge != null)
			{
				outEdgePortType = Nj.t(layoutData, outEdge);
				if (outEdgePortType == null)
				{
					outEdgePortType = Nj.t(Na.L);
				}
			}
			else
			{
				outEdgePortType = Nj.t(Na.L);
			}
			// Policy values outside 0 to 3 skip all grid flags. Within each policy, one of the
			// port values 1, 2, 4 and 8 has no case, so policy 0 with port value 1 only calls
			// yP(1).
			switch (unchecked((sbyte)policy))
			{
				case 0:
				{
					switch (unchecked((sbyte)outEdgePortType.I))
					{
						case 2:
							grid.TK(0, true);
							grid.H(0, true);
							break;
						case 4:
							grid.H(0, true);
							break;
						case 8:
							grid.j(0, true);
							break;
					}
					grid.yP(1);
					break;
				}
				
				case 1:
				{
					switch (unchecked((sbyte)outEdgePortType.I))
					{
						case 1:
							grid.z(0, true);
							break;
						case 2:
							grid.TK(0, true);
							break;
						case 8:
							grid.j(0, true);
							grid.z(0, true);
							break;
					}
					grid.Ab(1);
					break;
				}
				
				case 2:
				{
					switch (unchecked((sbyte)outEdgePortType.I))
					{
						case 1:
							grid.z(0, true);
							grid.j(1, true);
							break;
						case 4:
							grid.H(0, true);
							break;
						case 8:
							grid.j(0, true);
							break;
					}
					grid.Gw(1);
					break;
				}
				
				case 3:
				{
					switch (unchecked((sbyte)outEdgePortType.I))
					{
						case 1:
							grid.z(0, true);
							break;
						case 2:
							grid.TK(0, true);
							break;
						case 4:
							grid.H(0, true);
							grid.z(0, true);
							break;
					}
					grid.AZ(1);
					break;
				}
			}
			rect.tn();
			rect.tg();
			return rect.tr();
		}
		
		public YVt()
		{
		}
	}
}
