/*
 * Gets data from a Bae by casting the object straight to rF or Bz and calling XH, without first
 * resolving it against another LS. u loops over a switch on an integer state and ends by returning
 * either Convert.ToString(value) or null.
 */
using System;

namespace M
{
   internal sealed class Brq : BBt
   {
      public override Bae.WVT ot( Bae data, object node )
      {
         // A non-null argument of another type makes the cast throw InvalidCastException.
         return data.XH( (rF) node );
      }
      public override Bae.WVy oD( Bae data, object edge )
      {
         return data.XH( (Bz) edge );
      }
      public Brq()
      {
      }
      internal static string u( int value, short seed, int check )
      {
         object result = null;
         int counter;
         int first;
         int second;
         int state;
         int[] intsA = BB.Wu.qs;
         int[] intsB = Mz.G;
         int[] intsC = FF.sz.qA;
         byte[] bytes = vv.qt;
         char[] chars = vp.Ly.I;

         counter = 0;
         // The start state and several transitions come from entries of the static arrays read
         // above.
         state = intsB[47] - 65205;
         while ( true )
         {
            switch ( state )
            {
            case 0:
               state = 11;
               break;
            case 1:
               return result as string;
            case 2:
            case 10:
            case 11:
               // With counter 0, this holds only when check ^ seed equals 74; otherwise case 4
               // sets result to null.
               if ( ( ( check ^ seed ) - 74 ^ counter ) == 0 )
                  state = 5;
               else
                  state = 4;
               break;
            case 3:
               state = chars[66] - 50434;
               break;
            case 4:
               result = null;
               state = intsC[91] - 52080;
               break;
            case 5:
               result = System.Convert.ToString( value );
               state = bytes[102] - 46;
               break;
            case 7:
               counter = 0;
               state = intsB[47] - 65205;
               break;
            case 8:
            case 9:
               counter++;
               second = 69;
               first = 239;
               // 239 − 69 × 4 = −37 is below 956, so cases 8 and 9 always move to state 1 and
               // return.
               if ( 956 > first - second * 4 )
                  state = 1;
               else
                  state = 0;
               break;
            default:
               state = intsA[198] - 47344;
               break;
            }
         }
      }
   }
}
