/*
 * Internal contract of two bool tests, one on a graph and one on an eKe.
 */
namespace m
{
   internal interface eOU
   {
      bool LR(zaldaNia.jalsaTro.Algorithms.Graph graph);

      bool Lh(eKe item);
   }
}
