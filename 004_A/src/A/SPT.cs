/*
 * Internal interface where U and L return WPT and KPT from a PTX and a JZX; the other members take
 * no arguments.
 */
namespace A{
internal interface SPT{WPT U(PTX Z);KPT L(JZX Z);int K();double W();double ZX();double XX();double TX();double QX();double VX();double RX();double YX();XET IX();
int NX();HHX FX();}}
