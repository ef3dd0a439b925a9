/*
 * Declares the internal HXA contract. Its methods map SRA values to doubles and IP and back,
 * expose four IComparer providers, and take up to three SRA arguments to return int or bool
 * results.
 */
using System.Collections;
namespace A
{
 internal interface HXA
 {
  double I(SRA R);
  double V(SRA R);
  IP J(SRA R);
  SRA T(double R, double L);
  SRA O(IP R);
  [System.Runtime.CompilerServices.SpecialName]
  IComparer K();
  [System.Runtime.CompilerServices.SpecialName]
  IComparer G();
  [System.Runtime.CompilerServices.SpecialName]
  IComparer F();
  int D(SRA R, SRA L, SRA S);
  int Z(WRA R, SRA L);
  bool Q(SRA R, SRA L, SRA S);
  bool P(SRA R, SRA L, SRA S);
  bool H(SRA R, SRA L, SRA S);
  WRA XR(SRA R, SRA L);
  [System.Runtime.CompilerServices.SpecialName]
  IComparer RR();
  bool AR(SRA[] R, SRA L);
 }
}
