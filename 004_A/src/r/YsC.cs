/*
 * Builds a vertex order greedily. Each step takes, from a candidate list, a node with the smallest
 * count in cat. It appends that node to the output, marks it in cau and lowers the counts of its
 * unmarked neighbours. Candidates come first from the neighbours touched by the previous step, and
 * only when that set is empty from all remaining nodes. cat and cau are indexed by node.P, and WE
 * calls Ld before anything reads them.
 */
namespace r
{
   using Exception = System.Exception;
   using zaldaNia.jalsaTro.Algorithms;

   internal partial class YsC
   {
      protected bool T = false;
      protected Graph cas;

      protected int[] cat = null;

      protected bool[] cau = null;

      protected tV L;
      protected tV cav;
      protected tV caw;
      protected dN V;
      protected long cax = 1306737L;

      [System.Runtime.CompilerServices.SpecialName]
      public virtual void a(bool b)
      {
         this.T = b;
      }

      public virtual void WE(tt b)
      {
         this.Ld();
         b.Clear();
         this.L.Clear();
         for (tE nodes = this.cas.xh(); nodes.I; nodes.X())
            this.L.Add(nodes.J);
         if (((tf) this.L).W)
            return;
         // Seeds the loop: with no previous step, the candidates are the minimum-count nodes of
         // the whole graph.
         this.LL(this.L, this.caw);
         if (((tf) this.caw).W)
            throw new Exception("Graph consists only of directed circles");
         this.QW(this.L, this.caw, this.cav, b);
         while (!((tf) this.L).W)
         {
            this.LL(this.cav, this.caw);
            if (((tf) this.caw).W)
               this.LL(this.L, this.caw);
            if (((tf) this.caw).W)
               throw new Exception("Graph contains a directed circle");
            this.QW(this.L, this.caw, this.cav, b);
         }
      }

      /// <summary>
      /// Keeps every node of b tied at the lowest cat value. E.g. counts 3, 1, 1, 2 set the minimum
      /// to 3, then to 1, clearing c at that point, so c ends with the two nodes of count 1.
      /// </summary>
      protected virtual void LL(tV b, tV c)
      {
         c.Clear();
         int minimum = int.MaxValue;
         for (int index = 0; index < b.y; ++index)
         {
            tK node = (tK) b.A(index);
            int count = this.cat[node.P];
            if (count < minimum)
            {
               minimum = count;
               c.Clear();
            }
            if (count == minimum)
               c.Add((object) node);
         }
      }

      public virtual void QW(tV b, tV c, tV d, tt e)
      {
         // With T set the node comes from a(c); otherwise the first candidate is taken.
         tK node = this.T ? this.a(c) : (tK) c.A(0);
         int position = b.IndexOf((object) node);
         if (position >= 0)
            b.Remove(position);
         e.Add(node);
         d.Clear();
         // Marking before the edge walk skips a self-loop back to this node and excludes the node
         // from every later neighbour update.
         this.cau[node.P] = true;
         for (tY edges = node.SB(); edges.I; edges.X())
         {
            Yz edge = edges.C;
            tK neighbor = edge.t(node);
            int neighborIndex = neighbor.P;
            if (!this.cau[neighborIndex])
            {
               // Example: an unmarked neighbour with count 2 drops to 1 and is added to d, so it
               // is a candidate for the next step; parallel edges decrement it and add it once per
               // edge.
               --this.cat[neighborIndex];
               d.Add((object) neighbor);
            }
         }
      }

      protected virtual tK a(tV b)
      {
         // Picks from b at the index V.Tk returns for its size; an empty list throws before V is
         // used.
         if (b.y == 0)
            throw new Exception("Given an empty list!");
         return (tK) b.A(this.V.Tk(b.y));
      }
   }
}
