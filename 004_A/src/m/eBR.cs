/*
 * Layout stage that splits the edges into those returned by TN.A and the rest. The core layouter j
 * runs while the rest are passed through graph.PB, and they are passed to graph.Py afterwards.
 * Edges flagged under the H data provider are set aside first and then count as non-tree edges. An
 * optional router receives all non-tree edges through a temporary WO map, which is registered
 * under the key Q when one is set.
 */
namespace m
{
   public class eBR : Tq
   {
      public static readonly object H = "TreeReductionStage#NON_TREE_EDGES_DPKEY";
      
      private Dv edgeRouter;
      
      private object edgeMarkerKey;
      
      public override bool gd(TK graph)
      {
         return true;
      }
      
      public override void gR(TK graph)
      {
         WH nonTreeMarker = graph.Pt(H);
         Ws markedEdges = new Ws();
         if (nonTreeMarker != null)
         {
            for (Wm cursor = graph.VA(); cursor.Q; cursor.L())
            {
               if (nonTreeMarker.O(cursor.M))
               {
                  graph.PB(cursor.M);
                  markedEdges.Add(cursor.M);
               }
            }
         }
         // pO.m adds these edges only to connect the graph for the spanning tree; they are
         // removed again before the tree pass.
         Ws selectedEdges = pO.m((zaldaNia.jalsaTro.Algorithms.Graph) graph);
         // Tree edges are computed while the edges selected by pO.m are still in the graph. Only
         // after that are the selected edges passed to rq.
         Ws treeEdges = TN.A(graph);
         Ws nonTreeEdges = new Ws(graph.VA());
         nonTreeEdges.h((WG) treeEdges);
         for (Wm cursor = selectedEdges.m(); cursor.Q; cursor.L())
         {
            graph.rq(cursor.M);
         }
         for (Wm cursor = nonTreeEdges.m(); cursor.Q; cursor.L())
         {
            graph.PB(cursor.M);
         }
         // At this point both the marked edges and the non-tree edges have been passed to PB.
         // After the core pass each is passed to Py, with non-tree edges first and marked edges
         // second.
         j.gR(graph);
         for (Wm cursor = nonTreeEdges.m(); cursor.Q; cursor.L())
         {
            graph.Py(cursor.M);
         }
         for (Wm cursor = markedEdges.m(); cursor.Q; cursor.L())
         {
            graph.Py(cursor.M);
         }
         // From here on the marked edges count as non-tree edges too, so the router receives them.
         nonTreeEdges.cY(markedEdges);
         WO nonTreeEdgeMap = graph.Vn();
         for (Wm cursor = nonTreeEdges.m(); cursor.Q; cursor.L())
         {
            nonTreeEdgeMap.O((object) cursor.M, true);
         }
         this.o(graph, nonTreeEdgeMap);
         graph.rD(nonTreeEdgeMap);
      }
      
      protected virtual void o(TK graph, WO edgeMap)
      {
         if (edgeRouter != null)
         {
            // The provider already registered under the marker key is saved so it can be put back
            // after routing. If there was none, nothing is restored.
            WH previousProvider = null;
            if (edgeMarkerKey != null)
            {
               previousProvider = graph.Pt(edgeMarkerKey);
               graph.j(edgeMarkerKey, edgeMap);
            }
            // A RUT router gets the map directly, so it still sees the edges when no marker key is
            // set.
            if (edgeRouter is RUT)
            {
               ((RUT) edgeRouter).e = edgeMap;
            }
            edgeRouter.gR(graph);
            graph.rI(edgeMarkerKey);
            if (previousProvider != null)
            {
               graph.j(edgeMarkerKey, previousProvider);
            }
         }
      }
      
      public virtual Dv K
      {
         get
         {
            return edgeRouter;
         }
         set
         {
            edgeRouter = value;
         }
      }
      
      public virtual object Q
      {
         get
         {
            return edgeMarkerKey;
         }
         set
         {
            edgeMarkerKey = value;
         }
      }
      
      /// <summary>
      /// Creates a new RUT on each call. It is not assigned to K here.
      /// </summary>
      public virtual Dv q()
      {
         return new RUT();
      }
      
      /// <summary>
      /// Default router: for each edge whose entry in map e is true it calls Da.T. With no map it
      /// does nothing.
      /// </summary>
      internal sealed class RUT : Dv
      {
         internal WH e;
         
         public bool gd(TK graph)
         {
            return true;
         }
         
         public void gR(TK graph)
         {
            if (this.e != null)
            {
               for (Wm cursor = graph.VA(); cursor.Q; cursor.L())
               {
                  if (this.e.O(cursor.M))
                  {
                     Da.T(graph, cursor.M);
                  }
               }
            }
         }
      }
   }
}
