/*
 * Orders the items of a Yds tree, starting from a queue seeded with tree.gy(). Items where iw()
 * holds are emitted to the output. Every other item has the graph ordered by the inherited greedy
 * routine, then the items tree.a gives for the resulting nodes are queued in that order. tracker
 * and graphState bracket each such step with matching calls before and after it.
 */
namespace r
{
   using zaldaNia.jalsaTro.Algorithms;

   internal sealed class YsV : YsC
   {
      private Graph graph = null;
      private Yds tree = null;

      public YsV(Graph b, Yds c)
      {
         this.graph = b;
         this.tree = c;
      }

      public override void WE(tt b)
      {
         YdM tracker = new YdM(this.graph, this.tree);
         tracker.z();
         tracker.l();
         YR queue = new YR();
         tt order = new tt();
         EV graphState = new EV(this.graph);
         tracker.r();
         queue.e(this.tree.gy());
         while (!queue.W)
         {
            YdK item = (YdK) queue.C();
            if (item.iw())
            {
               // These items end their branch: their a() value goes into b and nothing is queued
               // for them.
               b.q((object) item.a());
            }
            else
            {
               tracker.vu(item);
               graphState.V();
               order.Clear();
               this.fu(this.graph);
               // base.WE reads cas, and fu(graph) runs just before it; order is cleared again
               // inside base.WE.
               base.WE(order);
               tE cursor = order.j();
               // Children are queued in the order base.WE placed their nodes, walked from u()
               // onward with F().
               for (cursor.u(); cursor.I; cursor.F())
                  queue.e(this.tree.a(cursor.J));
               graphState.z();
               tracker.r(item);
            }
         }
         tracker.m();
         tracker.jY();
         tracker.t();
      }
   }
}
