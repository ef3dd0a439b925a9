/*
 * Replaces each graph edge whose two end nodes map to non-matching tree nodes with a chain of
 * edges that follows the tree via iv() from both ends until the two sides meet. K builds an
 * instance and calls r. r brackets one pass over graph.xg() with info.eX() and info.ee(), and
 * collects every edge for which U returned a chain. U stores the chain against the original edge,
 * links consecutive chain edges, installs the chain ends at both end nodes and then gives the edge
 * and its twin to graph.Pu. Y and M are standalone static helpers with no part in this flow.
 */
using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
namespace i
{
	internal sealed class Lwc 
	{
		
		/// <summary> Entry point: creates a detector and runs it.
		/// </summary>
		
		public static NY K(LMh l)
		{
			Lwc subDetector = new Lwc(l);
			return subDetector.r();
		}
		
		public Lwc(LMh layout)
		{
			info = layout;
			graph = info.d();
			tree = info.e();
		}
		
		public NY r()
		{
			NY result = new NY();
			
			info.eX();
			
			Lz[] edges = graph.xg();
			for (int i = 0; i < edges.Length; i++)
			{
				// U returns null for every edge it skips, so result holds only the edges that got
				// a chain.
				if (U(edges[i]) != null)
				{
					result.Add(edges[i]);
				}
			}
			
			info.ee();
			
			return result;
		}

		/// <summary> Builds the path of new edges between the tree nodes of both end points of an edge
		/// and replaces the edge by it.
		/// </summary>
		/// <returns> the list of new edges, or <c>null</c> if no path was built
		/// </returns>
		public NY U(Lz pEdge)
		{
			if (!graph.PF(pEdge))
			{
				return null;
			}
			
			// Fixes the direction: when info.U holds, the work is done on info.K(pEdge), and twin
			// is the other member of that pair.
			if (info.U(pEdge))
			{
				pEdge = info.K(pEdge);
			}
			
			Lz twin = info.K(pEdge);
			LMS sourceTree = tree.a(pEdge.e);
			LMS targetTree = tree.a(pEdge.c);
			// When Lwx.i is true for the two tree nodes, no chain is built and nothing in the
			// graph changes.
			if (Lwx.i(sourceTree, targetTree))
			{
				return null;
			}
			
			LF stack = new LF();
			NY edgeList = new NY();
			info.Ik(pEdge, edgeList);
			
			// Lifts the target side via iv() until its iu() is no larger than the source's. Each
			// visited tree node is pushed so the downward pass can replay them in reverse.
			while (targetTree.iu() > sourceTree.iu())
			{
				stack.ff(targetTree);
				targetTree = (LMS)targetTree.iv();
			}
			
			Lz previous = null;
			Lz last = null;
			
			// climb up from the source side until both sides meet
			while (!Lwx.i(sourceTree, targetTree))
			{
				LMS parent = (LMS)sourceTree.iv();
				// Each upward step joins the current source tree node's node to its iv() node's
				// node, is appended to edgeList and is tied back to pEdge with info.Ih.
				Lz step = graph.U(sourceTree.a(), parent.a());
				info.MA(step);
				LD cell = edgeList.E(step);
				info.Ik(step, cell);
				info.Ih(step, pEdge);
				if (previous != null)
				{
					info.Ik(previous, step);
				}
				
				// Keeps the sides level once their iu() values match. With source iu 4 and target
				// iu 2, the source climbs alone twice and then both climb together on each turn.
				if (sourceTree.iu() == targetTree.iu())
				{
					stack.ff(targetTree);
					targetTree = (LMS)targetTree.iv();
				}
				
				previous = step;
				sourceTree = parent;
			}
			
			// The meeting node is pushed as well, so the downward pass starts from it.
			stack.ff(targetTree);
			
			// go down again on the target side
			while (!stack.H)
			{
				targetTree = (LMS)stack.u();
				Lz step = graph.U(sourceTree.a(), targetTree.a());
				info.MA(step);
				LD cell = edgeList.E(step);
				info.Ik(step, cell);
				info.Ih(step, pEdge);
				info.Ik(step, last);
				// last is null only on the first downward step. That step is linked after the
				// final upward edge, which joins the two halves of the chain.
				if (previous != null && last == null)
				{
					info.Ik(previous, step);
				}
				last = step;
				previous = step;
				sourceTree = targetTree;
			}

			// The first chain edge goes in at the source end in place of pEdge, and the K of the
			// last goes in at the target end in place of twin, before both originals are handed to
			// graph.Pu.
			info.kc(pEdge.e, pEdge, edgeList.s());
			info.kc(pEdge.c, twin, info.K(edgeList.C()));
			
			graph.Pu(pEdge);
			graph.Pu(twin);
			
			return edgeList;
		}
		
		/// <summary>
		/// State loop whose transitions read shared lookup tables, and case 5 rewrites LBL.Nc[175]
		/// on each pass. Depending on key1, key2 and counter, it yields value, Math.Abs(value) or
		/// Math.Ceiling(value).
		/// </summary>
		internal static double Y(double value, int key1, int key2)
		{
			double result = 0;
			int counter = 0;
			int seed = 0;
			int state = 12;
			while (true)
			{
				switch (state)
				{
					case 12:
						counter = 0;
						state = 5;
						break;
					case 2:
					case 5:
						LBL.Nc[175] = (char)((uint)LBL.Nc[175] - (uint)jT.YHt.NO[237] & 231u);
						switch (((key2 ^ key1) - 82) ^ counter)
						{
							case 0:
								state = 1;
								break;
							case 1:
								state = cY.YYi.I[170] - 18229;
								break;
							default:
								state = 6;
								break;
						}
						break;
					case 6:
						result = value;
						state = LwP.jD[301] - 142;
						break;
					case 11:
						state = LwP.jD[301] - 142;
						break;
					case 1:
						result = Math.Abs(value);
						state = cY.YYi.I[211] - 12632;
						break;
					case 8:
						result = Math.Ceiling(value);
						state = eT.nt.Ne[58];
						break;
					case 9:
						counter++;
						seed = 1841;
						// seed * seed + seed is 1841 * 1842, which is even, so this branch always
						// moves to state 10 and returns.
						state = (seed * seed + seed) % 2 == 0 ? 10 : 7;
						break;
					case 4:
						state = (seed * seed + seed) % 2 == 0 ? 10 : 7;
						break;
					case 7:
						state = LBL.Nc[2] - 59353;
						break;
					case 10:
						return result;
					case 0:
						state = LwP.jD[116] - 219;
						break;
					default:
						state = TQ.mZ.jh[481] - 5347;
						break;
				}
			}
		}

		/// <summary>
		/// Same state-loop form as Y, yielding either false or double.IsNaN(value).
		/// </summary>
		internal static bool M(double value, int key1, int key2)
		{
			bool result = false;
			int counter = 0;
			int seed = 0;
			int state = 5;
			while (true)
			{
				switch (state)
				{
					case 5:
						counter = 0;
						state = BD.Nf[112] - 7527;
						break;
					case 0:
					case 3:
						state = LFc.NW[507];
						break;
					case 1:
						result = false;
						state = aF.G[237] - 61573;
						break;
					case 2:
						switch (((key2 ^ key1) - 82) ^ counter)
						{
							case 0:
								state = TQ.mZ.jh[280] - 28058;
								break;
							default:
								state = TQ.mZ.jh[267] - 31815;
								break;
						}
						break;
					case 4:
					case 9:
						state = 2;
						break;
					case 6:
					case 8:
						return result;
					case 7:
						result = double.IsNaN(value);
						state = LwP.jD[454] - 197;
						break;
					case 10:
						counter++;
						seed = 1841;
						state = (seed * seed + seed) % 2 == 0 ? 6 : 4;
						break;
					default:
						state = aQ.NU[390] - 59199;
						break;
				}
			}
		}
		
		/// <summary>
		/// Taken from the LMh given to the constructor and shared by U across every edge of a run.
		/// </summary>
		private LMh info;
		private Graph graph;
		private LMz tree;
	}
}
