/*
 * Changes a graph before a layout step and restores it afterward, and ie must run after iO. The
 * constructor creates an insets map and a border map and registers them on the graph under cid and
 * cie, where Gkc reads them. iO has SplitHandler replace each tree node with a cycle of new nodes
 * joined by connection edges. It then builds the Gdb splitter from the layout's edges and their
 * reverses, and adds listeners that copy map values onto split or merged edges. ie removes the
 * listeners and maps and restores the splitter.
 */
namespace p
{
   internal sealed partial class Gkk : GGG
   {
      private GkR layout;
      private zaldaNia.jalsaTro.Algorithms.Graph graph;
      private Gky tree;
      private Gdb splitter;
      private Gt insetsProvider;
      private WV insetsMap;
      private WV borderMap;
      private GdR insetsListener;
      private GdR borderListener;
      
      public Gkk(GkR layout, Wf elements)
      {
         this.layout = layout;
         this.n = elements;
         this.graph = layout.d();
         // Insets are tracked only when the graph has a QX.J provider. Otherwise insetsMap and
         // insetsListener stay null and nothing is stored under cid.
         this.insetsProvider = this.graph.lm(QX.J);
         if(this.insetsProvider != null)
         {
            this.insetsMap = this.graph.UV();
            this.graph.I((object) Gkk.cid, (Gt) this.insetsMap);
         }
         // The border map is always created and registered, so ie always releases it.
         this.borderMap = this.graph.UV();
         this.graph.I((object) Gkk.cie, (Gt) this.borderMap);
         this.tree = layout.e();
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public void s(Gdb value)
      {
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public void t(int value)
      {
      }
      
      public void iO()
      {
         GdW.G(this.layout, this.n);
         this.layout.M();
         // Node splitting runs between layout.M and layout.R, before the splitter is built. The
         // splitter's edge loop therefore includes the new connection edges.
         GkO.R(new Gkk.SplitHandler(this), this.tree);
         this.layout.R();
         this.splitter = new Gdb(this.layout.d());
         for(WG edges = this.layout.d().Ue(); ((GA)edges).e; edges.V())
         {
            GZ edge = edges.e;
            GZ reverse = this.layout.D(edge);
            this.splitter.F(edge, reverse);
            // Edges for which layout.Q is true are also passed to the splitter's v.
            if(this.layout.Q(edge))
            {
               ((Guc) this.splitter).v(edge);
            }
         }
         for(Wu nodes = this.graph.Ug(); nodes.e; nodes.V())
         {
            Wc node = nodes.h;
            if(this.layout.Nr(node) || this.layout.NX(node))
            {
               this.splitter.NO(node);
            }
         }
         ((Guc) this.splitter).L();
         // Listeners are registered after the splitter's L call and after all edges and nodes were
         // handed to it.
         if(this.insetsMap != null)
         {
            this.insetsListener = new Gkk.jao(this.insetsMap);
            this.splitter.b(this.insetsListener);
         }
         this.borderListener = new Gkk.jae(this.borderMap);
         this.splitter.b(this.borderListener);
         Gkj first;
         // The start edge is the first entry in the adjacency list that layout.Yz gives for the
         // first tree item's node.
         first = (Gkj) this.tree.gy().it().s;
         GZ start;
         start = this.layout.Yz(first.a()).I().e;
         this.splitter.d(this.splitter.y(start));
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Gdb u()
      {
         return this.splitter;
      }
      
      /// <summary>
      /// Undoes the setup in reverse: frees the maps, removes the listeners, and restores the
      /// splitter state before calling into Gel.
      /// </summary>
      public void ie()
      {
         // Uses the same null checks as the setup, so ie also works when no QX.J provider existed
         // and no insets listener was added.
         if(this.insetsMap != null)
         {
            this.graph.UY(this.insetsMap);
         }
         if(this.insetsListener != null)
         {
            this.splitter.a(this.insetsListener);
         }
         if(this.borderListener != null)
         {
            this.splitter.a(this.borderListener);
         }
         // Released unconditionally because the constructor always creates it.
         this.graph.UY(this.borderMap);
         this.splitter.E();
         Gel.F(this.layout, this.n);
      }
      
      public static readonly string cid = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
      public static readonly string cie = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";
      
      private sealed class SplitHandler : GkM
      {
         private readonly Gkk owner;
         
         public void YU(Gkh item)
         {
            // Items for which ix or iw is true are skipped, as are nodes with an empty layout.Nq
            // list. Every other node gets one new node per listed edge.
            if(item.ix() || item.iw())
            {
               return;
            }
            Gkj treeNode = (Gkj) (object) item;
            Wc node = treeNode.a();
            Wf nodeEdges = this.owner.layout.Nq(node);
            if(nodeEdges.w == 0)
            {
               return;
            }
            WW splitNodes = new WW();
            WG edges = nodeEdges.I();
            edges.J();
            while(((GA)edges).e)
            {
               GZ edge = edges.e;
               GZ edgeTwin = this.owner.layout.D(edge);
               GZ other = this.owner.layout.Yz(edge);
               GZ otherTwin;
               // If other starts at node, it is swapped with its D partner so that other and
               // otherTwin are oriented like edge and edgeTwin for the rerouting below.
               if((object) other.s != (object) node)
               {
                  otherTwin = this.owner.layout.D(other);
               }
               else
               {
                  otherTwin = other;
                  other = this.owner.layout.D(other);
               }
               Wc splitNode = this.owner.graph.L();
               this.owner.layout.NH(splitNode);
               // Each edge and its twin are reattached through graph.e so that splitNode takes
               // node's place. splitNode's Yz list then receives edge and other.
               this.owner.graph.e(edge, splitNode, edge.s);
               this.owner.graph.e(other, splitNode, other.s);
               this.owner.graph.e(edgeTwin, edgeTwin.X, splitNode);
               this.owner.graph.e(otherTwin, otherTwin.X, splitNode);
               Wf splitEdges = this.owner.layout.Yz(splitNode);
               splitEdges.U(edge);
               splitEdges.U(other);
               splitNodes.U(splitNode);
               edges.Y();
            }
            Wb insets = null;
            if(this.owner.insetsProvider != null)
            {
               // All connection edges made for one node share the same insets object, read from
               // the original node.
               insets = We.WX(this.owner.insetsProvider.g(node));
            }
            Wf newEdges = new Wf();
            // previous starts at the last split node, so the loop also links the last to the first
            // and the connections close into a cycle. With split nodes A, B and C, it makes C-A,
            // A-B and B-C.
            Wc previous = splitNodes.y();
            for(Wu nodes = splitNodes.s(); nodes.e; nodes.V())
            {
               Wc current = nodes.h;
               GZ connection = this.owner.graph.v(previous, current);
               if(this.owner.insetsProvider != null)
               {
                  this.owner.insetsMap.V(connection, insets);
               }
               this.owner.layout.Ue(connection);
               // The connection and its reverse both map to the original node in borderMap. Gkc
               // later groups edges by this value.
               this.owner.borderMap.V(connection, node);
               GZ reverse = this.owner.layout.Up(connection);
               this.owner.layout.Ue(reverse);
               this.owner.borderMap.V(reverse, node);
               ((Guc) this.owner.layout.l()).v(reverse);
               newEdges.U(connection);
               Wf adjacent = this.owner.layout.Yz(previous);
               // The connection is registered at previous relative to its list end, and the
               // reverse at current relative to its list start, through layout.L.
               this.owner.layout.L(previous, adjacent.R(), connection);
               adjacent = this.owner.layout.Yz(current);
               this.owner.layout.L(current, adjacent.G(), reverse);
               previous = current;
            }
            // mX receives the new connection edges before the original node is removed from the
            // graph.
            this.owner.layout.mX(node, newEdges);
            this.owner.graph.d(node);
         }
         
         internal SplitHandler(Gkk owner)
         {
            this.owner = owner;
         }
      }
      
      /// <summary>
      /// When an edge is split, each part inherits its inset value; when parts are merged, the edge
      /// takes the first part's value.
      /// </summary>
      internal sealed class jao : GdR
      {
         internal WV e;
         
         internal jao(WV map)
         {
            this.e = map;
         }
         
         public void im(GZ edge, GZ[] parts)
         {
            for(int i = 0; i < parts.Length; i++)
            {
               this.e.V(parts[i], this.e.g(edge));
            }
         }
         
         public void ir(GZ[] parts, GZ edge)
         {
            this.e.V(edge, this.e.g(parts[0]));
         }
         
         public void Xq(GZ edge, Gki[] first, Gki[] second)
         {
         }
         
         public void Xm(GZ edge, Gki[] first, Gki[] second)
         {
         }
      }
      
      /// <summary>
      /// Copies border-map values the same way jao copies insets, so split parts keep the node they
      /// border. Xq and Xm do nothing.
      /// </summary>
      internal sealed class jae : GdR
      {
         internal WV s;
         
         internal jae(WV map)
         {
            this.s = map;
         }
         
         public void im(GZ edge, GZ[] parts)
         {
            for(int i = 0; i < parts.Length; i++)
            {
               this.s.V(parts[i], this.s.g(edge));
            }
         }
         
         public void ir(GZ[] parts, GZ edge)
         {
            // parts must hold at least one edge, since parts[0] is read without a check.
            this.s.V(edge, this.s.g(parts[0]));
         }
         
         public void Xq(GZ edge, Gki[] first, Gki[] second)
         {
         }
         
         public void Xm(GZ edge, Gki[] first, Gki[] second)
         {
         }
      }
   }
}
