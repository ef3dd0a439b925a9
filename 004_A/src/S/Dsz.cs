/*
 * Tree layout in which each node's children go either in a row (DD, advancing by each subtree's
 * Width) or in a column (DL, advancing by Height), chosen per node through the cvs provider. eh
 * checks the graph and stores it in cvv for the helpers. It then runs phase I, P, from the root to
 * store every subtree's size in subtreeInfos, followed by phase II, X, which positions the
 * children. P must finish before X, because X reads every child's NPa.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace S
{
	public class Dsz : Oq
	{
		private eX subtreeInfos;
		private bC tree;
		protected KX cvv;
		private IComparer comparer;
		private double horizontalSpacing;
		private double verticalSpacing;
		public Dsz() : base()
		{
			horizontalSpacing = 10.0;
			verticalSpacing = 10.0;
			Rn layout = q;
			if (layout is OT)
			{
				((OT)layout).M = false;
			}
		}
		public virtual double p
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

		public virtual double O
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

		public override void eh(KX graph)
		{
			if (!MP.U(graph))
			{
				throw new InvalidGraphStructureException("Graph is not a tree");
			}
			RG.Q(graph);
			cvv = graph;
			eM nodeIt = MP.Na(graph);
			tree = new bC(graph);
			eP root = tree.b();
			subtreeInfos = graph.pN();
			P(root);
			X(root);
			graph.DX(subtreeInfos);
			// Each element that v takes from the MP.Na list goes through Oi to RG.r, until E is
			// true.
			while (!nodeIt.E)
			{
				RG.r(graph.Oi(nodeIt.v()));
			}
		}

		public virtual IComparer S
		{
			get
			{
				return comparer;
			}
			set
			{
				comparer = value;
			}
		}

		// #########################################
		// ## The orientation policies
		// #########################################
		// return true if subtrees should put beside.
		protected virtual bool K(eP node)
		{
			// The value is compared with r by reference, since both sides are typed object, so an
			// equal string held in another instance does not count.
			Db subtreePolicy = cvv.Od(cvs);
			if (subtreePolicy == null)
			{
				return false;
			}
			return subtreePolicy.u(node) == r;
		}

		// return true if subtrees should put below
		protected virtual bool n(eP node)
		{
			// When a provider exists, this is the exact complement of K; without one, every node
			// is treated as a row, so P and X always take one of their two branches here.
			Db subtreePolicy = cvv.Od(cvs);
			if (subtreePolicy == null)
			{
				return true;
			}
			return subtreePolicy.u(node) != r;
		}

		public override bool eA(KX graph)
		{
			return MP.U(graph);
		}

		// ************************************************
		//    phase II: place the children of every node
		// ************************************************
		internal virtual void X(eP node)
		{
			if (K(node))
			{
				DL(node);
			}
			else if (n(node))
			{
				DD(node);
			}
		}

		// ************************************************
		//    phase I : compute the size of every subtree
		// ************************************************
		internal virtual void P(eP node)
		{
			if (K(node))
			{
				H(node);
			}
			else if (n(node))
			{
				M(node);
			}
		}

		// ************************************************
		//    Layout sub component for horizontal subtree
		// ************************************************
		internal virtual void M(eP node)
		{
			// Sizes a row of children: width adds each child's Width plus horizontalSpacing, and
			// height adds verticalSpacing plus PR.x folded over the child heights. Example: a node
			// 30 wide with children 40 and 50 and spacing 10 ends up 30 + 40 + 10 + 50 + 10 = 140
			// wide.
			NPa nodeInfo = new NPa();
			nodeInfo.Width = cvv.J(node);
			nodeInfo.Height = cvv.Y(node);
			subtreeInfos.h(node, nodeInfo);
			if (!tree.L(node))
			{
				double maxw = 0;
				double tw = 0;
				eR child = v(node);
				while (child.L)
				{
					eP childNode = child.A;
					// The child is sized first, so its NPa exists when it is read on the next
					// line.
					P(childNode);
					NPa childInfo = (NPa)(subtreeInfos.u(childNode));
					maxw = PR.x(maxw, childInfo.Height, 38, 64);
					tw = tw + childInfo.Width + horizontalSpacing;
					child.h();
				}
				nodeInfo.Height = nodeInfo.Height + verticalSpacing + maxw;
				nodeInfo.Width = nodeInfo.Width + tw;
			}
		}

		// ************************************************
		//   Layout sub component for vertical subtree
		// ************************************************
		internal virtual void H(eP node)
		{
			// Mirror of M for a column: heights add per child with verticalSpacing, and width adds
			// horizontalSpacing plus PR.x folded over the child widths.
			NPa nodeInfo = new NPa();
			nodeInfo.Width = cvv.J(node);
			nodeInfo.Height = cvv.Y(node);
			subtreeInfos.h(node, nodeInfo);
			if (!tree.L(node))
			{
				double maxh = 0;
				double th = 0;
				eR child = v(node);
				while (child.L)
				{
					eP childNode = child.A;
					P(childNode);
					NPa childInfo = (NPa)(subtreeInfos.u(childNode));
					maxh = PR.x(maxh, childInfo.Width, 677, 707);
					th = th + childInfo.Height + verticalSpacing;
					child.h();
				}
				nodeInfo.Width = nodeInfo.Width + horizontalSpacing + maxh;
				nodeInfo.Height = nodeInfo.Height + th;
			}
		}

		protected virtual eR v(eP node)
		{
			if (comparer != null)
			{
				// When comparer is set, it is handed to the node's c before iteration; when it is
				// null, De's order is kept.
				node.c(comparer);
			}
			return node.De();
		}

		/// <summary>
		/// Stacks children with x fixed and y advanced by each stored Height plus verticalSpacing;
		/// for example, heights 20 and 30 with spacing 10 put the second child 30 below the first.
		/// </summary>
		internal virtual void DL(eP node)
		{
			NPa nodeInfo = (NPa)(subtreeInfos.u(node));
			double y = cvv.M(node) + cvv.Y(node) + verticalSpacing;
			double x = cvv.g(node) + cvv.J(node) + horizontalSpacing;
			eD outit = node.I();
			while (outit.L)
			{
				Dz edge = outit.h;
				eP target = edge.J;
				NPa targetInfo = (NPa)(subtreeInfos.u(target));
				// The position is set before X recurses, because the child's own children are
				// placed from the child's new location.
				cvv.T(target, x, y);
				y = y + targetInfo.Height + verticalSpacing;
				X(target);
				Ra path = cvv.Oi(edge);
				// SR resets the edge path, which then gets one point combining the node's U with
				// the target's Q; DD combines the target's U with the node's Q instead.
				path.SR();
				path.OO(cvv.U(node), cvv.Q(target));
				((Df)outit).h();
			}
		}

		internal virtual void DD(eP node)
		{
			NPa nodeInfo = (NPa)(subtreeInfos.u(node));
			double y = cvv.M(node) + cvv.Y(node) + verticalSpacing;
			double x = cvv.g(node) + cvv.J(node) + horizontalSpacing;
			eD outit = node.I();
			while (outit.L)
			{
				Dz edge = outit.h;
				eP target = edge.J;
				NPa targetInfo = (NPa)(subtreeInfos.u(target));
				cvv.T(target, x, y);
				// Each sibling starts after the full Width stored for the previous subtree plus
				// horizontalSpacing.
				x = x + targetInfo.Width + horizontalSpacing;
				X(target);
				Ra path = cvv.Oi(edge);
				path.SR();
				path.OO(cvv.U(target), cvv.Q(node));
				((Df)outit).h();
			}
		}

		// #########################################
		// ## Orientation policies
		// #########################################

		// Place child subtrees on the right side
		public static readonly object r = "y.layout.tree.HVTreeLayouter.VERTICAL_SUBTREE";
		// Place child subtrees on the bottom side
		public static readonly object N = "y.layout.tree.HVTreeLayouter.HORIZONTAL_SUBTREE";
		// the value of this data provider determines the subtree orientation
		public static readonly object cvs = "y.layout.tree.HVTreeLayouter.SUBTREE_ORIENTATION";

		/// <summary>
		/// After phase I, holds a node's own size plus the size of everything below it.
		/// </summary>
		internal sealed class NPa
		{
			internal double Width;
			internal double Height;
		}
	}
}
