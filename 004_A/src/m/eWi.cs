/*
 * Internal contract with a single parameterless void method, Fg.
 */
namespace m
{
   internal interface eWi
   {
      void Fg();
   }
}
