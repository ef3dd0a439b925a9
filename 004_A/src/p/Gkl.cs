/*
 * l passes the graph, the two end nodes and the bound, supply, dual, cost and flow maps to u. If u
 * throws Gkl.a, l repeats the same call on a new GlG and returns that result instead. R, M and P
 * each walk two chains of edges starting from a segment's edges. A walk continues while C holds 1
 * at the edge's B index. At each step it sets cih to 0 at the B index of the other edge in the GkA
 * pair J[edge.B].
 */
namespace p
{
   using System;
   
   
   internal sealed partial class Gkl : Gke
   {
      public int l(zaldaNia.jalsaTro.Algorithms.Graph graph, Wc source, Wc target, WV lowerBounds, WV upperBounds, int limit, WX supplyMap, WX dualMap, WV costMap, WV flowMap)
      {
         GlG fallback;
         try
         {
            return this.u(graph, source, target, lowerBounds, upperBounds, limit, supplyMap, dualMap, costMap, flowMap);
         }
         catch(Gkl.a)
         {
            fallback = new GlG();
            return fallback.l(graph, source, target, lowerBounds, upperBounds, limit, supplyMap, dualMap, costMap, flowMap);
         }
      }
      
      protected void R(GkA segment)
      {
         GZ edge = segment.t[0];
         while(this.C[edge.B] == 1)
         {
            this.cih[J[edge.B].a(edge).B] = 0;
            edge = this.G[edge.B];
         }
         // The second walk starts at G of t[1], not at t[1] itself, unlike the first walk, which
         // starts at t[0].
         edge = this.G[segment.t[1].B];
         while(this.C[edge.B] == 1)
         {
            this.cih[J[edge.B].a(edge).B] = 0;
            edge = this.G[edge.B];
         }
      }
      
      protected void M(GkA segment)
      {
         GZ edge = segment.t[0];
         while(this.C[edge.B] == 1)
         {
            this.cih[J[edge.B].a(edge).B] = 0;
            edge = this.G[edge.B];
         }
         // The second chain follows cil from t[0]. It tests C on the paired edge from J rather
         // than on the edge itself.
         edge = this.cil[segment.t[0].B];
         while(this.C[J[edge.B].a(edge).B] == 1)
         {
            this.cih[J[edge.B].a(edge).B] = 0;
            edge = this.cil[edge.B];
         }
      }
      
      protected void P(GkA segment)
      {
         // Mirrors M, with both walks starting from t[1] instead of t[0].
         GZ edge = segment.t[1];
         while(this.C[edge.B] == 1)
         {
            this.cih[J[edge.B].a(edge).B] = 0;
            edge = this.G[edge.B];
         }
         edge = this.cil[segment.t[1].B];
         while(this.C[J[edge.B].a(edge).B] == 1)
         {
            this.cih[J[edge.B].a(edge).B] = 0;
            edge = this.cil[edge.B];
         }
      }
      
      public Gkl()
      {
      }
      
      private zaldaNia.jalsaTro.Algorithms.Graph v;
      
      private int[] cih;

      private int[] B;

      private int[] S;

      private int[] cii;

      private int[] C;

      private int cij;

      private int N;

      private GeZ X;

      private WX cik;

      private GZ[] cil;

      private GZ[] G;

      private int[] Y;
      
      internal object[] F;
      
      protected GkA[] J;
      
      internal int cim;
      
      internal Wc K;
      
      internal Wc x;
      
      internal WV T;
      
      internal GlV[] cin;
      
      /// <summary>
      /// Thrown to make l switch to GlG, always with the same fixed message.
      /// </summary>
      [Serializable]
      internal sealed class a : Exception
      {
         internal a() : base("Unknown predecessor type !")
         {
            
         }
      }
   }
}
