/*
 * Internal interface of parameterless methods returning doubles, bools, XET and PTX values, with
 * XX returning another WPT.
 */
namespace A{
internal interface WPT{XET RX();double YX();double IX();double NX();double FX();double CX();double BX();XET DX();
double HX();double EX();double JX();double OX();double AX();PTX PX();bool TX();WPT XX();double GX();double SX();bool W();bool ZX();bool QX();bool VX();}}
