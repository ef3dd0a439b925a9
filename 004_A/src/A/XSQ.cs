/*
 * Public sbyte enum with two values, zero and one.
 */
namespace A {
public enum XSQ:sbyte{Z=0,T=1}}
