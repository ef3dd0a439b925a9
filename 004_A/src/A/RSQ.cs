/*
 * Public sbyte enum of four values numbered from one, so default(RSQ) matches no member.
 */
namespace A {
public enum RSQ:sbyte{Z=1,T=2,Q=3,V=4}}
