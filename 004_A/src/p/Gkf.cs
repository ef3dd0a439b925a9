namespace p
{
   using System;
   
   
   internal sealed class Gkf
   {
      private int index;
      
      internal Gkf(int value)
      {
         // 1000 is kept as is, and any other value is wrapped into 0..3. For example, -1 becomes 3
         // and 6 becomes 2.
         if(value != 1000)
         {
            while(value < 0)
            {
               value = value + 4;
            }
            while(value > 3)
            {
               value = value - 4;
            }
         }
         this.index = value;
      }

      public static Gkf x(int value)
      {
         if(value != 1000)
         {
            while(value < 0)
            {
               value = value + 4;
            }
            while(value > 3)
            {
               value = value - 4;
            }
         }
         switch(value)
         {
            case 0:
            {
               return Gkf.k;
            }
            case 1:
            {
               return Gkf.cia;
            }
            case 2:
            {
               return Gkf.A;
            }
            case 3:
            {
               return Gkf.q;
            }
            // After the wrapping above, only 1000 can arrive here.
            default:
            {
               if(value == 1000)
               {
                  return Gkf.D;
               }
               throw new System.Exception(yu.R<object, object>("Invalid number in direction construction: ", (object) value, '\u00B2', 130));
            }
         }
      }
      
      /// <summary>
      /// Maps '^' to 0, '&gt;' to 1, '_' to 2, '&lt;' to 3 and '+' to D. Any other character
      /// throws.
      /// </summary>
      public static Gkf I(char symbol)
      {
         int value = -1;
         switch(symbol)
         {
            case '+':
            {
               value = 1000;
               break;
            }
            case '<':
            {
               value = 3;
               break;
            }
            case '>':
            {
               value = 1;
               break;
            }
            case '_':
            {
               value = 2;
               break;
            }
            case '^':
            {
               value = 0;
               break;
            }
            default:
            {
               throw new System.Exception(yu.R<object, object>("Direction Constructor: Invalid character: ", (object) symbol, '\u02A1', 657));
            }
         }
         return Gkf.x(value);
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Gkf c()
      {
         // x(1000) returns D, so turning D leaves it unchanged.
         if((object) this == (object) Gkf.D)
         {
            return Gkf.x(this.index);
         }
         // Steps one index forward, with '<' (3) wrapping to '^' (0).
         int next = this.index + 1;
         if(next > 3)
         {
            next = 0;
         }
         return Gkf.x(next);
      }
      
      public Gkf Yp(int count)
      {
         if((object) this == (object) Gkf.D)
         {
            return Gkf.x(this.index);
         }
         Gkf result = this;
         // Applies c count times, so count 5 gives the same as 1, and zero or a negative count
         // returns this.
         for(int i = 0; i < count; i++)
         {
            result = result.c();
         }
         return result;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Gkf h()
      {
         if((object) this == (object) Gkf.D)
         {
            return Gkf.x(this.index);
         }
         int previous = this.index - 1;
         if(previous < 0)
         {
            previous = 3;
         }
         return Gkf.x(previous);
      }
      
      public Gkf Yg(int count)
      {
         if((object) this == (object) Gkf.D)
         {
            return Gkf.x(this.index);
         }
         Gkf result = this;
         for(int i = 0; i < count; i++)
         {
            result = result.h();
         }
         return result;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public Gkf d()
      {
         if((object) this == (object) Gkf.D)
         {
            return Gkf.D;
         }
         // Adds two and wraps, so 1 gives 3 and 3 gives 1.
         int opposite = this.index + 2;
         if(opposite > 3)
         {
            opposite = opposite - 4;
         }
         return Gkf.x(opposite);
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public bool a()
      {
         int value;
         value = this.o();
         return value == 1 || value == 3;
      }
      
      [System.Runtime.CompilerServices.SpecialName]
      public bool g()
      {
         int value;
         value = this.o();
         return value == 0 || value == 2;
      }
      
      public bool w(Gkf other)
      {
         int sum;
         // True when both indexes are on the same axis, so the sum is even; for example, 1 + 3 =
         // 4. Any sum involving D is at least 1000, so the result is false.
         sum = this.index + other.index;
         return sum < 1000 && sum % 2 == 0;
      }
      
      public bool Yp(Gkf other)
      {
         // D never matches, not even D itself. All other directions compare by index, not by
         // reference.
         if((object) this == (object) Gkf.D || (object) other == (object) Gkf.D)
         {
            return false;
         }
         return this.index == other.o();
      }
      
      public int o()
      {
         return this.index;
      }
      
      public int G()
      {
         return this.index;
      }
      
      public char B()
      {
         if((object) this == (object) Gkf.D)
         {
            return '+';
         }
         return Gkf.Symbols[this.index];
      }
      
      public override string ToString()
      {
         if((object) this == (object) Gkf.D)
         {
            return "+";
         }
         return Gkf.Names[this.index];
      }
      
      /// <summary>
      /// Clockwise turns from this to other, in 0..3, equal directions giving 0; for example up
      /// to left gives 3.
      /// </summary>
      internal int Yg(Gkf other)
      {
         int difference = other.index - this.index;
         if(difference == 4)
         {
            difference = 0;
         }
         else if(difference < 0)
         {
            difference = difference + 4;
         }
         return difference;
      }
      
      public static readonly Gkf k = new Gkf(0);
      public static readonly Gkf cia = new Gkf(1);
      public static readonly Gkf A = new Gkf(2);
      public static readonly Gkf q = new Gkf(3);
      public static readonly Gkf D = new Gkf(1000);
      private static readonly string[] Names = new string[] { "^", ">", "_", "<" };
      private static readonly char[] Symbols = new char[] { '^', '>', '_', '<' };
      private static double Tolerance = 0.0001;
   }
}
