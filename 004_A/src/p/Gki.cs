/*
 * Holds a face's edges as an ordered list in h. It can test whether a node occurs as an edge's X,
 * enumerate the edges, and rewrite the list when edges are replaced. Each rewrite walks cells from
 * h.B through h.f until one matches, passes new edges to h.t with that cell, and then drops or
 * refills the cell. When no cell matches, the method writes a message and returns with the list
 * unchanged. E merges two neighbouring edges back into one, wrapping from the last cell to the
 * first.
 */
namespace p
{
   internal sealed partial class Gki
   {
      internal Gki()
      {
         this.h = new Wf();
      }
      
      /// <summary>
      /// Checks only the X end of each edge, by reference, and returns true on the first hit.
      /// </summary>
      public bool Yd(Wc node)
      {
         for(WG edges = this.k(); ((GA)edges).e; edges.V())
         {
            if((object) edges.e.X == (object) node)
            {
               return true;
            }
         }
         return false;
      }
      
      public WG k()
      {
         return this.h.I();
      }
      
      public Gek Q()
      {
         return new Gbh(this.h.I());
      }
      
      internal void Yd(GZ edge)
      {
         this.h.U(edge);
      }
      
      public void ml(GZ first, GZ second)
      {
         // Matches on the X end of first rather than on first itself, compared through Gsy.jTf.G.
         Wc source = first.X;
         Gk cell = this.h.B;
         while(cell != null)
         {
            GZ current = (GZ) cell.t;
            if(Gsy.jTf.G<object, object>(current.X, source, 194, 177))
            {
               break;
            }
            cell = this.h.f(cell);
         }
         // If no cell matched, cell is null here and both edges are still passed to h.t with a
         // null cell.
         this.h.t((object) first, cell);
         this.h.t((object) second, cell);
      }
      
      public void B(GZ edge, GZ first, GZ second)
      {
         Gk cell = this.h.B;
         while(cell != null && !Gsy.jTf.G<object, object>(cell.t, edge, 958, 973))
         {
            cell = this.h.f(cell);
         }
         // A missing edge returns before any cell is added or removed.
         if(cell == null)
         {
            bW.q<System.IO.TextWriter, string>(sR.d(148, 248), "Face: replace Edge: Edge not found !", 528,
               589);
            return;
         }
         this.h.t((object) first, cell);
         this.h.t((object) second, cell);
         this.h.c(cell);
      }
      
      internal void ml(GZ edge, Wf replacements)
      {
         Gk cell = this.h.B;
         while(cell != null && !Gsy.jTf.G<object, object>(cell.t, edge, 721, 674))
         {
            cell = this.h.f(cell);
         }
         if(cell == null)
         {
            bW.q<System.IO.TextWriter, string>(sR.d(771, 879), "Face: replace Edge: Edge not found !", 407,
               458);
            return;
         }
         // Replacements are passed in list order, all with the same cell, before that cell is
         // dropped.
         for(WG edges = replacements.I(); ((GA)edges).e; edges.V())
         {
            this.h.t((object) edges.e, cell);
         }
         this.h.c(cell);
      }
      
      internal void E(GZ edge, GZ secondEdge, GZ original)
      {
         Gk cell = this.h.B;
         while(cell != null && !Gsy.jTf.G<object, object>(cell.t, edge, 68, 55))
         {
            cell = this.h.f(cell);
         }
         if(cell == null)
         {
            bW.q<System.IO.TextWriter, string>(sR.d(64, 44), "Face: unreplace Edge: first edge not found !",
               922, 967);
            return;
         }
         // The second edge must sit in the cell after the first. If the first edge is in the last
         // cell, the second is looked for in the first cell.
         Gk next = this.h.f(cell);
         if(next == null)
         {
            next = this.h.B;
         }
         if(this.h.n(next) != (object) secondEdge)
         {
            bW.q<System.IO.TextWriter, string>(sR.d(243, 159), "Face: unreplace Edge: second edge not found !", 492, 433);
            return;
         }
         // The second cell is dropped and the first cell is given original, leaving one cell where
         // there were two.
         this.h.c(next);
         this.h.A(cell, (object) original);
      }
      
      public override string ToString()
      {
         System.Text.StringBuilder builder;
         builder = new System.Text.StringBuilder();
         GQt.l<System.Text.StringBuilder, string>(builder, "Edges: ", 731, 740);
         for(WG edges = this.k(); ((GA)edges).e; edges.V())
         {
            GQt.l<System.Text.StringBuilder, string>(builder, Gbc.jie.t<object>(edges.e, 286, 339), 570, 517).Append(
               " ");
         }
         return builder.ToString();
      }
   }
}
