/*
 * Sorts edges by a score, lowest first. An edge whose source is in the node set gets -128;
 * otherwise, if its target is in the set, it gets -64. Each end then adds the minimum score over
 * its MultiDegree entries.
 */
using System;

namespace Y.util {

	internal sealed class NodeComparator: System.Collections.IComparer {
		
		private LayoutGraph layout;
		private NodeSet nodes;
		
		public NodeComparator(LayoutGraph m, NodeSet n) {
			layout=m;
			nodes=n; }
		
		public int Compare(object a, object b) {
			// Scores stay between -160 and 0, so subtracting them cannot overflow.
			return Score((Edge)a) - Score((Edge)b);
		}
		
		private int Score(Edge p) {
			int ret = 0;
 			if (nodes.Contains(p.Source)) { ret += -128; }
			else if (nodes.Contains(p.Target)) { ret += -64;
			}
			ret += ScoreEntries(EdgeInfo.GetEntries(layout,p, true));
			ret += ScoreEntries(EdgeInfo.GetEntries(layout,p, false));
 			return ret;
		}
	
		private int ScoreEntries(ElementCollection entries) {		
		int ret = 0;
			if (entries != null && !entries.IsEmpty) {
			Cursor it = entries.GetCursor();
			while (it.HasNext) {
			
			MultiDegree multiDegree = (MultiDegree)it.Next();
			int score;
			
			// A bridge starts at -16 and any other entry at -4, and each of the four sides present
			// adds 1. A bridge covering all sides scores -12, and since ret starts at 0, the
			// result is never positive.
			if (multiDegree.bridge) { score=-16; }
				else { score=-4; }			
			if (multiDegree.Contains(PortSide.West)) { score += 1; } 
			if (multiDegree.Contains(PortSide.East)) { score += 1; } 
			if (multiDegree.Contains(PortSide.North)) { score += 1; } 
			if (multiDegree.Contains(PortSide.South)) { score += 1; } 
			ret = Math.Min(score, ret); }
		}
	return ret; }

	}
}
