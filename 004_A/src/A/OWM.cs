/*
 * Assigns each neighbour of a node to one of two sides by edge order, and builds a candidate shape
 * for the node whose edges are split into four ordered groups around a shared anchor. HC walks the
 * outgoing edges once and writes one side value per target node into the given map. EC builds the
 * candidate from KC, places the four groups against lines offset by chl, and records gap spans
 * between the groups. Finally AssignSides sets flags on a handler, chosen by the requested side
 * assignment and info.W.
 */
using System;
using System.Collections;

namespace A
{
	public class OWM : LWM
	{
		public OWM() : base(LWM.UWM.G)
		{
		}
		
		public OWM(LWM.UWM strategy) : base(strategy)
		{
		}
		
		protected override ATM PC(DBC node)
		{
			throw new System.InvalidOperationException("Should not reach");
		}
		
		public override void HC(DBC node, BCC sideAssignments)
		{
			// Integer division puts the extra edge of an odd count into the second half: with DC =
			// 5, half is 2, so the first two neighbours get ATM.UTM and the other three get
			// ATM.QTM.
			int half = node.DC / 2;
			I = (OFC) (object) node.T;
			try
			{
				int positionIndex = 0;
				for (KGC edgeCursor = node.FC; edgeCursor != null; edgeCursor = edgeCursor.YC)
				{
					DBC neighbour = edgeCursor.Q;
					ATM side = positionIndex < half ? ATM.UTM : ATM.QTM;
					sbyte assignment = WC(side);
					// The map is keyed by the target node of each edge.
					sideAssignments.Q(neighbour, assignment);
					positionIndex++;
				}
			}
			finally
			{
				I = null;
			}
		}
		
		protected override KZM EC(DBC node, ATM sideAssignment)
		{
			KZM result = KC(node);
			// A node with a DC of zero skips all edge grouping and only has its sides assigned.
			if (node.DC == 0)
			{
				AssignSides(node, (sbyte) sideAssignment, result);
				return result;
			}
			WT top = new WT(result.F());
			// belowTop lies two chl below top; out-group candidates are placed against it, while
			// in-group candidates use top.
			WT belowTop = new WT(result.F() + chl + chl);
			WT left = new WT(result.W());
			WT right = new WT(result.T());
			// These lines sit half a chl on either side of result.S(), so the two out-groups are a
			// full chl apart at the center.
			WT leftOfCenter = new WT(result.S() - chl / 2d);
			WT rightOfCenter = new WT(result.S() + chl / 2d);
			AWC info = NC(node);
			if (info.J || info.Z)
			{
				left.F(chl);
			}
			if (info.Q)
			{
				right.F(-chl);
			}
			BHM.VLM anchor = new BHM.VLM(new SZ(result.S(), result.F() + chl));
			// Grouping follows the order of node.TC(). With DC = 5, inCount is 2, outCount is 3,
			// inHalf is 1 and outHalf is 1, so edge 0 goes to firstIn, edge 1 to secondIn, edge 2
			// to firstOut, and edges 3 and 4 to secondOut.
			int inCount = node.DC / 2;
			int outCount = node.DC - inCount;
			int inHalf = inCount / 2;
			int outHalf = outCount / 2;
			XGC firstInEdges = new XGC();
			XGC secondInEdges = new XGC();
			XGC firstOutEdges = new XGC();
			XGC secondOutEdges = new XGC();
			int nr = 0;
			for (VGC cur = node.TC(); cur.J; cur.Q())
			{
				KGC e = cur.EC;
				if (nr < inCount)
				{
					if (nr < inHalf)
					{
						firstInEdges.K(e);
					}
					else
					{
						secondInEdges.K(e);
					}
				}
				else if (nr < inCount + outHalf)
				{
					firstOutEdges.K(e);
				}
				else
				{
					secondOutEdges.K(e);
				}
				nr++;
			}
			
			// The second in-group is handled before the first, and each loop keeps its last
			// candidate for the gap check that follows.
			KZM lastSecondIn = null;
			for (VGC cur = secondInEdges.WB(); cur.J; cur.Q())
			{
				KGC e = cur.EC;
				KZM candidate = OC(e.Q);
				BHM.GHM factory = FC(e, candidate);
				factory.I(anchor);
				candidate.SC(top);
				WT offsetVector = factory.I(1);
				candidate.CB(offsetVector);
				candidate.FC(left, chl);
				candidate.OC(left);
				factory.M(1);
				factory.U(0);
				factory.M();
				lastSecondIn = candidate;
				candidate.V();
				result.BC(candidate);
			}
			
			KZM lastFirstIn = null;
			for (VGC cur = firstInEdges.WB(); cur.J; cur.Q())
			{
				KGC e = cur.EC;
				KZM candidate = OC(e.Q);
				BHM.GHM factory = FC(e, candidate);
				factory.I(anchor);
				candidate.SC(top);
				WT offsetVector = factory.I(1);
				candidate.CB(offsetVector);
				candidate.DC(right, chl);
				candidate.WC(right);
				factory.M(1);
				factory.U(0);
				factory.M();
				lastFirstIn = candidate;
				candidate.V();
				result.BC(candidate);
			}
			
			// A gap from lastFirstIn.W() to lastSecondIn.T(), one chl below top, is added only
			// when from is less than to. For example, 10 and 30 add a span of 20, while 30 and 10
			// add nothing.
			if (lastSecondIn != null && lastFirstIn != null && lastFirstIn != lastSecondIn)
			{
				double from = lastFirstIn.W();
				double to = lastSecondIn.T();
				if (from < to)
				{
					WT gap = new WT(from, to, top.Z + chl);
					result.JC(gap);
				}
			}
			
			KZM lastSecondOut = null;
			for (VGC cur = secondOutEdges.WB(); cur.J; cur.Q())
			{
				KGC e = cur.EC;
				KZM candidate = OC(e.Q);
				BHM.GHM factory = FC(e, candidate);
				factory.I(anchor);
				candidate.AC(belowTop);
				WT offsetVector = factory.R(1);
				candidate.CB(offsetVector);
				candidate.FC(leftOfCenter, chl);
				candidate.OC(leftOfCenter);
				factory.P(1);
				factory.U(0);
				factory.M();
				lastSecondOut = candidate;
				candidate.V();
				result.BC(candidate);
			}
			
			KZM lastFirstOut = null;
			for (VGC cur = firstOutEdges.WB(); cur.J; cur.Q())
			{
				KGC e = cur.EC;
				KZM candidate = OC(e.Q);
				BHM.GHM factory = FC(e, candidate);
				factory.I(anchor);
				candidate.AC(belowTop);
				WT offsetVector = factory.R(1);
				candidate.CB(offsetVector);
				candidate.DC(rightOfCenter, chl);
				candidate.WC(rightOfCenter);
				factory.P(1);
				factory.U(0);
				factory.M();
				lastFirstOut = candidate;
				candidate.V();
				result.BC(candidate);
			}
			
			if (lastSecondOut != null && lastFirstOut != null && lastFirstOut != lastSecondOut)
			{
				double from = lastFirstOut.W();
				double to = lastSecondOut.T();
				if (from < to)
				{
					WT gap = new WT(from, to, top.Z + chl);
					result.JC(gap);
				}
			}
			
			// Nodes that have edges get the same side handling once all groups have been added.
			AssignSides(node, (sbyte) sideAssignment, result);
			return result;
		}
		
		private void AssignSides(DBC node, sbyte sideAssignment, KZM candidate)
		{
			BHM.CHM handler = AC(node, candidate);
			candidate.V();
			// Without node.AC, the handler is still created and candidate.V() is still called, but
			// no flags are set.
			if (node.AC == null)
			{
				return;
			}
			AWC info = NC(node);
			// Values outside 0 to 3 set no flags. Case 0 sets nothing extra for info.W values
			// other than 2, 4 and 8, while every branch of cases 1 to 3 calls handler.I(1, true).
			switch (sideAssignment)
			{
				case 0:
					switch ((sbyte) info.W)
					{
						case 2:
							handler.M(0, true);
							handler.U(0, true);
							break;
						case 4:
							handler.U(0, true);
							break;
						case 8:
							handler.P(0, true);
							break;
					}
					handler.P(1);
					break;
				
				case 1:
					switch ((sbyte) info.W)
					{
						case 2:
							handler.M(0, true);
							handler.U(0, true);
							handler.I(1, true);
							break;
						case 4:
							handler.U(0, true);
							handler.I(1, true);
							break;
						case 8:
							handler.P(0, true);
							handler.I(1, true);
							break;
						default:
							handler.I(1, true);
							break;
					}
					handler.L(1);
					break;
				
				case 2:
					switch ((sbyte) info.W)
					{
						case 2:
							handler.M(0, true);
							handler.U(0, true);
							handler.I(1, true);
							handler.U(1, true);
							break;
						case 4:
							handler.U(0, true);
							handler.I(1, true);
							handler.U(1, true);
							break;
						case 8:
							handler.P(0, true);
							handler.I(1, true);
							handler.P(1, true);
							break;
						default:
							handler.I(1, true);
							handler.P(1, true);
							break;
					}
					handler.M(1);
					break;
				
				case 3:
					switch ((sbyte) info.W)
					{
						case 2:
							handler.M(0, true);
							handler.U(0, true);
							handler.I(1, true);
							break;
						case 4:
							handler.U(0, true);
							handler.I(1, true);
							break;
						case 8:
							handler.P(0, true);
							handler.I(1, true);
							break;
						default:
							handler.I(1, true);
							break;
					}
					handler.U(1);
					break;
			}
			candidate.V();
		}
		
		public override System.Collections.IComparer JC()
		{
			return null;
		}
	}
}
