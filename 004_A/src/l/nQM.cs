/*
 * Lays out a tree in two recursive passes from the node zs reports: r records each node's subtree
 * extent in sizeMap bottom-up, then Y positions children top-down from their parent's coordinates.
 * A node whose entry under key l is the very object g stacks its children in a column through E
 * and Ad; every other node, including each one when no map exists, lines them up in a row through
 * v and AA. iU rejects non-trees, releases sizeMap afterward, and then passes each edge taken from
 * changedEdges to sU.k.
 */
namespace l {
	public class nQM:Tj {
		public static readonly object l="y.layout.tree.HVTreeLayouter.SUBTREE_ORIENTATION";
		public static readonly object g="y.layout.tree.HVTreeLayouter.VERTICAL_SUBTREE";
		public static readonly object cme="y.layout.tree.HVTreeLayouter.HORIZONTAL_SUBTREE";
		private DC sizeMap;
		private zs treeInfo;
		private double horizontalSpacing=10;
		private double verticalSpacing=10;
		private System.Collections.IComparer comparer=null;
		protected pn X=null;
		public nQM() {
			sf stage=this.x;
			if(stage is aV) {
				((aV)stage).E=false;
			}
		}
		public virtual double b {
			get {
				return horizontalSpacing;
			}
			set {
				horizontalSpacing=value;
			}
		}
		public virtual double a {
			get {
				return verticalSpacing;
			}
			set {
				verticalSpacing=value;
			}
		}
		public override void iU(pn graph) {
			if(!QR.h(graph)) {
				throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
			}
			sU.t(graph);
			X=graph;
			De changedEdges=QR.Z(graph);
			treeInfo=new zs(graph);
			DH root=treeInfo.b();
			sizeMap=graph.EX();
			r(root);
			this.Y(root);
			((zaldaNia.jalsaTro.Algorithms.Graph)graph).nk(sizeMap);
			while(!changedEdges.S) {
				sU.k(graph.nC(changedEdges.v()));
			}
		}
		public override bool ie(pn a) {
			return QR.h(a);
		}
		protected virtual bool L(DH node) {
			// q is the exact negation of L, so the q branches in Y and r run for every node L
			// rejects; g is matched by reference.
			DD map=X.nO(l);
			if(map==null) {
				return false;
			}
			return map.l(node)==g;
		}
		protected virtual bool q(DH node) {
			DD map=X.nO(l);
			if(map==null) {
				return true;
			}
			return map.l(node)!=g;
		}
		internal virtual void Y(DH node) {
			if(L(node)) {
				Ad(node);
			}else if(q(node)) {
				AA(node);
			}
		}
		internal virtual void r(DH node) {
			if(L(node)) {
				E(node);
			}else if(q(node)) {
				v(node);
			}
		}
		internal virtual void v(DH node) {
			nQM.SubtreeSize size=new nQM.SubtreeSize();
			size.width=X.I(node);
			size.height=X.t(node);
			sizeMap.U(node,size);
			if(!treeInfo.L(node)) {
				double maxHeight=0;
				double sumWidth=0;
				DM eit=GetChildCursor(node);
				while(eit.r) {
					DH child=eit.c;
					r(child);
					nQM.SubtreeSize childSize=(nQM.SubtreeSize)sizeMap.l(child);
					maxHeight=nfM.l(maxHeight,childSize.height,'ŕ',355);
					// Every child adds its width plus horizontalSpacing, the gap after the last
					// child included. Example: a node 30 wide with subtrees 50 and 40 wide ends up
					// 140 wide.
					sumWidth+=childSize.width+horizontalSpacing;
					eit.e();
				}
				size.height=size.height+verticalSpacing+maxHeight;
				size.width+=sumWidth;
			}
		}
		internal virtual void E(DH node) {
			nQM.SubtreeSize size=new nQM.SubtreeSize();
			size.width=X.I(node);
			size.height=X.t(node);
			sizeMap.U(node,size);
			if(!treeInfo.L(node)) {
				double maxWidth=0;
				double sumHeight=0;
				DM eit=GetChildCursor(node);
				while(eit.r) {
					DH child=eit.c;
					r(child);
					nQM.SubtreeSize childSize=(nQM.SubtreeSize)sizeMap.l(child);
					maxWidth=nfM.l(maxWidth,childSize.width,'˲',708);
					// Mirrors v with the axes swapped, summing child heights plus verticalSpacing.
					sumHeight+=childSize.height+verticalSpacing;
					eit.e();
				}
				size.width=size.width+horizontalSpacing+maxWidth;
				size.height+=sumHeight;
			}
		}
		protected virtual DM GetChildCursor(DH node) {
			// With a comparer set, it is passed to node.G before the cursor is taken; with null
			// the node is not touched.
			if(comparer!=null) {
				node.G(comparer);
			}
			return node.WQ();
		}
		public virtual System.Collections.IComparer m {
			get {
				return comparer;
			}
			set {
				comparer=value;
			}
		}
		internal virtual void Ad(DH node) {
			double y0=X.Y(node)+X.t(node)+verticalSpacing;
			double x=X.G(node)+X.I(node)+horizontalSpacing;
			Di eit=node.WM();
			while(eit.r) {
				Dp edge=eit.T;
				DH child=edge.A;
				nQM.SubtreeSize childSize=(nQM.SubtreeSize)sizeMap.l(child);
				// Each child is placed before Y recurses into it, because its own children are
				// positioned from its coordinates; y0 then moves past the child's whole subtree
				// height plus verticalSpacing.
				X.R(child,x,y0);
				y0+=childSize.height+verticalSpacing;
				Y(child);
				se points=X.nC(edge);
				points.Dp();
				points.nn(X.k(node),X.r(child));
				eit.e();
			}
		}
		internal virtual void AA(DH node) {
			double y0=X.Y(node)+X.t(node)+verticalSpacing;
			double x=X.G(node)+X.I(node)+horizontalSpacing;
			Di eit=node.WM();
			while(eit.r) {
				Dp edge=eit.T;
				DH child=edge.A;
				nQM.SubtreeSize childSize=(nQM.SubtreeSize)sizeMap.l(child);
				X.R(child,x,y0);
				// Here x advances by the child's subtree width instead, so siblings sit side by
				// side at y0.
				x+=childSize.width+horizontalSpacing;
				Y(child);
				se points=X.nC(edge);
				points.Dp();
				points.nn(X.k(child),X.r(node));
				eit.e();
			}
		}
		internal sealed class SubtreeSize {
			internal double width;
			internal double height;
		}
	}
}
