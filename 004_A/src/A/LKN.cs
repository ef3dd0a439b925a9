/*
 * Two methods, one mapping a VI to a GKN and one mapping an NJ to a UKN.
 */
namespace A
{
  public interface LKN
  {
    GKN K(VI W);
    UKN H(NJ W);
  }
}
