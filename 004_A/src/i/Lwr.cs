/*
 * Walks the tree with a YFr visitor and rebuilds two per-node edge lists at each tree node that
 * passes its checks. w creates an instance and calls J, which runs info.eX() and then Lwg.v over
 * the tree. For each visited LMS, YFr.DP stops at once when ix() holds. Otherwise it calls r and
 * then K on the node when iw() is false and info.Dn lists edges, and finishes with info.Db on the
 * node. r gathers the edges whose e is the node by walking info.DI around from the first listed
 * edge. K puts the info.DM partners of the info.Dn edges first and stores the result with info.IP.
 * A and M are standalone static helpers.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace i
{
	internal sealed class Lwr  
	{
		private LMh info;
		private Graph graph;
		private LMz tree;
		
		public Lwr(LMh layout)
		{
			info = layout;
			graph = info.d();
			tree = info.e();
		}
		
		/// <summary> entry point for sorter
		/// </summary>
		public static void  w(LMh layout)
		{
			Lwr ess = new Lwr(layout);
			ess.J();
		}
		
		public void  J()
		{
			info.eX();
			
			Lwg.v(new YFr(this), tree);
		}

		public void  r(NF HR)
		{
			NY edgeList = info.Dn(HR);
			NY nEW = new NY();
			
			Lz currtEdge = (Lz)edgeList.m;
			Lz workingEdge = info.DI(currtEdge);
			
			nEW.d(currtEdge);
			
			// The walk ends when DI comes back to the starting edge. An edge whose c is HR is
			// replaced by its info.K without advancing, so the twin is tested on the next turn.
			while (currtEdge != workingEdge)
			{
				if (workingEdge.c == HR)
				{
					workingEdge = info.K(workingEdge);
					continue;
				}
				
				if (workingEdge.e == HR)
				{
					nEW.d(workingEdge);
				}
				workingEdge = info.DI(workingEdge);
			}
			
			info.Ik(HR, nEW);
		}

		public void  K(NF HR)
		{
			NY edgeList = info.Dn(HR);
			NY edges = info.DM(HR);
			NY nEW = new NY();
			
			NL NLIter = edgeList.w();
			while (NLIter.D)
			{
				Lz e = NLIter.Y;
				Lz partner = info.DM(e);
				// Each partner is flipped to its info.K side when its c is HR, then removed from
				// edges so it is not listed twice.
				if (HR == partner.c)
				{
					partner = info.K(partner);
				}
				nEW.d(partner);
				edges.Remove(partner);
				
				NLIter.Ph();
			}
			
			// update lists
			nEW.h((BO)edges);
			info.IP(HR, nEW);
		}
		
		/// <summary>
		/// State loop yielding type.GetConstructor(parameterTypes) or null, depending on key1, key2
		/// and counter.
		/// </summary>
		internal static System.Reflection.ConstructorInfo A<T0>(T0 type, System.Type[] parameterTypes, char key1, char key2) where T0:System.Type
		{
			System.Reflection.ConstructorInfo result = null;
			int seed = 0;
			int counter = 0;
			int state = 3;
			while (true)
			{
				switch (state)
				{
					case 3:
						counter = 0;
						state = 10;
						break;
					case 0:
					case 1:
					case 6:
						counter++;
						seed = 3136;
						// 3136 / 4 - 45 is 739, which is not above 784, so this always moves to
						// state 4 and returns.
						state = 784 < seed / 4 - 45 ? 10 : 4;
						break;
					case 2:
						state = 784 < seed / 4 - 45 ? 10 : 4;
						break;
					case 4:
						return result;
					case 5:
						result = type.GetConstructor(parameterTypes);
						state = 1;
						break;
					case 7:
						state = BD.Nf[5] - 57191;
						break;
					case 8:
						result = null;
						state = 1;
						break;
					case 10:
						switch (((key1 ^ key2) - 15) ^ counter)
						{
							case 0:
								state = Iw.pk.jU[191] - 2293;
								break;
							default:
								state = LBL.Nc[77] - 48155;
								break;
						}
						break;
					default:
						state = 3;
						break;
				}
			}
		}
		
		/// <summary>
		/// Same state-loop form: yields text lower-cased with ToLower, or null. Case 4 also
		/// rewrites cY.YYi.I[21].
		/// </summary>
		internal static string M<T0>(T0 text, char key1, short key2) where T0:class
		{
			string result = null;
			int counter = 0;
			int state = 0;
			while (true)
			{
				switch (state)
				{
					case 0:
					case 10:
						counter = 0;
						state = 4;
						break;
					case 1:
					case 9:
						counter++;
						// 884 - 301 * 6 is -922, so the test holds and state 8 returns.
						state = 5304 > 884 - 301 * 6 ? 8 : 7;
						break;
					case 2:
					case 8:
						return result;
					case 3:
						result = ((string)(object)text).ToLower();
						state = 1;
						break;
					case 4:
						cY.YYi.I[21] = (char)((cY.YYi.I[21] | key2) & 38);
						switch (((key2 ^ key1) - 48) ^ counter)
						{
							case 0:
								state = aF.G[423] - 59861;
								break;
							default:
								state = 6;
								break;
						}
						break;
					case 6:
						result = null;
						state = eT.nt.Ne[189] - 218;
						break;
					case 7:
						state = 4;
						break;
					case 11:
						state = Iw.pk.jU[426] - 23864;
						break;
					default:
						state = 10;
						break;
				}
			}
		}
		
		private sealed class YFr:LMj
		{
			private readonly Lwr owner;
			
			public void  DP(LMQ sE)
			{
				LMS line = (LMS) sE;
				NF node1 = line.a();
				
				if (line.ix())
					return ;
				
				NY edges = owner.info.Dn(node1);
				// Nodes with iw() set, or with no edges under info.Dn, skip the rebuild but still
				// reach info.Db.
				if (!line.iw() && edges.B != 0)
				{
					owner.r(node1);
					owner.K(node1);
				}
				owner.info.Db(node1);
			}
			internal YFr(Lwr enclosing_instance)
			{
				owner = enclosing_instance;
			}
		}
	}
}
