/*
 * One method that returns an OX built from a WEN, a VI and a WY.
 */
namespace A
{
  public interface XOH
  {
    OX Z(A.WEN W, VI S, WY H);
  }
}
