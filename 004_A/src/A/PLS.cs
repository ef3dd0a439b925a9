/*
 * Four void methods, each taking NJ values together with NJ or CYS arrays.
 */
namespace A
{
  internal interface PLS
  {
    // methods
    void WN(NJ W, NJ[] S);
    void NN(NJ[] W, NJ S);
    void SN(NJ W, CYS[] S, CYS[] H);
    void HN(NJ W, CYS[] S, CYS[] H);
  }
}
