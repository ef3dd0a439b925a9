/*
 * Public sbyte enum with eight values numbered zero to seven.
 */
namespace A {
public enum VSQ:sbyte{Z=0,T=1,Q=2,V=3,R=4,I=5,F=6,D=7}}
