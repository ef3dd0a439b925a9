using s;
using r;
using o;
using zaldaNia.Layout;
using zaldaNia.Layout.Tree;
using p;
using t;
using q;
namespace r
{
	public class Ywj : YwN
	{
		/// <summary>
		/// Specifies the horizontal distance that is kept between adjacent child subtrees.
		/// </summary>
		/// <remarks>Default value is 30.0</remarks>
		public virtual double x
		{
			get
			{
				return horizontalSpacing;
			}
			set
			{
				horizontalSpacing = value;
			}
		}
		
		/// <summary>
		/// Specifies the vertical distance that is kept between a node and its children.
		/// </summary>
		/// <remarks>Default value is 30</remarks>
		public virtual double G
		{
			get
			{
				return verticalSpacing;
			}
			set
			{
				verticalSpacing = value;
			}
		}
		
		/// <summary>
		/// Calls the given consumer for each child of the given node.
		/// </summary>
		public virtual void TA(tK node, tz consumer)
		{
			for (Yz inEdge = node.W ; inEdge != null ; inEdge = inEdge.t)
			{
				tK outNode = inEdge.S;
				((EY)consumer).K(outNode, 0);
			}
		}
		
		/// <summary>Returns the comparer that is used to order child nodes.</summary>
		public virtual System.Collections.IComparer r()
		{
			return new YCR();
		}
		
		public virtual qP.xI I(Yo graphHelper, Yo treeGraphHelper, tx layoutData, tK subTreeRoot, qi directionPolicy)
		{
			qP.xI info = (qP.xI)graphHelper.g(subTreeRoot);
			// A leaf's info is returned unchanged, with no spacing applied.
			if (subTreeRoot.I == 0)
			{
				return info;
			}
			Yd leftShape = new Yd(0);
			Yd rightShape = new Yd(0);
			double offset = horizontalSpacing;
			double minY = double.MaxValue;
			// Children are placed in edge order. Each is first shifted vertically against
			// leftShape, then horizontally by offset minus the sq.d result of its distances to
			// rightShape, and rightShape then grows to cover it.
			for (Yz e = subTreeRoot.W ; e != null ; e = e.t)
			{
				tK child = e.S;
				layoutData.W(e, new YR());
				qP.xI childInfo = (qP.xI)treeGraphHelper.g(child);
				double verticalShift = childInfo.z(2).El(leftShape);
				childInfo.o(0, verticalShift);
				double shapeDistance = rightShape.El(childInfo.z(3));
				double borderDistance = childInfo.v - rightShape.P;
				childInfo.o(-(sq.d(shapeDistance, borderDistance, 459, 386) - offset), 0);
				rightShape.y(childInfo.z(1));
				rightShape.y(new Yd(double.MinValue, 20, childInfo.v));
				minY = sq.d(minY, childInfo.U, 215, 158);
			}
			double rightExtent = rightShape.P;
			// With a right extent of 170 and spacing 30, centerX is (170 + 30) * 0.5 = 100. The
			// parent then moves by that amount minus its layoutData offset.
			double centerX = (rightExtent + offset) * 0.5;
			double currentOffsetX = layoutData.l(subTreeRoot);
			double childTreeMaxNodeTop = info.e_;
			info.o(centerX - currentOffsetX, minY - childTreeMaxNodeTop - verticalSpacing);
			// minNodeTop lies half the vertical spacing above minY, so minY 60 with spacing 30
			// gives 45. Each child gets points at that height before info.m merges it.
			double minNodeTop = minY - verticalSpacing * 0.5;
			for (Yz e_5 = subTreeRoot.W ; e_5 != null ; e_5 = e_5.t)
			{
				tK child = e_5.S;
				qP.xI childInfo = (qP.xI)treeGraphHelper.g(child);
				childInfo.B(childInfo.v, childInfo.y, childInfo.v, minNodeTop);
				childInfo.t(childInfo.v, minNodeTop);
				childInfo.B(childInfo.v, childInfo.y, layoutData.Cu(e_5).be, minNodeTop);
				childInfo.t(layoutData.Cu(e_5).be, minNodeTop);
				childInfo.r(layoutData.QM(e_5));
				info.m(childInfo);
			}
			// Outline points are added only when the root's k value is positive. Here x reads the
			// virtual horizontal spacing property, so an override of x changes these points too.
			if (subTreeRoot.k <= 0)
			{
				return info;
			}
			switch (((Na)directionPolicy))
			{
				case Na.A :
				case Na.L :
				{
					break;
				}
				
				case Na.I :
				{
					info.t(info.v, info.U - x);
					info.t(info.A, info.y);
					info.j();
					break;
				}
				
				case Na.B :
				{
					info.t(info.v, info.U - x);
					info.t(info.d_ - x, info.y);
					info.t(info.v, info.e_);
					info.j();
					break;
				}
				
				case Na.F :
				{
					info.t(info.v, info.U - x);
					info.t(info.d_, info.y);
					info.j();
					break;
				}
				
				default:
				{
					break;
				}
			}
			return info;
		}
		
		public virtual qw QA(qP graphHelper, tx layoutData, tK subTreeRoot)
		{
			return null;
		}
		
		public virtual System.Collections.IComparer EP()
		{
			return this.r();
		}
		
		private double horizontalSpacing = 30;
		
		private double verticalSpacing = 30;
		
		public Ywj()
		{
		}
		
		internal static bool a<T0>(T0 type, int first, short second) where T0:System.Type
		{
			bool result = false;
			int value = 0;
			int counter = 0;
			int state = 9;
			int[] aP = YYt.aP;
			char[] chars = qz.E;
			int[] hQ = YLK.hQ;
			int[] oh = Cx.Oh;
			byte[] hE = iV.DP.hE;
			byte[] aL = Vx.aL;
			// The machine starts in state 9 with counter 0. When first ^ second is zero, it also
			// rewrites entry 67 of the shared YRz.K table, which YwM.C reads as well. Otherwise
			// state 10 sets result to true. State 0 sets result to type.IsGenericTypeDefinition.
			while (true)
			{
				switch (state)
				{
					case 0:
						result = type.IsGenericTypeDefinition;
						state = oh[146] - 7142;
						break;
					case 2:
						value = second + value;
						state = 4;
						break;
					case 3:
					case 8:
						return result;
					case 4:
						if (value % 2 != 0)
						{
							state = 9;
						}
						else
						{
							state = hE[608] - hE[457];
						}
						break;
					case 5:
					case 6:
						counter++;
						value = second * second;
						value = second + value;
						state = 4;
						break;
					case 7:
						state = aL[434] - 85;
						break;
					case 9:
						if ((first ^ second ^ counter) == 0)
						{
							char code = chars[28];
							YRz.K[67] = (YRz.K[67] ^ YPB.Q[70]) & 236;
							state = code - 19644;
						}
						else
						{
							state = 10;
						}
						break;
					case 10:
						result = true;
						state = hQ[266] - 5808;
						break;
					case 11:
						counter = 0;
						state = 9;
						break;
					default:
						state = aP[1] - 9572;
						break;
				}
			}
		}
	}
}
