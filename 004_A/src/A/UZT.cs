/*
 * Internal interface where V returns a PTX and R a bool, while F and D each take a PTX and an int.
 */
namespace A {
internal interface UZT{PTX V();bool R();void I();void F(PTX Z,int T);void D(PTX Z,int T);}}
