/*
 * Public sbyte enum with five values numbered zero to four.
 */
namespace A {
public enum VOX:sbyte{Z=0,T=1,Q=2,V=3,R=4}}
