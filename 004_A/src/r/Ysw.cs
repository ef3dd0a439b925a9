/*
 * Splits each node's incident edges in graph P by a vertex order. Edges whose far end has an order
 * not above the node's own go into J, the rest into w, both indexed by node.P. q then sorts each
 * list with a node-aware comparator, so J lists higher-ranked ends first and w lists lower-ranked
 * ends first. qMf compares nodes by the same kind of order array, and d, b and c expose stored
 * lists.
 */
namespace r
{
   using System.Collections;
   using System.Runtime.CompilerServices;
   using System.Threading;
   using zaldaNia.jalsaTro.Algorithms;

   internal sealed partial class Ysw
   {
      private Ysw.qMn F;
      private Ysw.qMY cay;
      private Ysw.qMf caz;
      private Graph P;
      private tB[] C;
      private double[] cba;
      private tB[] T;
      private double[] cbb;
      private tK[] B;
      private tB[] J;
      private tB[] w;
      private tB cbc;
      private tB E;
      private tL cbe;

      [SpecialName]
      public tV d()
      {
         return (tV) this.cbc;
      }

      [SpecialName]
      public tV b()
      {
         return (tV) this.E;
      }

      [SpecialName]
      public td c()
      {
         return (td) this.cbd;
      }

      private void q(int[] a)
      {
         // Both comparators share the order array a; their node is switched inside the loop before
         // each sort.
         this.F.a(a);
         this.cay.a(a);
         for (tE nodes = this.P.xh(); nodes.I; nodes.X())
         {
            tK node = (tK) nodes.J;
            int nodeIndex = node.P;
            tB lowerEdges = this.J[nodeIndex];
            // The lists are reused on every call, so clearing them drops edges sorted under a
            // previous order.
            lowerEdges.Clear();
            tB upperEdges = this.w[nodeIndex];
            upperEdges.Clear();
            for (tY edges = node.SB(); edges.I; edges.X())
            {
               Yz edge = edges.C;
               // Ties go to J. With node order 5 and far ends 2, 5, 7, 4, 9, J gets 2, 5, 4 and w
               // gets 7, 9. A self-loop always lands in J.
               if (a[node.P] >= a[edge.t(node).P])
                  lowerEdges.Add((object) edge);
               else
                  upperEdges.Add((object) edge);
            }
            this.F.a(node);
            // qMn ranks J's ends descending (5, 4, 2 in the example), and qMY then ranks w
            // ascending (7, 9).
            YM.n(lowerEdges, this.F);
            this.cay.a(node);
            YM.n(upperEdges, this.cay);
         }
      }

      public void r()
      {
      }

      internal static void L<T0>(T0 a, int e, short f)
      {
         int counter = 0;
         int dividend = 0;
         int offset = 0;
         byte[] table = YNo.qVx.hK;
         // The loop starts in the default case, which resets counter and jumps to the state stored
         // in table[415].
         int state = 7;
         while (true)
         {
            switch (state)
            {
               case 0:
               case 5:
                  return;
               // States 1, 4 and 8 compute 1984 / 2 - 447 = 545. Since 992 < 545 is false, they
               // always move on to state 0 and return.
               case 1:
                  ++counter;
                  dividend = 1984;
                  offset = 447;
                  state = 992 < dividend / 2 - offset ? 3 : 0;
                  break;
               case 2:
                  state = 992 < dividend / 2 - offset ? 3 : 0;
                  break;
               case 3:
                  // State 3 writes YwP.L[230]. If ((f ^ e) - 65) ^ counter is 0 it goes to state
                  // 4, where Monitor.PulseAll throws SynchronizationLockException unless the
                  // thread holds a's lock. Otherwise it returns through states 6, 1 and 0.
                  int mixed = ((int) f ^ e) - 65;
                  YwP.L[230] = YwP.L[230] - (int) f & 186;
                  state = (mixed ^ counter) == 0 ? 4 : 6;
                  break;
               case 4:
               case 8:
                  Monitor.PulseAll((object) a);
                  ++counter;
                  dividend = 1984;
                  offset = 447;
                  state = 992 < dividend / 2 - offset ? 3 : 0;
                  break;
               case 6:
                  state = 1;
                  break;
               default:
                  counter = 0;
                  state = table[415];
                  break;
            }
         }
      }

      internal sealed class qMn : IComparer
      {
         private tK node;
         private int[] order;

         [SpecialName]
         public void a(tK e)
         {
            this.node = e;
         }

         [SpecialName]
         public void a(int[] e)
         {
            this.order = e;
         }

         /// <summary>
         /// Descending by far-end order index: the edge whose other end has the larger index sorts
         /// first, and equal indices tie.
         /// </summary>
         public int Compare(object e, object f)
         {
            Yz first = (Yz) e;
            Yz second = (Yz) f;
            int firstIndex = this.order[first.t(this.node).P];
            int secondIndex = this.order[second.t(this.node).P];
            if (firstIndex < secondIndex)
               return 1;
            if (firstIndex > secondIndex)
               return -1;
            return 0;
         }
      }

      internal sealed class qMY : IComparer
      {
         private tK node;
         private int[] order;

         [SpecialName]
         public void a(tK e)
         {
            this.node = e;
         }

         [SpecialName]
         public void a(int[] e)
         {
            this.order = e;
         }

         /// <summary>
         /// Ascending by far-end order index, the reverse of qMn.
         /// </summary>
         public int Compare(object e, object f)
         {
            Yz first = (Yz) e;
            Yz second = (Yz) f;
            int firstIndex = this.order[first.t(this.node).P];
            int secondIndex = this.order[second.t(this.node).P];
            if (firstIndex < secondIndex)
               return -1;
            if (firstIndex > secondIndex)
               return 1;
            return 0;
         }
      }

      internal sealed class qMf : IComparer
      {
         private int[] order;

         [SpecialName]
         public void a(int[] e)
         {
            this.order = e;
         }

         public int Compare(object e, object f)
         {
            // Ranks nodes by order[P] through YM.v, so order must be set and cover every node
            // index compared.
            int index1 = this.order[((tK) e).P];
            int index2 = this.order[((tK) f).P];
            return YM.v(index1, index2);
         }

         /// <summary>
         /// Starts at state 9, which clears counter and goes to state 1. When state 1's test ((g ^
         /// f) - 73) ^ counter is non-zero, state 10 sets type to typeof(YPP.qJL). State 5 then
         /// checks 2163 &gt; 721 - 623 * 3 = -1148, which holds, so the method returns through
         /// state 7. When the test is zero, table bytes choose the next state.
         /// </summary>
         internal static System.Type l<T0>(T0 e, short f, char g) where T0 : System.Type
         {
            // Stays null unless state 10 or 11 assigns it; state 11 takes e.GetElementType(),
            // which is null for a type that is not an array, pointer or by-ref type.
            System.Type type = null;
            int counter = 0;
            int factor = 623;
            int limit = 721;
            byte[] table = YNo.qVx.hK;
            byte[] jumpTable = iV.DP.hE;
            byte[] offsetTable = Mf.qqz.aG;
            int[] stateTable = Cx.Oh;
            int state = 9;
            while (true)
            {
               switch (state)
               {
                  case 0:
                  case 7:
                  case 8:
                     return type;
                  case 1:
                     state = ((((int) g ^ (int) f) - 73) ^ counter) == 0 ? table[73] - table[23] : 10;
                     break;
                  case 2:
                     state = stateTable[16] - 65043;
                     break;
                  case 3:
                     state = table[178] - 227;
                     break;
                  case 5:
                     ++counter;
                     state = 2163 > limit - factor * 3 ? 7 : offsetTable[106] - 110;
                     break;
                  case 6:
                     state = 2163 > limit - factor * 3 ? 7 : offsetTable[106] - 110;
                     break;
                  case 9:
                     counter = 0;
                     state = 1;
                     break;
                  case 10:
                     type = typeof (YPP.qJL);
                     state = 5;
                     break;
                  case 11:
                     type = e.GetElementType();
                     state = jumpTable[44];
                     break;
                  default:
                     state = 9;
                     break;
               }
            }
         }
      }
   }
}
