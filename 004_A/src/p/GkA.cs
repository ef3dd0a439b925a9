/*
 * Holds two integers, an extra int U and a list of edges in n, and keeps t as an array copy of
 * that list. t is rebuilt after each edge is added. a(GZ) treats t as a pair of edges and returns
 * the one that is not the given edge.
 */
namespace p
{
   using System;
   
   
   internal sealed partial class GkA
   {
      public GZ[] t;
      
      public int cio;
      
      public int U;
      
      public int cip;
      
      /// <summary>
      /// t stays null here until b(GZ) adds an edge, so a() returns null before then.
      /// </summary>
      public GkA(int value)
      {
         this.n = new Wf();
         this.cio = value;
      }
      
      public GkA(GZ edge, int value)
      {
         this.n = new Wf();
         this.cio = value;
         this.n.Add((object) edge);
         // Copies the single edge into a one-element array, so a(GZ) cannot be used until a second
         // edge is added.
         this.t = (GZ[]) ((GZ[]) this.n.q((System.Array) new GZ[1]));
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public int b()
      {
         return this.cio;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public void a(int value)
      {
         this.cio = value;
      }
      
      public void b(GZ edge)
      {
         this.n.Add((object) edge);
         // The copy is sized to the list count after the add, so t always matches n as of the last
         // call.
         this.t = (GZ[]) ((GZ[]) this.n.q((System.Array) new GZ[this.n.w]));
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public WG d()
      {
         return this.n.I();
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public GZ[] a()
      {
         return this.t;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public int c()
      {
         return this.U;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public void b(int value)
      {
         this.U = value;
      }
      
      /// <summary>
      /// Needs t to hold at least two edges. It compares by reference and returns t[1] when edge is
      /// t[0], otherwise t[0], even if edge is in neither slot.
      /// </summary>
      public GZ a(GZ edge)
      {
         if((object) this.t[0] != (object) edge)
         {
            return this.t[0];
         }
         return this.t[1];
      }
   }
}
