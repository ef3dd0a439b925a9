/*
 * Static routines over a Graph whose nodes index arrays through U. They split the graph into
 * tree-shaped components, test tree shapes, pick a root, and compute per-node heights, subtree
 * sizes and a pair-count value. Several of these have a recursive and an iterative form, and a
 * graph count compared with MAX_RECURSION_DEPTH picks one. The iterative forms depend on
 * CollectLevelOrder listing each child before its parent. M applies S.UE to the tree edges it
 * collects, and D applies S.UE to those same edges again after choosing its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
	//
	// Imports: 
	using System;
	using IntArrays = TJC;
	using ArrayList = MBE;
	using Entry = YBE;
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;
	using InvalidGraphStructureException = zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException;
	using corEdge = ABE;
	using corNode = KSE;
	using NodeIterator = REE;
	using NodeMap = IEE;
	using NodeOrder = IEE;
	using Set = VSE;

	public class PCE
	{
		/// <summary>
		/// Container for static methods, not to be instantiated.
		/// </summary>
		private PCE()
		{
		}

		/// <summary>
		/// Threshold value used in a number of methods of this class to decide
		/// whether to use a recursive or non-recursive implementation.
		/// </summary>
		private static int MAX_RECURSION_DEPTH = 100;

		/// <summary>
		/// Uses the components computed by L and collects each one's internal edges.
		/// </summary>
		public static UBE[] P(Graph S)
		{
			return P(S, L(S));
		}

		/// <summary>
		/// Collects, for each component, the edges that connect two nodes of that component.
		/// </summary>
		public static UBE[] P(Graph S, VSE[] P)
		{
			// index records, per node U, the number of the component that last marked it.
			// Numbering starts at 1 so the zero default never matches, and raising current per
			// component avoids clearing the array between components.
			UBE[] result = new UBE[P.Length];
			int[] index = new int[S.BS];
			int current = 1;
			int o = 0;
			while (o < P.Length)
			{
				VSE component = P[o];
				UBE m = new UBE();

				// mark the nodes of the component
				NodeIterator marked = component.OS();
				while (marked.O)
				{
					index[marked.RE.U] = current;
					marked.G();
				}

				NodeIterator members = component.OS();
				while (members.O)
				{
					KSE x = members.RE;
					Entry xEntry = x.JE();
					while (xEntry.O)
					{
						ABE xEdge = xEntry.PE;
						// An edge is kept only when its other endpoint carries the current mark
						// and its BE flag is false, so edges leaving the component are dropped.
						if (index[xEdge.W(x).U] == current && !xEdge.BE)
						{
							m.EE(xEdge);
						}
						xEntry.G();
					}
					members.G();
				}

				result[o] = m;
				o++;
				current++;
			}

			return result;
		}

		/// <summary>
		/// Peels tree parts off the graph. index starts as each node's VE count and drops each time
		/// one of its children is removed. Peeling starts from nodes with VE 0 and FE 1.
		/// </summary>
		public static VSE[] L(Graph S)
		{
			int[] index = new int[S.BS];
			ArrayList initialComponents = new ArrayList();
			VSE queue = new VSE();
			KSE o;

			NodeIterator xE = S.IS();
			while (xE.O)
			{
				o = xE.RE;
				index[o.U] = o.VE;
				if (o.VE == 0 && o.FE == 1)
				{
					queue.I(o);
				}
				xE.G();
			}

			// Each removed node with FE above zero decrements its parent's count through IE.O. The
			// parent is queued only when no children remain and its FE is at most 1, so a node
			// with several parents stops the peeling.
			while (!queue.G)
			{
				o = queue.XS();
				if (o.FE > 0)
				{
					KSE parent = o.IE.O;
					index[parent.U]--;
					if (parent.FE <= 1 && index[parent.U] == 0)
					{
						queue.I(parent);
					}
				}
			}

			NodeIterator nE = S.IS();
			while (nE.O)
			{
				o = nE.RE;
				int count = index[o.U];
				// A node whose children were all removed, with FE other than 1 and at least one
				// child, roots one component: itself plus every descendant added by H.
				if (count == 0)
				{
					if (o.FE != 1 && o.VE > 0)
					{
						VSE component = new VSE();
						component.I(o);
						H(o, component);
						initialComponents.I(component);
					}
				}
				else if (count > 0 && count < o.VE)
				{
					// When some but not all children were removed, the component is the node plus
					// each removed child with FE 1 and that child's descendants. For example, VE 3
					// with two peeled leaf children leaves count 1, giving the node and those two
					// leaves.
					VSE newcomponent = new VSE();
					newcomponent.I(o);
					NodeIterator children = o.YE();
					while (children.O)
					{
						KSE child = children.RE;
						if (index[child.U] == 0 && child.FE == 1)
						{
							newcomponent.I(child);
							H(child, newcomponent);
						}
						children.G();
					}
					initialComponents.I(newcomponent);
				}
				nE.G();
			}
			return (VSE[])initialComponents.GE(new VSE[initialComponents.Count]);
		}

		/// <summary>
		/// Peels leaves from the edges listed by ME. Nodes with exactly one edge are stacked.
		/// Popping one moves its accumulated set plus itself into the node at the other end of its
		/// remaining edge, then removes that edge from that node's list.
		/// </summary>
		public static VSE[] T(Graph S)
		{
			VSE[] xResult = new VSE[S.BS];
			UBE[] direction = new UBE[S.BS];
			ArrayList comps = new ArrayList();

			VSE xStack = new VSE();

			// init
			int x = 0;
			while (x < S.BS)
			{
				xResult[x] = new VSE();
				x++;
			}

			// initial
			NodeIterator nE = S.IS();
			while (nE.O)
			{
				int index = nE.RE.U;
				xResult[index] = new VSE();
				direction[index] = new UBE();

				Entry iE = nE.RE.ME();
				while (iE.O)
				{
					direction[index].M(iE.PE);
					iE.G();
				}

				if (direction[index].Count == 1)
				{
					xStack.I(nE.RE);
				}
				nE.G();
			}

			// iterate
			while (!xStack.G)
			{
				KSE p = xStack.XS();

				// A popped node can have no edges left, as when two nodes joined only to each
				// other are both stacked and the first pop empties the second; such a node is
				// skipped.
				if (direction[p.U].Count != 0)
				{
					ABE e = direction[p.U].DS().PE;
					KSE c = e.W(p);
					xResult[c.U].BS(xResult[p.U]);
					xResult[c.U].I(p);
					direction[c.U].Remove(e);

					// A node whose edge count drops to exactly 1 has become a leaf and is stacked.
					if (direction[c.U].Count == 1)
					{
						xStack.I(c);
					}
				}
			}

			NodeIterator rE = S.IS();
			while (rE.O)
			{
				int index = rE.RE.U;
				// Only nodes that absorbed at least one leaf yield a component, and V adds the
				// node itself to it.
				if (xResult[index].Count > 0)
				{
					xResult[index].V(rE.RE);
					comps.M(xResult[index]);
				}
				rE.G();
			}

			return (VSE[])comps.GE(new VSE[comps.Count]);
		}

		/// <summary>
		/// True only when K accepts the graph and no node has VE above P.
		/// </summary>
		public static bool R(Graph S, int P)
		{
			if (K(S))
			{
				NodeIterator nE = S.IS();
				while (nE.O)
				{
					if (nE.RE.VE > P)
					{
						return false;
					}
					nE.G();
				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts when CS is set, or when XE equals ES + 1, exactly one node has FE 0, all others
		/// have FE 1, and PEE.T agrees.
		/// </summary>
		public static bool K(Graph S)
		{
			if (S.CS)
			{
				return true;
			}

			if (S.XE != S.ES + 1)
			{
				return false;
			}
		  
			bool hasminus2 = false;
			NodeIterator nE = S.IS();
			while (nE.O)
			{
				if (nE.RE.FE != 0)
				{
					KSE node = nE.RE;
					if (node.FE != 1)
					{
						return false;
					}
				}
				else
				{
					// A second node with FE 0 rejects at once. A graph with no such node fails the
					// final check.
					if (hasminus2)
					{
						return false;
					}
					hasminus2 = true;
				}
				nE.G();
			}
		  
			return PEE.T(S) && hasminus2;
		}

		/// <summary>
		/// Applies the same count test as K, then runs a TreeChecker traversal from which any
		/// exception means false.
		/// </summary>
		public static bool F(Graph S)
		{
			if (S.CS)
			{
				return true;
			}

			if (S.XE != S.ES + 1)
			{
				return false;
			}

			TreeChecker checker = new TreeChecker();
			try
			{
				checker.NE(S);
			}
			catch (InvalidGraphStructureException)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rejects any node with FE above 1, then defers to CEE.S.
		/// </summary>
		public static bool V(Graph S)
		{
			if (S.CS)
			{
				return true;
			}

			NodeIterator nE = S.IS();
			while (nE.O)
			{
				if (nE.RE.FE <= 1)
				{
					nE.G();
				}
				else
				{
					return false;
				}
			}
			return CEE.S(S);
		}

		/// <summary>
		/// P chooses between V(S) and VBE.L(S, false).G. A set CS flag returns true before either
		/// runs.
		/// </summary>
		public static bool V(Graph S, bool P)
		{
			if (S.CS)
			{
				return true;
			}

			if (P)
			{
				return V(S);
			}

			return VBE.L(S, false).G;
		}

		/// <summary>
		/// With P false, collects nodes whose KE is 1; with P true, nodes whose VE is 0.
		/// </summary>
		public static VSE I(Graph S, bool P)
		{
			VSE xResult = new VSE();
			NodeIterator x = S.IS();

			while (x.O)
			{
				corNode xcur = x.RE;

				if (!P)
				{
					if (xcur.KE == 1)
					{
						xResult.M(xcur);
					}
				}
				else
				{
					if (xcur.VE == 0)
						xResult.M(xcur);
				}

				x.G();
			}

			return xResult;
		}

		/// <summary>
		/// A graph with XE 1 returns TS directly. Otherwise MX.S receives the KE-1 nodes from I,
		/// and GS of the last array element is returned.
		/// </summary>
		public static KSE Z(Graph S)
		{
			if (S.XE == 1)
			{
				return S.TS;
			}
			else
			{
				VSE[] compsArray = MX.S(S, I(S, false));
				VSE lastComp = compsArray[compsArray.Length - 1];
				return lastComp.GS();
			}
		}

		/// <summary>
		/// Returns the single node with FE 0 if exactly one exists, else the single node with VE 0,
		/// else the node D picks. Both passes reuse one iterator, calling BE first.
		/// </summary>
		public static KSE Q(Graph S)
		{
			NodeIterator nE = S.IS();

			KSE aNode = null;
			int count = 0;

			nE.BE();
			while (nE.O)
			{
				if (nE.RE.FE == 0)
				{
					aNode = nE.RE;
					count++;
				}
				nE.G();
			}

			if (count == 1)
			{
				return aNode;
			}

			count = 0;
			nE.BE();
			while (nE.O)
			{
				if (nE.RE.VE == 0)
				{
					aNode = nE.RE;
					count++;
				}
				nE.G();
			}

			if (count == 1)
			{
				return aNode;
			}
			else
			{
				return D(S);
			}
		}

		public static UBE M(Graph S)
		{
			return M(S, Q(S));
		}

		/// <summary>
		/// Supplies a NodeMap backed by a fresh int array sized by S.BS to receive each node's
		/// value.
		/// </summary>
		public static KSE D(Graph S)
		{
			int[] xHeights = new int[S.BS];
			NodeMap x = TJC.S(xHeights);
			return D(S, x);
		}

		/// <summary>
		/// Scores every node reachable from TS, writes the scores into P and returns the highest.
		/// Here XE, not BS, selects recursion.
		/// </summary>
		public static KSE D(Graph S, NodeOrder P)
		{
			corNode start = S.TS;
			int[] h = new int[S.BS];
			// h serves as the size table; each child's entry is written before its parent reads
			// it, so the -1 fill is never summed.
			JVC.P(h, -1);

			// M collects the tree edges reachable from start and applies S.UE to each; the loop at
			// the end applies S.UE to the same edges once more.
			UBE comps = M(S, start);
			Boolean recursive = S.XE <= MAX_RECURSION_DEPTH;

			corNode result;
			if (recursive)
			{
				// A one-element array lets the recursion hand the best node back to this caller.
				KSE[] best = new KSE[1];
				ComputeRootValues(start, P, best, h, -1);
				result = best[0];
			}
			else
			{
				result = FindRootIteratively(start, P);
			}

			Entry iter = comps.DS();
			while (iter.O)
			{
				S.UE(iter.PE);
				iter.G();
			}

			return result;
		}

		/*
		* Computes subtree sizes and node values recursively below the given node.
		* Returns the largest node value found so far.
		*/
		private static int ComputeRootValues(corNode node, NodeOrder values, KSE[] best, int[] sizes, int max)
		{
			// xResult becomes the total size of the child subtrees, computed depth-first while max
			// is threaded through the calls.
			int xResult = 0;
			corEdge t = node.AE;
			while (t != null)
			{
				corNode x = t.G;
				int childMax = ComputeRootValues(x, values, best, sizes, max);
				if (childMax > max)
				{
					max = childMax;
				}

				xResult += sizes[x.U];

				t = t.SE;
			}

			// The value is below-times-rest plus the product for each pair of child subtrees. On a
			// path a-b-c from a with XE 3, c scores 0, b scores 1*(3-1-1)=1 and a scores
			// 2*(3-1-2)=0, so b is chosen.
			int nodeValue = xResult * (node.H.XE - 1 - xResult);
			t = node.AE;
			while (t != null)
			{
				KSE x = t.G;
				corEdge other = t.SE;
				while (other != null)
				{
					KSE y = other.G;
					nodeValue += sizes[x.U] * sizes[y.U];
					other = other.SE;
				}

				t = t.SE;
			}

			values.G(node, nodeValue);

			// The size is stored after the value is computed, since the value uses the child sizes
			// and the parent later reads this one.
			sizes[node.U] = xResult + 1;

			// The strict comparison keeps, on ties, the node that finished first in this
			// post-order walk.
			if (nodeValue > max)
			{
				max = nodeValue;
				best[0] = node;
			}

			return max;
		}

		/*
		* Non-recursive variant: computes subtree sizes and node values and
		* returns the node with the largest value.
		*/
		private static KSE FindRootIteratively(KSE root, NodeOrder values)
		{
			int best = -1;
			corNode result = root;
			int nodeCount = root.H.XE;
			NodeMap sizes = IntArrays.L();
			// Each node reads its children's sizes from the map, so children must come before
			// their parent in this sequence.
			NodeIterator nodes = CollectLevelOrder(root).OS();
			while (nodes.O)
			{
				corNode v = nodes.RE;
				int value = 0;
				int size = 0;

				corEdge ee = v.AE;

				/* compute size of subtree */
				while (ee != null)
				{
					size += sizes.J(ee.G);
					corEdge other = ee.SE;
					while (other != null)
					{
						value += sizes.J(ee.G) * sizes.J(other.G);
						other = other.SE;
					}
					ee = ee.SE;
				}

				// Uses the same formula as the recursive version, with the pair products summed in
				// the loop above.
				value += size * (nodeCount - 1 - size);

				/* mark node with size */
				sizes.G(v, size + 1);

				values.G(v, value);

				if (value > best)
				{
					best = value;
					result = v;
				}

				nodes.G();
			}
			return result;
		}

		/// <summary>
		/// Traverses from P with TreeEdgeCollector, then applies S.UE to every collected edge
		/// before returning them.
		/// </summary>
		public static UBE M(Graph S, KSE P)
		{
			UBE xResult = new UBE();
			UX x = new TreeEdgeCollector(xResult);
			x.SE = false;
			x.NE(S, P);

			Entry xEntry = xResult.DS();
			while (xEntry.O)
			{
				S.UE(xEntry.PE);
				xEntry.G();
			}

			return xResult;
		}

		/// <summary>
		/// Adds every descendant of S, but not S itself, into P, which is why callers add S first.
		/// When S.H.BS exceeds MAX_RECURSION_DEPTH, a work set replaces recursion.
		/// </summary>
		public static void H(KSE S, VSE P)
		{
			if (S.H.BS > MAX_RECURSION_DEPTH)
			{
				// non-recursive solution
				CollectDescendantsIteratively(S, P);
				return;
			}
			// recursive solution
			CollectDescendantsRecursively(S, P);
		}

		private static void CollectDescendantsRecursively(KSE node, Set result)
		{
			NodeIterator xNodeIterator = node.YE();
			while (xNodeIterator.O)
			{
				KSE xCurrent = xNodeIterator.RE;
				result.I(xCurrent);
				CollectDescendantsRecursively(xCurrent, result);
				xNodeIterator.G();
			}
		}

		private static void CollectDescendantsIteratively(KSE node, Set result)
		{
			// The work set starts with S's YE children, and each popped node's further children
			// come from its ZE edge and the NE chain.
			VSE xVWay = new VSE(node.YE());

			while (!xVWay.G)
			{
				KSE xStacknode = xVWay.XS();
				result.I(xStacknode);

				corEdge xNE = xStacknode.ZE;
				while (xNE != null)
				{
					xVWay.EE(xNE.G);
					xNE = xNE.NE;
				}
			}
		}

		/// <summary>
		/// Finds a common ancestor of the nodes in T below root P, climbing with GetParent. An
		/// empty T yields null, and meeting P in T yields P.
		/// </summary>
		public static KSE O(Graph S, KSE P, bool L, VSE T)
		{
			if (T.Count == 0)
			{
				return null;
			}

			int[] heights = new int[S.XE];
			NodeIterator rootseq = T.OS();

			KSE n_hat = rootseq.RE;
			if (n_hat == P)
			{
				return P;
			}

			// Marks the first node's path with levels rising toward P: for d, c, b, P this gives
			// 1, 2, 3, 4, and ancestor starts at c.
			int level = 1;
			while (n_hat != P)
			{
				heights[n_hat.U] = level++;
				n_hat = GetParent(n_hat, L);
			}
			heights[n_hat.U] = level;

			KSE ancestor = GetParent(rootseq.RE, L);
			rootseq.G();

			// The loop also ends once ancestor reaches P.
			while (ancestor != P && rootseq.O)
			{
				n_hat = rootseq.RE;
				if (n_hat == P)
				{
					return P;
				}

				// A lower node climbs, stamping unmarked nodes with 1, until it reaches a marked
				// one; that node replaces ancestor if it is not a 1-stamp and sits higher. In the
				// example, e under b climbs to b, and 3 > 2 makes b the ancestor.
				if (heights[n_hat.U] < heights[ancestor.U])
				{
					while (heights[n_hat.U] == 0)
					{
						heights[n_hat.U] = 1;
						n_hat = GetParent(n_hat, L);
					}

					if (heights[n_hat.U] != 1 && heights[n_hat.U] > heights[ancestor.U])
					{
						ancestor = n_hat;
					}
				}
				else
				{
					ancestor = GetParent(n_hat, L);
				}

				rootseq.G();
			}
			return ancestor;
		}

		/*
		* Compute the ancestor of a node
		*/
		private static KSE GetParent(KSE node, bool directed)
		{
			// Undirected: the parent is the G end of the node's first AE edge. Directed: it is the
			// O end of its IE edge.
			if (!directed)
			{
				return node.AE.G;
			}
			else
			{
				return node.IE.O;
			}
		}

		/// <summary>
		/// Stores each node's height into P, with leaves at 1, rooted at Q(S).
		/// </summary>
		public static void G(Graph S, NodeMap P)
		{
			KSE xcur = Q(S);
			if (S.BS <= MAX_RECURSION_DEPTH)
			{
				ComputeHeights(xcur, P);
			}
			else
			{
				ComputeHeightsIteratively(xcur, P);
			}
		}

		/// <summary>
		/// Stores each node's subtree size, counting the node itself, into P, rooted at Q(S).
		/// </summary>
		public static void W(Graph S, NodeMap P)
		{
			KSE xcur = Q(S);
			
			if (S.BS <= MAX_RECURSION_DEPTH)
			{
				ComputeSubtreeSizes(xcur, P);
			}
			else
			{
				ComputeSubtreeSizesIteratively(xcur, P);
			}
		}

		/*
		* Computes the subtree size of every node below the given node.
		*/
		private static int ComputeSubtreeSizes(KSE node, NodeMap result)
		{
			int size = 1;
			corEdge ee = node.AE;
			while (ee != null)
			{
				corNode x = ee.G;
				size = size + ComputeSubtreeSizes(x, result);
				ee = ee.SE;
			}

			result.G(node, size);
			return size;

		}

		private static int ComputeHeights(KSE node, NodeMap result)
		{
			int height = 0;
			corEdge ee = node.AE;
			while (ee != null)
			{
				corNode x = ee.G;
				height = System.Math.Max(height, ComputeHeights(x, result));
				ee = ee.SE;
			}

			result.G(node, height + 1);
			return height + 1;
		}

		/// <summary>
		/// Gathers every node reachable through AE/SE child edges using V. The iterative callers
		/// need each child to appear before its parent.
		/// </summary>
		private static Set CollectLevelOrder(KSE root)
		{
			VSE xResult = new VSE();
			VSE xtodo = new VSE(root);
			while (!xtodo.G)
			{
				KSE vcur = xtodo.XS();
				xResult.V(vcur);

				// add all children
				corEdge ee = vcur.AE;
				while (ee != null)
				{
					xtodo.EE(ee.G);
					ee = ee.SE;
				}
			}
			return xResult;
		}

		private static void ComputeHeightsIteratively(KSE root, NodeMap result)
		{
			NodeIterator nodes = CollectLevelOrder(root).OS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				// Adds 1 to the node's value and lifts the parent to the larger of the two. With
				// entries starting at zero and children first, a leaf ends at 1 and a parent at
				// its tallest child plus 1.
				result.G(node, result.J(node) + 1);
				if (node.IE != null)
				{
					KSE anchestor = node.IE.O;
					int depth = System.Math.Max(result.J(anchestor), result.J(node));
					result.G(anchestor, depth);
				}
				nodes.G();
			}
		}

		private static void ComputeSubtreeSizesIteratively(KSE root, NodeMap result)
		{
			NodeIterator nodes = CollectLevelOrder(root).OS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				result.G(node, result.J(node) + 1);
				if (node.IE != null)
				{
					KSE anchestor = node.IE.O;
					// Children add finished sizes into the parent, which then adds 1 for itself,
					// so a parent of two leaves reaches 2 and then 3.
					int sum = result.J(anchestor) + result.J(node);
					result.G(anchestor, sum);
				}
				nodes.G();
			}
		}

		/// <summary>
		/// Makes F fail: EE with L false and every TE call throw InvalidGraphStructureException.
		/// </summary>
		internal class TreeChecker : UX
		{
			public TreeChecker()
			{
				SE = false;
			}

			protected override void EE(ABE S, KSE P, bool L)
			{
				if (!L)
				{
					throw new InvalidGraphStructureException(null);
				}
			}

			protected override void TE(KSE S)
			{
				throw new InvalidGraphStructureException(null);
			}
		}

		private sealed class TreeEdgeCollector : UX
		{
			private readonly UBE edges;
			public TreeEdgeCollector(UBE edges)
			{
				this.edges = edges;
			}

			protected override void EE(ABE edge, KSE node, bool treeEdge)
			{
				// Keeps only tree edges whose O end is the node being visited.
				if (treeEdge && edge.O == node)
					edges.EE(edge);
			}
		}
	}
}
