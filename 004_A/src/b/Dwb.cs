/*
 * Runs the wrapped stage W first, then returns if Ga.YR holds or there is no DwF.d provider.
 * Otherwise nodes are split into fixed group nodes and the rest, and each of the rest is mapped to
 * its nearest fixed ancestor or grouping.C. A Li built from that map gets each fixed group through
 * S. ya.X is then called with that group's bounds minus insets, and BX follows after all groups.
 */
using System;

namespace B{
	internal sealed class Dwb : Uq{
		public Dwb(){
		}
		
		/// <summary>
		/// Reports true for any graph.
		/// </summary>
		public override bool Js(wa graph){
			return true;
		}
		
		///<summary>
		/// Lays out the content of each fixed group node inside the bounds of that group.
		///</summary>
		public override void JC(wa graph){
			if((this.W != null)){
				this.W.JC(graph);
			}
			DS insetsProvider = graph.BF(VK.f);
			DS fixedGroups = graph.BF(DwF.d);
			if(Ga.YR(graph)) {
				return;
			}
			// Unlike DwH, there is no fallback here, so without a DwF.d provider nothing runs
			// except W.
			if(fixedGroups == null){
				return;
			}
			
			wb defaultInsets = new wb(5d, 5d, 5d, 5d);
			Ga grouping = new Ga(graph);
			wV fixedAncestors = graph.OQ();
			UV fixedNodes = new UV();		
			ww fixedGroupList = new ww();

			// 1. identify fixed groups and the nearest fixed ancestor of all other nodes
			wU iterator = graph.OT();
			
			while(iterator.C){
				wG node = iterator.f;
				if(grouping.P(node) && fixedGroups.p(node)){
					if(fixedNodes.Add(node)){
						fixedGroupList.Add(node);
					}
				}else{
					// Non-fixed nodes, including group nodes that are not marked fixed, store
					// their nearest fixed ancestor, or grouping.C if there is none.
					wG parent = grouping.X(node);
					while(parent != grouping.C && !fixedGroups.p(parent)){
						parent = grouping.X(parent);
					}
					fixedAncestors.m(node, parent);
				}
				iterator.T();
			}
			
			// 2. fit the content of each fixed group into its bounds
			Li groupHider = new Li(graph, fixedAncestors);
			wU groups = fixedGroupList.l();
			
			while(groups.C){
				wG groupNode = groups.f;
				groupHider.S(groupNode);
				wb insets = defaultInsets;
				if(insetsProvider != null){
					wb nodeInsets = wF.Lf(insetsProvider.m(groupNode));
					if(nodeInsets != null){
						insets = nodeInsets;
					}
				}
				double left = graph.f(groupNode)+insets.V;
				double top = graph.oP(groupNode)+insets.g;
				double width = graph.oJ(groupNode)-insets.V-insets.dq;
				double height = graph.oM(groupNode)-insets.g-insets.Q;
				
				UR hider = new UR(graph);
				// When a DwR.k provider exists, each node it does not mark is passed to JI before
				// ya.X, and OO follows. This repeats for every group.
				DS selection = graph.BF(DwR.k);
				if(selection != null){
					wU nodes = graph.OT();
					while(nodes.C){
						wG node = nodes.f;
						if(!selection.p(node)){
							hider.JI(node);
						}
						nodes.T();
					}
				}
				ya.X(graph, left, top, width, height);
				if(selection != null){
					hider.OO();
				}
				groups.T();
			}
			// BX, TG for the ancestor map and grouping.h() run once, after all groups.
			groupHider.BX();
			graph.TG(fixedAncestors);
			grouping.h();
		}
		
		internal static bool a(DateTime first, DateTime second, int key, short salt)
		{
			bool result = false;
			int pass = 0;
			int state = 0;
			byte[] table1 = DHV.pf;
			byte[] table2 = DMM.pY;
			byte[] table3 = HL.TU.pt;
			char[] table4 = zj.VAU.L;
			while (true)
			{
				switch (state)
				{
				case 0:
				case 10:
					pass = 0;
					state = 7;
					break;
				case 1:
					bool value = result;
					Va.pc[275] = (Va.pc[275] | key) & 116;
					return value;
				case 2:
				case 8:
					pass++;
					state = (salt * salt + salt) % 2 == 0 ? 1 : table3[10] / 8;
					break;
				case 3:
				case 6:
					result = first >= second;
					state = table2[19] - 233;
					break;
				case 4:
					result = true;
					state = 2;
					break;
				case 5:
					state = 7;
					break;
				case 7:
					state = ((key ^ salt) - 30 ^ pass) == 0 ? 3 : 4;
					break;
				case 11:
					state = table4[101] - 45125;
					break;
				default:
					state = table1[159];
					break;
				}
			}
		}

	}
}
