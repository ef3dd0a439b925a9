/*
 * Before the base step runs, turns edge insets and node border data stored on the graph into
 * spacing values. For each edge not excluded by bvs.M, it picks inset components by the edge's
 * direction, divides them by bvv and passes them through RG.V. It then stores them on the edge and
 * on the edge from bvs.Ym. It then groups edges by the node Gkk's split handler recorded for them
 * under Gkk.cie. FindNodes picks side nodes in each group, and each node with border data gets two
 * Gkd constraints.
 */
namespace p
{
   using System;
   
   
   internal sealed class Gkc : GGd
   {
      public override void iJ()
      {
         Gt insetsProvider = bvt.lm((object) Gkk.cid);
         if(insetsProvider != null)
         {
            for(WG edges = bvt.Ue(); ((GA)edges).e; edges.V())
            {
               GZ edge = edges.e;
               if(bvs.M(edge))
               {
                  continue;
               }
               Wb insets = We.WX(insetsProvider.g(edge));
               Gkf direction = bvs.G(edge);
               if(insets == null)
               {
                  continue;
               }
               double firstInset = 0.0;
               double secondInset = 0.0;
               // Yp compares indexes, so a direction matches at most one of these four tests and
               // one of the two insets stays 0. For example, an edge with direction k gets
               // firstInset = n and secondInset 0, and D matches none and leaves both 0.
               if(direction.Yp(Gkf.k))
               {
                  firstInset = insets.n;
               }
               if(direction.Yp(Gkf.cia))
               {
                  firstInset = insets.d;
               }
               if(direction.Yp(Gkf.A))
               {
                  secondInset = insets.o;
               }
               if(direction.Yp(Gkf.q))
               {
                  secondInset = insets.q;
               }
               secondInset = RG.V(secondInset / bvv, 577, 631);
               firstInset = RG.V(firstInset / bvv, 402, 420);
               // Both values are written even when zero, so the edge and its Ym partner always get
               // both fields overwritten.
               bvs.L(edge, We.Wj(secondInset));
               bvs.L(bvs.Ym(edge), We.Wj(secondInset));
               bvs.E(edge, We.Wj(firstInset));
               bvs.E(bvs.Ym(edge), We.Wj(firstInset));
            }
         }
         Gt borderProvider = bvt.lm(QX.E);
         Gt nodeProvider = bvt.lm((object) Gkk.cie);
         if(borderProvider != null && nodeProvider != null)
         {
            WW nodes = new WW();
            WQ edgeLists = bvt.Uk();
            for(WG edges = bvt.Ue(); ((GA)edges).e; edges.V())
            {
               GZ edge = edges.e;
               Wc node = (Wc) nodeProvider.g(edge);
               if(bvs.M(edge) || node == null)
               {
                  continue;
               }
               // The first edge seen for a node creates its list and appends the node to nodes.
               // nodes therefore holds each node once, in first-seen order.
               Wf list = (Wf) edgeLists.g(node);
               if(list == null)
               {
                  list = new Wf(edge);
                  edgeLists.V(node, list);
                  nodes.Add(node);
               }
               else
               {
                  list.Add(edge);
               }
            }
            for(Wu cursor = nodes.s(); cursor.e; cursor.V())
            {
               Wc node = cursor.h;
               Wf list = (Wf) edgeLists.g(node);
               Gj border = (Gj) borderProvider.g(node);
               // Nodes without border data get no constraints, but their edge lists are still
               // released with edgeLists.
               if(border == null)
               {
                  continue;
               }
               int firstDistance = We.Wj(RG.V(border.B / bvv, 741, 723));
               int secondDistance = We.Wj(RG.V(border.l / bvv, 11, 61));
               // Both constraints link sides.R to sides.t, with weight 1. Either may be null if no
               // edge in the list matched its pattern group.
               Gkc.jag sides = this.FindNodes(list);
               bvs.a(new Gkd(sides.R, sides.t, firstDistance, 1, Gkf.cia));
               bvs.a(new Gkd(sides.R, sides.t, secondDistance, 1, Gkf.A));
            }
            bvt.Uj(edgeLists);
         }
         base.iJ();
      }
      
      /// <summary>
      /// For each edge, builds pattern from the directions of all edges at the edge's X node via
      /// yu.R. It then checks pattern against two-symbol strings such as "&gt;_" or "_&lt;". A
      /// match stores the node in that group's slot, and a later edge matching the same group
      /// overwrites it.
      /// </summary>
      private Gkc.jag FindNodes(Wf edgeList)
      {
         Gkc.jag result = new Gkc.jag();
         for(WG edges = edgeList.I(); ((GA)edges).e; edges.V())
         {
            GZ edge = edges.e;
            Wc node = edge.X;
            string pattern = string.Empty;
            for(WG nodeEdges = node.wk(); ((GA)nodeEdges).e; nodeEdges.V())
            {
               GZ nodeEdge = nodeEdges.e;
               Gkf direction = bvs.G(nodeEdge);
               pattern = yu.R<object, object>(pattern, direction, '\u02B1', 641);
            }
            if(GlO.l<string, string>(pattern, ">_", '\u032B', 772) || GlO.l<string, string>(pattern, "_>", '\u0314', 827))
            {
               result.R = node;
            }
            else if(pattern.Equals("<_") || GlO.l<string, string>(pattern, "_<", '\u0139', 278))
            {
               result.u = node;
            }
            else if(GlO.l<string, string>(pattern, ">^", '\u00CA', 229) || pattern.Equals("^>"))
            {
               result.F = node;
            }
            else if(GlO.l<string, string>(pattern, "<^", '\u0081', 174) || GlO.l<string, string>(pattern, "^<", '\u0011', 62))
            {
               result.t = node;
            }
         }
         return result;
      }
      
      public Gkc()
      {
      }
      
      /// <summary>
      /// Holds up to four nodes from FindNodes, one per pattern group. Slots whose group never
      /// matched stay null.
      /// </summary>
      internal sealed class jag
      {
         internal Wc R;
         
         internal Wc u;
         
         internal Wc t;
         
         internal Wc F;
         
         public jag()
         {
         }
      }
   }
}
