/*
 * Internal extension of JST returning KZX, WZX and two PTX values, plus void methods AX and SX.
 */
namespace A {
internal interface XZQ:JST {KZX OX ();WZX GX ();void AX (OZQ Z);void SX (QXX Z);PTX BX ();PTX CX ();}}
