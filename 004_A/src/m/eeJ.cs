/*
 * Internal contract of parameterless queries: thirteen doubles, two eea values, a node, three
 * bools and another eeJ.
 */
namespace m
{
   internal interface eeJ
   {
      eea h0();
      double h1();
      double h2();
      double h3();
      double h4();
      double h5();
      double h6();
      eea h7();
      double h9();
      double ia();
      double ib();
      double ic();
      double ie();
      WC h8();
      bool hz();
      eeJ hy();

      double id();
      double @if();
      bool hw();
      bool hx();
   }
}
