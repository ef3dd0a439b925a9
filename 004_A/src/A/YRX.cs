/*
 * Public sbyte enum with two values, zero and one.
 */
namespace A {
public enum YRX:sbyte{Z=0,T=1}}
