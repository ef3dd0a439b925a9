/*
 * Public sbyte enum of three values numbered from one; zero matches no member.
 */
namespace A {
public enum VXX:sbyte{Z=1,T=2,Q=3}}
