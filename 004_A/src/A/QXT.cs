/*
 * Internal contract over FXT values. H builds one from two doubles, F and D read doubles back, P
 * and J map to and from BM, and four members supply IComparer instances.
 */
namespace A{
internal interface QXT{
double F(FXT Z);double D(FXT Z);BM P(FXT Z);FXT H(double Z,double T);FXT J(BM Z);System.Collections.IComparer O();System.Collections.IComparer G();System.Collections.IComparer S();int M(FXT Z,FXT T,FXT Q);int U(BXT Z,FXT T);bool L(FXT Z,
FXT T,FXT Q);bool K(FXT Z,FXT T,FXT Q);bool W(FXT Z,FXT T,FXT Q);BXT ZX(FXT Z,FXT T);System.Collections.IComparer XX();bool TX(FXT[]Z,FXT T);}}
