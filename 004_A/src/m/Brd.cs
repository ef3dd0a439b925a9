/*
 * MM passes the node's h0() and result to oF on the Bad from context.d().dj(), then returns
 * result. r loops over a switch on an integer state and finally returns either the concatenation
 * of its three arguments or null.
 */
namespace M
{
   internal sealed class Brd : Baj
   {
      public Bad MM( Baq node, BaM context, BaI result )
      {
         Bad direction = context.d().dj();
         direction.oF( node.h0(), result );
         return result;
      }
      public Brd()
      {
      }
      internal static string r<T0, T1, T2>( T2 first, T0 second, T1 third, char seed, char check ) where T0 : class where T1 : class where T2 : class
      {
         string result = null;
         int parity = 0;
         int counter;
         int state;
         byte[] bytesA = UM.qO;
         int[] ints = BB.Wu.qs;
         char[] chars = zr.qH;
         byte[] bytesB = IO.Hx;

         counter = 0;
         // The start state and several later transitions are computed from entries of the static
         // arrays read above, so which cases run depends on them.
         state = ints[174] - 21268;
         while ( true )
         {
            switch ( state )
            {
            case 0:
               counter++;
               // parity becomes check × (check + 1), a product of consecutive integers, so it
               // stays even even after int overflow. Cases 6 and 11 therefore always move to state
               // 9, which returns result.
               parity = check * check;
               parity = check + parity;
               state = 11;
               break;
            case 1:
            case 7:
               result = string.Concat( (string) (object) first, (string) (object) second, (string) (object) third );
               state = bytesB[77] - 93;
               break;
            case 2:
               result = null;
               state = 0;
               break;
            case 3:
               // With counter 0, this holds only when check ^ seed is 122; with counter 1, only
               // when it is 123.
               if ( ( ( check ^ seed ) - 122 ^ counter ) == 0 )
                  state = chars[214] - 4315;
               else
                  state = 2;
               break;
            case 4:
               state = 3;
               break;
            case 5:
            case 8:
               counter = 0;
               state = ints[174] - 21268;
               break;
            case 6:
            case 11:
               if ( parity % 2 != 0 )
                  state = 3;
               else
                  state = 9;
               break;
            case 9:
               return result;
            default:
               state = bytesA[98] + 6;
               break;
            }
         }
      }
   }
}
