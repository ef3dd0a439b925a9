/*
 * Indexes a source graph for building a second graph b, which is set through m. The constructor
 * reads node, label and edge keys and data from the source's QA maps and stores a YLP record for
 * each item. It also maps each key to its source node or edge. c and l create items in b and, when
 * given a key, link them through OR to a source item or to an item created earlier.
 */
using System;
namespace r{
	public class YLs:YLq{
		tL edgeInfos;
		tN nodeInfos;
		EL nodeLabelInfos;
		EL edgeLabelInfos;
		EL nodesByKey;
		EL createdNodesByKey;
		EL createdEdgesByKey;
		EL edgesByKey;
		tx graph;
		EL keysByItem;
		YLP owner;
		internal YLs(tx source,YLP owner)
		{
			this.owner=owner;
			keysByItem=new EL();
			// Only edgeInfos and nodeInfos come from ER. The other maps are plain EL instances.
			nodeInfos=ER.m();
			nodeLabelInfos=new EL();nodesByKey=new EL();
			createdNodesByKey=new EL();
			createdEdgesByKey=new EL();
			Kx nodeIndex=new Kx(source);
			Yo nodeKeys=source.QA(YLP.E);
			Yo nodeLabelKeys=source.QA(YLP.y);
			Yo nodeData=source.QA(YLP.C);
			for(tE nodes=source.xh();nodes.I;nodes.X()){
				tK node=nodes.J;
				object key=nodeKeys.g(node);
				nodesByKey.A(key,node);
				object data=null;
				if(nodeData!=null){
					data=nodeData.g(node);
				}
				// The record stores the node, its key, its value from nodeIndex and the optional
				// data, plus this index.
				On(node,new YLP.qLT(node,key,nodeIndex.CT(node),data,this));
				Nq[] labels=source.Qu(node);
				for(int i=0;i<labels.Length;i++){
					On(labels[i],new YLP.qLs(labels[i],nodeLabelKeys.g(labels[i])));
				}
			}
			// nodeIndex is used only while the node records are built, so Ca runs after the loop
			// ends.
			nodeIndex.Ca();
			edgeInfos=ER.c();
			edgeLabelInfos=new EL();edgesByKey=new EL();
			Yo edgeData=source.QA(YLP.S);
			Yo edgeKeys=source.QA(YLP.bpd);
			tY edges=source.xP();
			while(edges.I){
				Yz edge=edges.C;
				object key=edgeKeys.g(edge);
				edgesByKey.A(key,edge);
				On(edge,new YLP.qLM(edge,edgeData.g(edge),(sbyte)0,this));
				iR[]labels=source.Qg(edge);
				for(int i=0;i<labels.Length;i++){
					// Edge labels read their keys from edgeKeys, the same map that edges use, not
					// from a separate label map.
					On(labels[i],new YLP.qLJ(labels[i],edgeKeys.g(labels[i])));
				}
				edges.X();
			}
		}
		public virtual Yz c(tK source,tK target,object key)
		{
			Yz edge=b.H(source,target);
			if(key!=null){
				OR(edge,key);
			}
			return edge;
		}
		public virtual tK l(object key)
		{
			tK node=b.s();
			if(key!=null){
				OR(node,key);
			}
			return node;
		}
		/// <summary>
		/// Copies the node's label array into one slot longer and appends the new label. Nothing
		/// changes unless node.B is an Es.
		/// </summary>
		public virtual void D(Nq label,tK node)
		{
			if(node.B is Es){
				Nq[]oldLabels=((Es)(object)node.B).QF(node);
				Nq[]newLabels=new Nq[oldLabels.Length+1];
				Array.Copy(oldLabels,0,newLabels,0,oldLabels.Length);
				newLabels[oldLabels.Length]=label;
				((Es)(object)node.B).F(node,newLabels);
			}
		}
		public virtual void e(iR label,Yz edge)
		{
			if(edge.L is Es){
				iR[]oldLabels=((Es)(object)edge.L).QF(edge);
				iR[]newLabels=new iR[oldLabels.Length+1];
				Array.Copy(oldLabels,0,newLabels,0,oldLabels.Length);
				newLabels[oldLabels.Length]=label;
				((Es)(object)edge.L).F(edge,newLabels);
			}
		}
		/// <summary>
		/// Drops every label for which Vf.I matches the given one. The result reports whether any
		/// label was kept, not whether one was removed. Removing the only label returns false,
		/// while removing one of two returns true.
		/// </summary>
		public virtual bool f(Nq label,tK node)
		{
			bool keptAny=false;
			if(node.B is Es){
				Nq[]labels=((Es)(object)node.B).QF(node);
				YR kept=new YR();
				for(int k=0;k<labels.Length;k++){
					if(Vf.I<object,object>(labels[k],label,981,931)){
						continue;
					}
					kept.Add(labels[k]);
					keptAny=true;
				}
				Nq[]result=new Nq[kept.y];
				int index=0;
				for(YG cursor=kept.K();cursor.I;cursor.X()){
					result[index]=(Nq)(cursor.D);
					index++;
				}
				((Es)(object)node.B).F(node,result);
			}
			return keptAny;
		}
		/// <summary>
		/// Works like the node version for edge labels, returning true only if at least one label
		/// remains.
		/// </summary>
		public virtual bool N(iR label,Yz edge)
		{
			bool keptAny=false;
			if(edge.L is Es){
				iR[]labels=((Es)(object)edge.L).QF(edge);
				YR kept=new YR();
				for(int k=0;k<labels.Length;k++){
					if(Vf.I<object,object>(labels[k],label,256,374)){
						continue;
					}
					kept.Add(labels[k]);
					keptAny=true;
				}
				iR[]result=new iR[kept.y];
				int index=0;
				for(YG cursor=kept.K();cursor.I;cursor.X()){
					result[index]=(iR)(cursor.D);
					index++;
				}
				((Es)(object)edge.L).F(edge,result);
			}
			return keptAny;
		}
		/// <summary>
		/// Records the key for the item first. If no source node has that key, a key that is not
		/// itself a registered item links the item to the node created under it. Otherwise the
		/// chain is followed, so OR(n2, n1) with n1 keyed "k" continues as OR(n2, "k").
		/// </summary>
		internal virtual void OR(tK node,object key)
		{
			keysByItem.A(node,key);
			if(Bo(key)==null){
				if(r(key)==null){
					tK created=j(key);
					YLP.Ij(created,node);
				}else{
					OR(node,r(key));
				}
			}
		}
		internal virtual void OR(Yz edge,object key)
		{
			keysByItem.A(edge,key);
			if(BH(key)==null){
				if(r(key)==null){
					Yz created=Bg(key);
					YLP.Ij(created,edge);
				}else{
					OR(edge,r(key));
				}
			}
		}
		/// <summary>
		/// Gives the key recorded for an item by either OR overload, or whatever EL.kP returns when
		/// the item has none.
		/// </summary>
		internal virtual object r(object item)
		{
			return keysByItem.kP(item);
		}
		public virtual tx b
		{get{
				return graph;
			}
		}
		public virtual YLP B{
			get{return owner;}
		}
		internal virtual void m(tx value)
		{
			graph=value;
		}
		internal virtual void OI(tK node,object key)
		{
			createdNodesByKey.A(key,node);
		}
		internal virtual void OI(Yz edge,object key)
		{
			createdEdgesByKey.A(key,edge);
		}
		/// <summary>
		/// The created tables are filled only by OI.
		/// </summary>
		public virtual tK j(object key)
		{
			return(tK)createdNodesByKey.kP(key);
		}
		public virtual Yz Bg(object key)
		{
			return(Yz)createdEdgesByKey.kP(key);
		}
		/// <summary>
		/// Returns null for a null node, and otherwise the i field of the node's record.
		/// </summary>
		internal virtual object BB(tK node)
		{
			if(node==null){
				return null;
			}
			YLh info=IS(node);
			return info.i;
		}
		public virtual tK Bo(object key)
		{
			if(key==null){
				return null;
			}
			return(tK)nodesByKey.kP(key);
		}
		public virtual Yz BH(object key)
		{
			if(key==null){
				return null;
			}
			return(Yz)edgesByKey.kP(key);
		}
		public virtual YLB IF(iR label)
		{
			if(edgeLabelInfos!=null){
				return(YLB)edgeLabelInfos.kP(label);
			}
			return null;
		}
		public virtual YLi IJ(Nq label)
		{
			if(nodeLabelInfos!=null){
				return(YLi)nodeLabelInfos.kP(label);
			}
			return null;
		}
		internal virtual void On(Nq label,YLi info)
		{
			if(nodeLabelInfos!=null){
				nodeLabelInfos.A(label,info);
			}
		}
		internal virtual void On(iR label,YLB info)
		{
			if(edgeLabelInfos!=null){
				edgeLabelInfos.A(label,info);
			}
		}
		internal virtual void On(Yz edge,YLf info)
		{
			if(edgeInfos!=null){
				edgeInfos.g(edge,info);
			}
		}
		internal virtual void On(tK node,YLh info)
		{
			if(nodeInfos!=null){
				nodeInfos.g(node,info);
			}
		}
		public virtual YLh IS(tK node)
		{
			if(nodeInfos!=null){
				return(YLh)nodeInfos.g(node);
			}
			return null;
		}
		public virtual YLf IM(Yz edge)
		{
			if(edgeInfos!=null){
				return(YLf)edgeInfos.g(edge);
			}
			return null;
		}
	}
}
