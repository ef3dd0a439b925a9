/*
 * Mirrors a Ydd structure as a plain Graph x. Each item from cbg.pc() becomes a node, and each
 * item edge becomes an edge in x. Two-way maps link items with nodes and original edges with copy
 * edges. t() rebuilds the copy, r, j and WI translate in either direction, and LC releases the
 * maps and clears x.
 */
namespace r
{
   using zaldaNia.jalsaTro.Algorithms;

   internal class Ysj
   {
      protected Ydd cbg = null;
      protected Graph cbh = null;
      protected Graph x;

      protected Yds cbi = null;

      private tL copyToEdge;
      private tL edgeToCopy;
      private to itemToNode;
      private tN nodeToItem;

      public Ysj(Ydd a)
      {
         this.cbg = a;
         this.cbh = this.cbg.d();
         this.cbi = this.cbg.e();
         this.x = new Graph();
         // copyToEdge maps copy edges of x back to the originals; edgeToCopy goes the other way,
         // and LE fills both together.
         this.copyToEdge = this.x.xY();
         this.edgeToCopy = ER.c();
         this.itemToNode = (to) new EL();
         this.nodeToItem = this.x.xm();
      }

      public virtual void LC()
      {
         // The edge and node maps are released and itemToNode emptied before x itself is cleared.
         this.x.PE(this.copyToEdge);
         this.cbh.PE(this.edgeToCopy);
         this.itemToNode.kQ();
         this.x.Pr(this.nodeToItem);
         this.x.xr();
      }

      public virtual Yz r(Yz a)
      {
         return (Yz) this.copyToEdge.g((object) a);
      }

      public virtual Yz j(Yz a)
      {
         return (Yz) this.edgeToCopy.g((object) a);
      }

      public virtual tK WI(YKo a)
      {
         return (tK) this.itemToNode.kP((object) a);
      }

      public virtual YKo WI(tK a)
      {
         return (YKo) this.nodeToItem.g((object) a);
      }

      protected virtual void LE(Yz a, Yz b)
      {
         this.copyToEdge.g((object) b, (object) a);
         this.edgeToCopy.g((object) a, (object) b);
      }

      protected virtual void LE(YKo a, tK b)
      {
         this.itemToNode.A(a, (object) b);
         this.nodeToItem.g((object) b, (object) a);
      }

      public virtual void t()
      {
         this.x.xr();
         this.itemToNode.kQ();
         this.cbg.pp();
         // All nodes are created in this first pass, so in the second pass WI finds the target
         // node of any edge whatever the order of the items.
         for (YKx items = this.cbg.pc(); items.I; items.X())
         {
            YKo item = items.hd();
            tK node = this.x.s();
            this.LE(item, node);
         }
         for (YKx items = this.cbg.pc(); items.I; items.X())
         {
            YKo item = items.hd();
            tK source = this.WI(item);
            for (tY edges = item.e(); edges.I; edges.X())
            {
               Yz edge = edges.C;
               // The target item is found through the edge's partner from vS and then vw of that
               // partner; the copy runs from this item's node to that item's node.
               Yz partner = this.cbg.vS(edge);
               tK target = this.WI(this.cbg.vw(partner));
               Yz copy = this.x.H(source, target);
               this.LE(edge, copy);
            }
         }
      }
   }
}
