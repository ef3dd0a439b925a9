/*
 * Public sbyte enum with four values numbered zero to three.
 */
namespace A {
public enum XHX:sbyte{Z=0,T=1,Q=2,V=3}}
