/*
 * Internal interface in which EX accepts a TMT and JX returns a KZX.
 */
namespace A{
internal interface UST{void EX(TMT Z);KZX JX ();}}
