/*
 * Stores a constraint between two nodes: a distance, a weight and a Gkf direction, all set once in
 * the constructor and only read afterward. Gkc creates these with weight 1 and direction cia or A.
 */
namespace p
{
   internal sealed class Gkd
   {
      private Wc firstNode;
      private Wc secondNode;
      /// <summary>
      /// Gkc fills this with a border value divided by bvv, passed through RG.V and converted with
      /// We.Wj.
      /// </summary>
      private int distance;
      private int weight;
      private Gkf direction;
      
      public Gkd(Wc first, Wc second, int distance, int weight, Gkf direction)
      {
         this.firstNode = first;
         this.secondNode = second;
         this.distance = distance;
         this.weight = weight;
         this.direction = direction;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Wc e()
      {
         return this.firstNode;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Wc b()
      {
         return this.secondNode;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public int d()
      {
         return this.distance;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public int a()
      {
         return this.weight;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Gkf c()
      {
         return this.direction;
      }
   }
}
