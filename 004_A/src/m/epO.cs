/*
 * Public contract extending iW with one method that returns an IComparer.
 */
namespace m
{
   public interface epO : iW
   {
      System.Collections.IComparer BP();
   }
}
