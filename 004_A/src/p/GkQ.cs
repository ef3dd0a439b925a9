/*
 * Runs a compaction pass over two problems in turn, the first fully before the second. For each
 * problem, a(Geb) builds per-edge cost and length maps and per-node value maps on the problem's
 * graph, optionally runs Gku, and raises the cost of edges that link an element to a partner
 * pointing back at it. It then passes the graph and three of the maps to Xe.K and writes the node
 * values found afterward back into the elements. Every map it creates is released before it
 * returns. skipPreprocessing, set through a(bool), decides whether the Gku step runs.
 */
namespace p
{
   using System;
   
   
   internal sealed class GkQ : GfZ
   {
      private bool skipPreprocessing;
      
      public void Xp(GfR layout, Geb firstProblem, Geb secondProblem)
      {
         Wd.O(this, 3, "Simplex Compaction");
         this.a(firstProblem);
         this.a(secondProblem);
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public void a(bool value)
      {
         this.skipPreprocessing = value;
      }
      
      public void a(Geb problem)
      {
         zaldaNia.jalsaTro.Algorithms.Graph graph = problem.c();
         WV costs = graph.UV();
         WV lengths = graph.UV();
         WQ nodeValues = graph.Uk();
         WQ nodeLists = graph.Uk();
         for(Wu nodes = graph.Ug(); nodes.e; nodes.V())
         {
            nodeLists.V(nodes.h, new Wf());
         }
         for(WG edges = graph.Ue(); ((GA)edges).e; edges.V())
         {
            // Each length comes from the edge's element, converted through We.Wj. Each cost is
            // taken directly from problem.I.
            lengths.J(edges.e, We.Wj(problem.JX(edges.e)));
            costs.J(edges.e, problem.I(edges.e));
         }
         // Gku runs after edge lengths and costs are captured but before node values are read. Any
         // change it makes to elements therefore reaches the starting node values, not the edge
         // data.
         if(!this.skipPreprocessing)
         {
            Gku preprocessor = new Gku();
            preprocessor.G(problem);
         }
         for(Wu nodes = graph.Ug(); nodes.e; nodes.V())
         {
            nodeValues.J(nodes.h, problem.JX(nodes.h).k());
         }
         for(Wu nodes = graph.Ug(); nodes.e; nodes.V())
         {
            Wc node = nodes.h;
            Gei element = problem.JX(node);
            GeP partner = problem.Jl(element);
            // Only when the partner's k refers back to this same element is the edge found through
            // node.R given cost 20000, replacing the cost read earlier.
            if(partner != null && (object) partner.k == (object) element)
            {
               GZ edge = node.R(partner.Y.f());
               costs.J(edge, 20000);
            }
         }
         // nodeValues is read back after this call, so it must still be attached to the graph
         // here.
         Xe.K(graph, nodeValues, costs, lengths);
         for(Wu nodes = graph.Ug(); nodes.e; nodes.V())
         {
            Gei element = problem.JX(nodes.h);
            element.c(nodeValues.U(nodes.h));
         }
         // Each map made through UV or Uk at the top is released here through Uj or UY, so no
         // per-call map stays on the graph.
         graph.Uj(nodeValues);
         graph.Uj(nodeLists);
         graph.UY(costs);
         graph.UY(lengths);
      }
      
      public GkQ()
      {
      }
      
      /// <summary>
      /// Loops over integer states starting at 11 and returns result cast to Type once it reaches
      /// state 3 or 4. State 2 sets result to the instance's runtime type and state 10 sets it to
      /// typeof(bQ). Later states are read from table entries, and state 1 or 9 returns with result
      /// still null.
      /// </summary>
      internal static System.Type X<T0>(T0 instance, char key, int salt)
      {
         System.Runtime.InteropServices._Type result = null;
         int counter = 0;
         int state = 11;
         char[] firstTable = cR.gX;
         int[] secondTable = lR.H;
         char[] thirdTable = GiR.qt;
         while(true)
         {
            switch(state)
            {
               case 1:
               case 9:
               {
                  state = 3;
                  break;
               }
               case 2:
               {
                  result = ((object)instance).GetType();
                  state = 5;
                  break;
               }
               case 3:
               case 4:
               {
                  return (object) result as System.Type;
               }
               case 5:
               {
                  counter = counter + 1;
                  state = 3;
                  break;
               }
               case 6:
               {
                  state = 7;
                  break;
               }
               case 7:
               {
                  if(((key ^ salt) - 75 ^ counter) == 0)
                  {
                     state = secondTable[109] - 8017;
                  }
                  else
                  {
                     state = firstTable[263] - 3700;
                  }
                  break;
               }
               case 8:
               {
                  state = firstTable[262] - 47163;
                  break;
               }
               case 10:
               {
                  result = typeof(bQ);
                  state = thirdTable[265] - 40778;
                  break;
               }
               case 11:
               {
                  counter = 0;
                  state = 7;
                  break;
               }
               default:
               {
                  state = 11;
                  break;
               }
            }
         }
      }
   }
}
