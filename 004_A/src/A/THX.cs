/*
 * Public sbyte enum with three values numbered zero to two.
 */
namespace A {
public enum THX:sbyte{Z=0,T=1,Q=2}}
