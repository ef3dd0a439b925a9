/*
 * Holds settings, comparators and debug output around an edge-partition step on graph X. qMO and
 * qMb order a node's incident edges by the vertex-order index of their far ends relative to the
 * node's own index. qML orders edges by their position in a list, and qMG weighs every object as
 * 1. The getters g, d3 and d4 answer only once Q is true and throw otherwise. ku records, for each
 * node of a list, incident edges that reach the nodes held in the neighbouring cells.
 */
namespace r
{
   using System;
   using System.Collections;
   using System.Text;
   using zaldaNia.jalsaTro.Algorithms;

   internal partial class Ysi : YsP
   {

      private bool F = false;
      /// <summary>
      /// Default of 50, returned by d() until a(int) replaces it.
      /// </summary>
      private int car = 50;

      protected Ysi.qML I;
      protected Ysi.qMO J;

      protected qMb cal;

      protected YdU K;
      protected Graph X;

      protected bool Q;
      protected YsC v;
      protected tL cam;
      protected Yz can = null;
      protected tK cao = null;
      protected tK cap = null;
      protected tK caq = null;

      /// <summary>
      /// Each instance gets its own comparators; they keep a current node and index array as state,
      /// so their a(...) setters must be called before every sort.
      /// </summary>
      public Ysi()
      {
         J = new Ysi.qMO();
         cal = new Ysi.qMb();
         I = new Ysi.qML();
         v = new YsC();
         cam = new Ysi.qMG();
      }

      public virtual bool c()
      {
         return this.F;
      }

      public virtual void c(bool b)
      {
         this.F = b;
      }

      public virtual int d()
      {
         return this.car;
      }

      public virtual void a(int b)
      {
         this.car = b;
      }

      public virtual td g()
      {
         // Q gates all three getters; the step that sets Q has to run before any result is read.
         if (this.Q)
         {
            return this.Y;
         }
         throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
      }

      public virtual tK d3()
      {
         if (this.Q)
         {
            return this.cap;
         }
         throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
      }

      public virtual tK d4()
      {
         if (this.Q)
         {
            return this.caq;
         }
         throw new Exception("Invalid Execution Order: call 'assignUpward' first!");
      }

      protected virtual void ku(tN b, tN e, tt f)
      {
         // The first pass sets both maps to null for every node, so a node with no matching edge
         // reads null rather than a value left from an earlier call.
         for (tE nodes = f.j(); nodes.I; nodes.X())
         {
            tK node = (tK) nodes.J;
            b.g((object) node, (object) null);
            e.g((object) node, (object) null);
         }
         for (tE nodes = f.j(); nodes.I; nodes.X())
         {
            tK node = (tK) nodes.J;
            Ys cell = f.Gj(node);
            for (tY edges = node.SB(); edges.I; edges.X())
            {
               Yz edge = edges.C;
               // An edge goes into b when its other end is the node in cell GF(cell) and node is
               // not ((YR)f).Y. Otherwise it goes into e when it reaches the node in cell z(cell)
               // and node is not ((YR)f).j. Because of the else-if, a single edge is never
               // recorded in both maps.
               if (node != (tK) ((YR) f).Y && edge.t(node) == (tK) f.GF(cell).Y)
               {
                  b.g((object) node, (object) edge);
               }
               else if (node != (tK) ((YR) f).j && edge.t(node) == (tK) f.z(cell).Y)
               {
                  e.g((object) node, (object) edge);
               }
            }
         }
      }

      protected virtual void LI()
      {
         // The loop walks a td built from X.xP() rather than X itself, and hands each edge to K as
         // a YYB.
         td edgeList = new td(this.X.xP());
         for (tY cursor = edgeList.t(); cursor.I; cursor.X())
            ((YYB) this.K).z(cursor.C);
      }

      public virtual void Ln()
      {
      }

      protected virtual void c(int[] b)
      {
         // Debug dump of each node of X with its index in b, so b must be indexed by node.P and
         // cover every node.
         tR.v(0, "VERTEX ORDER");
         for (tE nodes = this.X.xh(); nodes.I; nodes.X())
         {
            tK node = (tK) nodes.J;
            tR.v(0, new StringBuilder().Append("Node: ").Append((object) node).Append(" index: ").Append(b[node.P]).ToString());
         }
      }

      protected virtual void Lh(tV b, tV e)
      {
         tR.v(0, "EDGE PARTITION RESULT");
         tR.v(0, "SET ONE");
         for (int index = 0; index < b.y; ++index)
            tR.v(0, new StringBuilder().Append(" edge: ").Append(b.A(index)).ToString());
         tR.v(0, "SET TWO");
         for (int index = 0; index < e.y; ++index)
            tR.v(0, new StringBuilder().Append(" edge: ").Append(e.A(index)).ToString());
         tR.v(0, "HIDDEN EDGES");
         // Hidden edges are read from Y, the same list g() returns.
         tY cursor = this.Y.t();
         while (cursor.I)
         {
            tR.v(0, new StringBuilder().Append(" edge: ").Append((object) cursor.C).ToString());
            cursor.X();
         }
      }

      protected virtual void t(tN b, tN e, tL f, tL h)
      {
         tR.v(0, "INCIDENT EDGES");
         for (tE nodes = this.X.xh(); nodes.I; nodes.X())
         {
            tK node = (tK) nodes.J;
            tR.v(0, new StringBuilder().Append(" Node: ").Append((object) node).Append(" ->: ").Append((object) (Yz) h.g((object) node)).ToString());
            tR.v(0, new StringBuilder().Append(" Node: ").Append((object) node).Append(" <-: ").Append((object) (Yz) f.g((object) node)).ToString());
            // Nodes without a list in b or e are skipped rather than dereferenced.
            td first = (td) b.g((object) node);
            if (first != null)
            {
               for (tY cursor = first.t(); cursor.I; cursor.X())
                  tR.v(0, new StringBuilder().Append("  MIS1: Node: ").Append((object) node).Append(" Edge: ").Append((object) cursor.C).ToString());
            }
            td second = (td) e.g((object) node);
            if (second != null)
            {
               tY cursor = second.t();
               while (cursor.I)
               {
                  tR.v(0, new StringBuilder().Append("  MIS2: Node: ").Append((object) node).Append(" Edge: ").Append((object) cursor.C).ToString());
                  cursor.X();
               }
            }
         }
      }

      private sealed class qMG : wx
      {
         public qMG()
         {
         }

         /// <summary>
         /// Constant weight: K gives 1 for any object, including null.
         /// </summary>
         public override int K(object b)
         {
            return 1;
         }
      }

      public sealed class qMO : IComparer
      {
         internal int[] f;
         internal tK C;

         [System.Runtime.CompilerServices.SpecialName]
         public void a(int[] b)
         {
            this.f = b;
         }

         [System.Runtime.CompilerServices.SpecialName]
         public void a(tK b)
         {
            this.C = b;
         }

         /// <summary>
         /// Ranks far ends with an index below C's before those above it, each side with the higher
         /// index first. With C at 5 and ends 2, 4, 7, 9 the result is 4, 2, 9, 7. An end sharing
         /// C's index fits neither side test and falls to the cross-side rule.
         /// </summary>
         public int Compare(object b, object e)
         {
            Yz first = (Yz) b;
            Yz second = (Yz) e;
            int nodeIndex = this.f[this.C.P];
            int firstIndex = this.f[first.t(this.C).P];
            int secondIndex = this.f[second.t(this.C).P];
            if (firstIndex == secondIndex)
               return 0;
            bool sameSide = (firstIndex > nodeIndex && secondIndex > nodeIndex) || (firstIndex < nodeIndex && secondIndex < nodeIndex);
            if (sameSide)
               return firstIndex < secondIndex ? 1 : -1;
            return firstIndex < secondIndex ? -1 : 1;
         }
      }

      public sealed class qMb : IComparer
      {
         internal tK g;
         internal int[] p;

         [System.Runtime.CompilerServices.SpecialName]
         public void a(tK b)
         {
            this.g = b;
         }

         [System.Runtime.CompilerServices.SpecialName]
         public void a(int[] b)
         {
            this.p = b;
         }

         /// <summary>
         /// Mirror of qMO: ends above C's index come first, each side ascending. With C at 5 and
         /// ends 2, 4, 7, 9 the result is 7, 9, 2, 4.
         /// </summary>
         public int Compare(object b, object e)
         {
            Yz first = (Yz) b;
            Yz second = (Yz) e;
            int nodeIndex = this.p[this.g.P];
            int firstIndex = this.p[first.t(this.g).P];
            int secondIndex = this.p[second.t(this.g).P];
            if (firstIndex == secondIndex)
               return 0;
            bool sameSide = (firstIndex > nodeIndex && secondIndex > nodeIndex) || (firstIndex < nodeIndex && secondIndex < nodeIndex);
            if (sameSide)
               return firstIndex < secondIndex ? -1 : 1;
            return firstIndex < secondIndex ? 1 : -1;
         }
      }

      public sealed partial class qML : IComparer
      {
         [System.Runtime.CompilerServices.SpecialName]
         public void a(td b)
         {
            this.P = b;
         }

         public int Compare(object b, object e)
         {
            Yz first = (Yz) b;
            Yz second = (Yz) e;
            // Edges rank by their IndexOf in P, so P must be set through a(td) before sorting.
            return YM.v(this.P.IndexOf(first), this.P.IndexOf(second));
         }
      }
   }
}
