/*
 * Manages hints around layering: it removes hinted nodes and edges before layering and restores
 * them afterwards, writes layer indices into graph maps, prunes bends and groups hints. The
 * removal methods (138, 196) sort hinted nodes and edges into the buckets of an EGT. Code-0 nodes
 * go to S and their edges to Q. The other hinted edges go to Q or Z. The restore methods (232,
 * 266) re-add S nodes, then Q edges, then run the layerer, then re-add Z edges, so they expect an
 * EGT filled by one of the removal methods. The nested BZT creates dummy nodes for edges,
 * registers them in the graph and its layers, and later folds them back into the edge's bends.
 */
using System;
using System.Collections;
using YG = zaldaNia.jalsaTro.Algorithms.Graph;
namespace A{
	public partial class HIT:XM{
		/// <summary>
		/// Returns true when the entry in info touches a hinted or marked element, and the sbyte QT
		/// code picks the fields checked. Code 1 checks info.O's hint and both ends of that edge.
		/// Codes 8 and 9 check info.K, info.O's hint, then the L (code 8) or J (code 9) end of the
		/// first edge in info.J. Code 10 checks info.O, then the first two edges in info.J, each by
		/// hint and by its end opposite node. Code 15 always counts, and any other code returns
		/// false.
		/// </summary>
		private static bool S(VE node,NIT info,CIT infos,FD hints,ZE marked){
			sbyte type=(sbyte)info.QT;
			if (type==1){
				TD edge=info.O;
				if (hints.K(edge)!=null){
					return true;
				}
				return marked.F(edge.L) || marked.F(edge.J);
			}
			switch (type){
			case 8:
				if (marked.F(info.K)){
					return true;
				}
				if ((HIT.OZT)hints.K(info.O)!=null){
					return true;
				}
				return marked.F(((TD)info.J.I).L);
			case 9:
				if (marked.F(info.K)){
					return true;
				}
				if ((HIT.OZT)hints.K(info.O)!=null){
					return true;
				}
				return marked.F(((TD)info.J.I).J);
			case 10:
				if (hints.K(info.O)!=null){
					return true;
				}
				IE cell=info.J;
				TD first=(TD)cell.I;
				if ((HIT.OZT)hints.K(first)!=null){
					return true;
				}
				if (marked.F(first.V(node))){
					return true;
				}
				TD second=(TD)cell.Z().I;
				if ((HIT.OZT)hints.K(second)!=null){
					return true;
				}
				return marked.F(second.V(node));
			case 15:
				return true;
			}
			return false;
		}
		private void S(HIT.EGT descriptors,CD marks,TWT graph,BIT layers,CIT infos){
			int i=0;
			while (i<descriptors.T.Count){
				VE node=(VE)descriptors.T.GQ(i);
				// A node already in the graph is skipped, so a repeated entry is inserted, layered
				// and marked only once.
				if (!(graph.IQ(node))){
					graph.AT(node);
					// The layer index comes from the node's stored info F, so infos must still
					// hold an entry for the node.
					layers.G(infos.Z(node).F).W(node);
					marks.D(node,true);
				}
				i++;
			}
			int j=0;
			while (j<descriptors.Z.Count){
				TD edge=(TD)descriptors.Z.GQ(j);
				graph.AT(edge);
				// After an edge is re-added, H is called on its CZ list, which CT treats as the
				// edge's bend list.
				graph.CZ(edge).H();
				j++;
			}
		}
		protected virtual void FE(TWT graph,BIT layers){
			FD map=graph.WT(ZZ);
			// Nothing is written when the graph has no ZZ map.
			if (map!=null){
				bool isNodeMap=map is CD;
				// index counts only layers that are not skipped. With layers [plain, FQT.Q,
				// plain], nodes of the first layer get 0 and nodes of the third get 1.
				int index=0;
				int i=0;
				while (i<layers.H()){
					MIT layer=layers.G(i);
					if (layer.F==FQT.Q || layer.F==FQT.Z){
						i++;
						continue;
					}
					IE cell=layer.K.UT;
					while (cell!=null){
						VE node=(VE)cell.I;
						// A CD map takes the index directly. Any other map only updates values
						// that are YIT, and other values are left alone.
						if (isNodeMap){
							((CD)(object)map).J(node,index);
						} else {
							object value=map.K(node);
							if (value is YIT){
								((YIT)value).Q=index;
							}
						}
						cell=cell.Z();
					}
					index++;
					i++;
				}
			}
		}
		protected virtual void CE(TWT graph,BIT layers,CIT infos){
			FD map=graph.WT(GZ);
			if (map!=null){
				bool isNodeMap=map is CD;
				int i=0;
				while (i<layers.H()){
					MIT layer=layers.G(i);
					if (layer.F==FQT.Q || layer.F==FQT.Z){
						i++;
						continue;
					}
					// The index restarts at 0 in each layer and advances only for nodes whose info
					// QT is 0. For a non-CD map it also needs a YIT to be updated. In a layer
					// holding normal, other, normal, the two normal nodes get 0 and 1.
					int index=0;
					IE cell=layer.K.UT;
					while (cell!=null){
						VE node=(VE)cell.I;
						NIT info=infos.Z(node);
						if ((sbyte)info.QT==0){
							if (isNodeMap){
								((CD)(object)map).J(node,index);
								index++;
							} else {
								object value=map.K(node);
								if (value is YIT){
									((YIT)value).Q=index;
									index++;
								}
							}
						}
						cell=cell.Z();
					}
					i++;
				}
			}
		}
		private HIT.EGT S(TWT graph,FD hints,TZT filter,FD keep){
			HIT.EGT result=new HIT.EGT();
			// All buckets stay empty when hints is null. Nodes that pass filter are sorted by hint
			// code: U 0 goes to S and U 1 goes to T.
			if (hints!=null){
				JD nodes=graph.CQ();
				while (nodes.L){
					VE node=nodes.WT;
					if (filter==null || !filter.WQ(node)){
						HIT.OZT hint=(HIT.OZT)hints.K(node);
						if (hint!=null){
							if (hint.U==0){
								result.S.F(node);
							} else if (hint.U==1){
								result.T.F(node);
							}
						}
					}
					nodes.J();
				}
				// Each S node loses all its edges into Q before the node itself is removed, so the
				// restore methods can re-add those edges once both ends are back.
				for (int i=0;i<result.S.Count;i++){
					VE node=(VE)result.S.GQ(i);
					KD edges=node.YT();
					while (edges.L){
						TD edge=edges.IT;
						result.Q.F(edge);
						graph.ET(edge);
						edges.J();
					}
					graph.ET(node);
				}
				for (int i=0;i<result.T.Count;i++){
					VE node=(VE)result.T.GQ(i);
					KD edges=node.YT();
					while (edges.L){
						TD edge=edges.IT;
						// T nodes stay in the graph, and only their edges outside keep move to Z.
						if (!keep.F(edge)){
							result.Z.F(edge);
							graph.ET(edge);
						}
						edges.J();
					}
				}
				// Remaining hinted edges not in keep are removed. Code 1 goes to Z and every other
				// code goes to Q.
				KD allEdges=graph.BQ();
				while (allEdges.L){
					TD edge=allEdges.IT;
					HIT.OZT hint=(HIT.OZT)hints.K(edge);
					if (!keep.F(edge) && hint!=null){
						if (hint.U==1){
							result.Z.F(edge);
						} else {
							result.Q.F(edge);
						}
						graph.ET(edge);
					}
					allEdges.J();
				}
			}
			return result;
		}
		/// <summary>
		/// Same split as the method above but without filter or keep. Only code-0 nodes are taken
		/// out, and T and Z stay empty.
		/// </summary>
		internal HIT.EGT T(TWT graph,FD hints){
			HIT.EGT result=new HIT.EGT();
			if (hints!=null){
				JD nodes=graph.CQ();
				while (nodes.L){
					VE node=nodes.WT;
					HIT.OZT hint=(HIT.OZT)hints.K(node);
					if (hint!=null && hint.U==0){
						result.S.F(node);
					}
					nodes.J();
				}
				for (int i=0;i<result.S.Count;i++){
					VE node=(VE)result.S.GQ(i);
					KD edges=node.YT();
					while (edges.L){
						TD edge=edges.IT;
						result.Q.F(edge);
						graph.ET(edge);
						edges.J();
					}
					graph.ET(node);
				}
				KD allEdges=graph.BQ();
				while (allEdges.L){
					TD edge=allEdges.IT;
					HIT.OZT hint=(HIT.OZT)hints.K(edge);
					// Hinted edges with code 1 stay in the graph, and the others go to Q.
					if (hint!=null && hint.U!=1){
						result.Q.F(edge);
						graph.ET(edge);
					}
					allEdges.J();
				}
			}
			return result;
		}
		/// <summary>
		/// Restores in a fixed order: S nodes, then Q edges whose ends are both present, then
		/// layering, then Z edges. Z edges are therefore absent while layerer.KB runs.
		/// </summary>
		internal void S(JL layerer,TWT graph,BIT layers,CIT infos,HIT.EGT descriptors,CD marks,ZE hints){
			HP cursor=descriptors.S.RT();
			while (cursor.W){
				VE node=(VE)cursor.O();
				graph.AT(node);
				marks.D(node,true);
			}
			int i=0;
			while (i<descriptors.Q.Count){
				TD edge=(TD)descriptors.Q.GQ(i);
				if (edge!=null && graph.IQ(edge.L) && graph.IQ(edge.J)){
					graph.AT(edge);
					// i is not advanced after ZQ because the next entry then sits at this index.
					// Edges with a missing end stay in the list.
					descriptors.Q.ZQ(i);
					continue;
				}
				i++;
			}
			// Layering runs only when S is non-empty, and a DTT layerer first receives hints
			// through ZD.
			if (descriptors.S.Count>0){
				if (layerer is DTT){
					((DTT)(object)layerer).ZD(hints);
				}
				layerer.KB(graph,layers,infos);
			}
			int j=0;
			while (j<descriptors.Z.Count){
				TD edge=(TD)descriptors.Z.GQ(j);
				if (graph.IQ(edge.L) && graph.IQ(edge.J)){
					graph.AT(edge);
					descriptors.Z.ZQ(j);
					continue;
				}
				j++;
			}
		}
		/// <summary>
		/// Group variant: only S nodes whose grouping.W equals parent are reinserted, and no DTT
		/// hints are passed. The Count test below still counts S nodes of every parent.
		/// </summary>
		internal void S(JL layerer,TWT graph,BIT layers,CIT infos,HIT.EGT descriptors,CD marks,CHZ grouping,VE parent){
			HP cursor=descriptors.S.RT();
			while (cursor.W){
				VE node=(VE)cursor.O();
				if (grouping.W(node)==parent){
					graph.AT(node);
					marks.D(node,true);
				}
			}
			int i=0;
			while (i<descriptors.Q.Count){
				TD edge=(TD)descriptors.Q.GQ(i);
				if (edge!=null && graph.IQ(edge.L) && graph.IQ(edge.J)){
					graph.AT(edge);
					descriptors.Q.ZQ(i);
					continue;
				}
				i++;
			}
			if (descriptors.S.Count>0){
				layerer.KB(graph,layers,infos);
			}
			int j=0;
			while (j<descriptors.Z.Count){
				TD edge=(TD)descriptors.Z.GQ(j);
				if (graph.IQ(edge.L) && graph.IQ(edge.J)){
					graph.AT(edge);
					descriptors.Z.ZQ(j);
					continue;
				}
				j++;
			}
		}
		/// <summary>
		/// Drops bends that lie almost on the straight line from the last kept point to the next
		/// point of the edge's OG path.
		/// </summary>
		protected virtual void BE(TWT graph){
			double tolerance=0.5D;
			KD edges=graph.BQ();
			while (edges.L){
				TD edge=edges.IT;
				EWT bends=graph.PZ(edge);
				if (bends.Z()>0){
					HD kept=new GET(bends.Z());
					VB path=graph.OG(edge);
					UB points=path.Q();
					AB point=(AB)points.QT;
					points.J();
					double previousX=point.Z;
					double previousY=point.G;
					if (points.L){
						point=(AB)points.QT;
						double currentX=point.Z;
						double currentY=point.G;
						points.J();
						while (points.L){
							AB next=(AB)points.QT;
							double nextX=next.Z;
							double nextY=next.G;
							// expectedX is the line's x at the current y. Previous (0,0), current
							// (5.2,10) and next (10,20) give 5, and the 0.2 gap is within
							// tolerance, so that bend is dropped. (6,10) would be kept.
							double expectedX=(previousX-nextX)*(currentY-nextY)/(previousY-nextY)+nextX;
							if (Math.Abs(expectedX-currentX)>tolerance){
								kept.F(point);
								// The anchor moves only when a point is kept, so a run of dropped
								// points is measured against the same anchor.
								previousX=currentX;
								previousY=currentY;
							}
							point=next;
							currentX=nextX;
							currentY=nextY;
							points.J();
						}
					}
					// The first and last path points are never added to kept. The bend list is
					// rewritten only when at least one bend was dropped.
					if (kept.Count<bends.Z()){
						bends.H();
						for (int i=0;i<kept.Count;i++){
							AB bend=(AB)kept.GQ(i);
							bends.U(bend.S,bend.T);
						}
					}
				}
				edges.J();
			}
		}
        /// <summary>
        /// Each flag reader uses true.Equals on a YD value, so only a boxed true counts and a
        /// missing or non-boolean value reads as false.
        /// </summary>
        private bool G()
        {
            return true.Equals(YD("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.enabled"));
		}
        private bool Z()
        {
            return
                true.Equals(YD("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.interEdgePromotionEnabled"));
		}
        private bool Q()
        {
            return true.Equals(YD("y.layout.hierarchic.incremental.HierarchicLayouter.considerGroupNodeEdges"));
		}
        private bool T()
        {
            return
                true.Equals(YD("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.compactionEnabled"));
		}
        private bool S()
        {
            return
                true.Equals(YD("y.layout.hierarchic.incremental.HierarchicLayouter.useAspectRatioLayerer"));
		}
        /// <summary>
        /// Converts the stored value through HUZ.W and casts the result to AJ.
        /// </summary>
        internal AJ I()
        {
            return
                (AJ)
                HUZ.W((IConvertible)
                       YD("y.layout.hierarchic.incremental.HierarchicLayouter.RecursiveGroupLayerer.alignment"));
		}
		private static void S(long value){
		}
		/// <summary>
		/// Creates the KZT on the first call and returns the same cached instance afterwards.
		/// </summary>
		public virtual WIT QP(){
			if (hd==null){
				hd=new HIT.KZT();
			}
			return hd;
		}
		public virtual XQT ZP(YG graph){
			return new XTQ(graph);
		}
		public virtual XIT GP(YG graph){
			return new MQQ(graph);
		}
		/// <summary>
		/// Merges child hints into group hints, and only when factory is set and CHZ.TT accepts the
		/// graph. Groups arrive in the order built by the method below. That order decides whether
		/// a child group's mixed flag is already set when its parent is visited.
		/// </summary>
		private static void S(TWT graph,TL factory,VOZ groupHandler,ZE marked,ZE hints){
			if (factory!=null && CHZ.TT(graph)){
				CHZ grouping=new CHZ(graph);
				TA mixedGroups=new TA();
				ZE mixed=EKZ.Q();
				TA groups=HIT.S(grouping);
				FD groupHints=graph.WT(TL.T);
				JD groupCursor=groups.AQ();
				while (groupCursor.L){
					VE group=groupCursor.WT;
					JA common=null;
					JD children=grouping.K(group).AQ();
					while (children.L){
						VE child=children.WT;
						// The hint is looked up for each child, falling back to the group hint
						// map. A group is mixed if any child is
						// already mixed or the hint's G differs from the first one.
						object value=hints.K(child)!=null?hints.K(child):groupHints.K(child);
						JA hint=(JA)value;
						if (mixed.F(child)){
							mixed.D(group,true);
							break;
						}
						if (hint!=null){
							if (common==null){
								common=hint;
							} else if (common.G!=hint.G){
								mixed.D(group,true);
								break;
							}
						}
						children.J();
					}
					// A mixed group marks all its members and is collected for groupHandler.P.
					if (mixed.F(group)){
						JD members=grouping.K(group).AQ();
						while (members.L){
							marked.D(members.WT,true);
							members.J();
						}
						mixedGroups.F(group);
					} else {
						// An unmixed group takes the shared hint, which is null if no child had
						// one. Members whose group hint has Z set get a new hint from factory.J.
						hints.R(group,common);
						JD members=grouping.K(group).AQ();
						while (members.L){
							VE member=members.WT;
							JA memberHint=(JA)groupHints.K(member);
							if (memberHint!=null && memberHint.Z){
								hints.R(member,factory.J(memberHint.G,memberHint.I));
							}
							members.J();
						}
					}
					groupCursor.J();
				}
				groupHandler.P(mixedGroups);
				grouping.V();
			}
		}
		/// <summary>
		/// Queue walk from the children of grouping.O that keeps only nodes passing grouping.M and
		/// expands only their children.
		/// </summary>
		private static TA S(CHZ grouping){
			TA result=new TA();
			TA queue=grouping.K(grouping.O);
			while (!queue.J){
				VE node=queue.VQ();
				if (grouping.M(node)){
					result.H(node);
					queue.M((WET)grouping.K(node));
				}
			}
			return result;
		}
		/// <summary>
		/// Orders by S.P value, larger first. Values 5 and 3 put the object with 5 first.
		/// </summary>
		private sealed class QZT:IComparer{
			private FD S;
			internal QZT(FD S){
				this.S = S;
			}
			public int Compare(object o1,object o2){
				int first=S.P(o1);
				int second=S.P(o2);
				return first>second?-1:first<second?1:0;
			}
		}
        private sealed class ZZT : RM
        {
            private readonly ZE G;
            private readonly FD I;
            public ZZT(ZE S, FD T)
            {
                G = S;
                I = T;
            }
            public override object K(object S)
            {
                return (G.F(S) ? (object) null : (I != null ? I.K(S) : null));
            }
		}
		/// <summary>
		/// Holds a QL, and Q tells the subclasses apart: IZT returns true and UZT returns false.
		/// </summary>
		private abstract class GZT{
			private QL hj;
			public abstract bool Q();
			public virtual QL S(){
				return hj;
			}
			public virtual void T(QL S){
				hj = S;
			}
		}
		private class IZT:HIT.GZT{
			internal IZT(QL S){
				T(S);
			}
			public override bool Q(){
				return true;
			}
		}
		private class UZT:HIT.GZT{
			private MIT S;
			internal UZT(MIT S){
				this.S = S;
			}
			public override bool Q(){
				return false;
			}
			/// <summary>
			/// Also writes the QL into the wrapped MIT's H.
			/// </summary>
			public override void T(QL S){
				base.T(S);
				this.S.H = S;
			}
		}
		/// <summary>
		/// Compares by the JA hint's G.F and falls back to Q indexed by the object's T.P when there
		/// is no hint. For example, o1 without a hint and with T.P 2 uses Q[2]. Ties fall to the
		/// T.P values.
		/// </summary>
		internal class HZT:IComparer{
			private FD S;
			private FD T;
			private int[] Q;
			internal HZT(FD S,FD T,int[] Q){
				this.S = S;
				this.T = T;
				this.Q = Q;
			}
			public virtual int Compare(object o1,object o2){
				int Z = T.P(o1);
				int G = T.P(o2);
				JA I=(JA)S.K(o1);
				JA U=(JA)S.K(o2);
				int H=I!=null?I.G.F:Q[Z];
				int O=U!=null?U.G.F:Q[G];
				int K=LV.W(H,O);
				return K==0?LV.W(Z,G):K;
			}
		}
        /// <summary>
        /// Q adds T unless it is null or the stored node, then always adds S, so the stored node is
        /// filtered only in the second position.
        /// </summary>
        private sealed class WZT : TZT.DQT
        {
            private readonly VE S;
            private readonly UIZ T;
            public WZT(VE S, UIZ T)
            {
                this.S = S;
                this.T = T;
            }
            public void Q(VE S, VE T)
            {
                if (T != null)
                {
                    if ((object)T != (object)this.S)
                    {
                        this.T.F(T);
                    }
                }
                this.T.F(S);
            }
		}
        /// <summary>
        /// F is true only for nodes that pass both grouping.M and grouping.P.
        /// </summary>
        private sealed class NZT : RM
        {
            private readonly CHZ G;
            public NZT(CHZ S)
            {
                G = S;
            }
            public override bool F(object S)
            {
                var a = (VE) S;
                return (G.M(a) && G.P(a));
            }
		}
		/// <summary>
		/// Stores a KQT as sbyte U, the value the removal methods compare with 0 and 1, and H casts
		/// it back.
		/// </summary>
		public sealed class OZT{
			internal readonly sbyte U;
			private OZT(KQT S){
				U = (sbyte)S;
			}
			public static readonly OZT S = new A.HIT.OZT(KQT.S);
			internal static readonly OZT T = new A.HIT.OZT(KQT.T);
			internal static readonly OZT Q = new A.HIT.OZT(KQT.Q);
			internal static readonly OZT Z = new A.HIT.OZT(KQT.Z);
			internal static readonly OZT G = new A.HIT.OZT(KQT.I);
			internal static readonly OZT I = new A.HIT.OZT(KQT.G);
			public KQT H{
				get{
					return (KQT)U;
				}
			}
		}
		/// <summary>
		/// Default WIT that ignores its argument and returns a fixed OZT per method.
		/// </summary>
		private sealed class KZT:WIT{
			public KZT(){
			}
			public object S(object S){
				return HIT.OZT.T;
			}
			public object T(object S){
				return HIT.OZT.Q;
			}
			public object I(TD S){
				return HIT.OZT.T;
			}
			public object U(TD S){
				return HIT.OZT.Q;
			}
			public object Q(object S){
				return HIT.OZT.Z;
			}
			public object Z(object S){
				return HIT.OZT.G;
			}
			public object G(object S){
				return HIT.OZT.I;
			}
		}
		internal sealed partial class BZT:KIT{
			/// <summary>
			/// Set to 0 and passed twice to IG for each new node, and used as the placeholder point
			/// in CT.
			/// </summary>
			private const double hk=0;
			private readonly TWT hl;
			private readonly CIT Q;
			private FIT Z;
			private readonly BIT G;
			private readonly ZE I;
			private readonly MD U;
			private YTQ H;
			private HSQ W;
			private WTQ O;
			private FZQ K;
			private LZQ F;
			private TZT M;
			private readonly FD P;
			private readonly FD R;
			private readonly FD D;
			private readonly FD L;
			private readonly FD J;
			private readonly FD V;
			private readonly FD ST;
			private readonly FD TT;
			private readonly FD QT;
			private readonly FD ZT;
			private readonly MD GT;
			private readonly IFZ IT;
			private readonly GIZ UT;
			private readonly GIZ HT;
			internal IComparer WT;
			internal IComparer NT;
			/// <summary>
			/// Six FD fields are read from the graph by key, and the rest are passed in. UT and HT
			/// hold per-edge values that BT saves.
			/// </summary>
			public BZT(TWT S,BIT T,CIT Q,FIT Z,ZE G,MD I,FD U,FD H,FD W,FD O,MD K,IFZ F){
UT=new QUZ();HT=new QUZ();
                hl = S;
                this.G = T;
                this.Q = Q;
                this.Z = Z;
                this.U = I;
                this.I = G;
                P = S.WT(QCT.S);
                R = S.WT(QCT.T);
                D = S.WT(XFT.H);
                L = S.WT(XFT.W);
                J = S.WT(QCT.Q);
                V = S.WT(QCT.Z);
                ZT = O;
                TT = U;
                ST = H;
                QT = W;
                GT = K;
                IT = F;
			}
			internal void S(YTQ S){
				H = S;
			}
			internal void S(HSQ S){
				W = S;
			}
			internal void S(TZT S){
				M = S;
			}
			internal void S(FZQ S){
				K = S;
			}
			internal void S(LZQ S){
				F = S;
			}
			internal void S(WTQ S){
				O = S;
			}
			public VE S(object S){
				throw new System.NotSupportedException();
			}
			/// <summary>
			/// Creation goes through PT, then OT, which forwards to T.
			/// </summary>
			public VE S(MIT layer,TD edge){
				VE node = PT(layer,edge);
				OT(node);
				return node;
			}
			public void OT(VE S){
				T(S);
			}
			/// <summary>
			/// Replaces a ZGT info with the NIT returned by its S and stores that in I. Other infos
			/// are left unchanged.
			/// </summary>
			public void KT(VE S){
				NIT info=Q.Z(S);
				if (info is HIT.ZGT){
					info = ((HIT.ZGT)info).S();
					I.R(S,info);
				}
			}
			public VE FT(MIT layer,VE end,TD edge){
				return FT(layer,end,edge,(SHT)null);
			}
			/// <summary>
			/// Creates a node, calls IG with hk, and calls UG with the S and T of the edge's RG
			/// point when end is edge.L, otherwise its DG point. It then initializes the node
			/// through T and appends it to layer.
			/// </summary>
			public VE FT(MIT layer,VE end,TD edge,SHT data){
				VE node=hl.CT();
				hl.IG(node,hk,hk);
				// Any end other than edge.L is treated as the target.
				bool atSource=end==edge.L;
				AB point=atSource?hl.RG(edge):hl.DG(edge);
				hl.UG(node,point.S,point.T);
				T(node,atSource?edge.L:edge.J,edge,data);
				layer.W(node);
				return node;
			}
			/// <summary>
			/// Folds a dummy into info.O. A point built from DZ(dummy) and the G of RG or DG goes
			/// at the front of the bends when the edge starts at info.K, and at the end otherwise.
			/// </summary>
			public void CT(VE dummy){
				NIT info=Q.Z(dummy);
				MIT layer=G.G(info.F);
				VE node=info.K;
				TD edge=info.O;
				EWT bends=hl.CZ(edge);
				if (edge.L==node){
					bends.U(hk,hk);
					// Shifts every bend one slot right after appending a placeholder, so [a,b]
					// becomes [a,a,b] and slot 0 then gets the new point.
					for (int i=bends.Z()-1;i>=1;i--){
						AB point=bends.G(i-1);
						bends.I(i,point.S,point.T);
					}
					bends.I(0,hl.DZ(dummy),hl.RG(edge).G);
				} else {
					bends.U(hl.DZ(dummy),hl.DG(edge).G);
				}
				// The dummy leaves its layer first, then the graph.
				layer.U(dummy);
				hl.MT(dummy);
			}
			public VE BT(TD edge,bool atSource){
				return BT(edge,atSource,(SHT)null);
			}
			/// <summary>
			/// Puts the new node in the layer of the chosen end, passes that end's point to UG, and
			/// makes the node the new end of edge.
			/// </summary>
			public VE BT(TD edge,bool atSource,SHT data){
				int layer=Q.Z(atSource?edge.L:edge.J).F;
				VE node=hl.CT();
				hl.IG(node,hk,hk);
				AB point=atSource?hl.RG(edge):hl.DG(edge);
				hl.UG(node,point.S,point.T);
				S(node,atSource?edge.L:edge.J,edge,data);
				G.G(layer).W(node);
				if (atSource){
					// MG is saved in UT before PG is reset to AB.Q and the edge's source becomes
					// the node. The target side does the same with YG, HT and XG.
					UT.M(edge,hl.MG(edge));
					hl.PG(edge,AB.Q);
					hl.RT(edge,node,edge.J);
				} else {
					HT.M(edge,hl.YG(edge));
					hl.XG(edge,AB.Q);
					hl.RT(edge,edge.L,node);
				}
				return node;
			}
		}
	}
}
