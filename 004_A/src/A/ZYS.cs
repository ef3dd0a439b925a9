/*
 * Extends ZJ with four methods, each taking a CYS and an object, bool, double or int value.
 */
namespace A
{
  internal interface ZYS : ZJ
  {
    // methods
    void NN(CYS W, object S);
    void SN(CYS W, bool S);
    void HN(CYS W, double S);
    void CN(CYS W, int S);
  }
}
