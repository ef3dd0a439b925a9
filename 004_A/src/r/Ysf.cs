/*
 * Wraps a YG cursor taken from a YR and exposes its current element, validity, size and stepping
 * through it.
 */
namespace r
{
   using zaldaNia.jalsaTro.Algorithms;

   internal sealed class Ysf : YKx
   {
      internal YG i = null;

      internal Ysf(YR a)
      {
         this.i = a.K();
      }

      [System.Runtime.CompilerServices.SpecialName]
      public YKo hd()
      {
         // Casts the same element Current returns to YKo; any other element type throws
         // InvalidCastException.
         return (YKo) this.i.D;
      }

      public object Current
      {
         get
         {
            return i.D;
         }
      }

      public void r()
      {
         // Steps with F; if that leaves the cursor invalid, u() repositions it, so repeated r()
         // calls do not stay on an invalid position.
         this.F();
         if (this.Ok)
            return;
         this.u();
      }

      public void w()
      {
         // Same pattern as r(): steps with X and, on an invalid position, repositions with M().
         this.X();
         if (this.Ok)
            return;
         this.M();
      }

      public bool Ok
      {
         get
         {
            return i.I;
         }
      }

      public void X()
      {
         i.X();
      }

      public void F()
      {
         i.F();
      }

      public void M()
      {
         i.M();
      }

      public void u()
      {
         i.u();
      }

      public int Size
      {
         get
         {
            return i.c;
         }
      }
   }
}
