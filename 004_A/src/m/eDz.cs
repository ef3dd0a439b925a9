/*
 * Internal contract with one int-returning method over a graph, two nodes, maps and lists.
 */
namespace m
{
   internal interface eDz
   {
      int P(zaldaNia.jalsaTro.Algorithms.Graph graph, WC first, WC second, WO firstMap, WO secondMap, int count, Wz firstList, Wz secondList, WO thirdMap, WO fourthMap);
   }
}
