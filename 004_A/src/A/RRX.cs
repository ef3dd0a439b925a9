/*
 * Public sbyte enum with six consecutive values numbered from zero.
 */
namespace A {
public enum RRX:sbyte{Z=0,T=1,Q=2,V=3,R=4,I=5}}
