/*
 * Internal interface with a single void method, Z, that takes a bool.
 */
namespace A {
internal interface TVT{void Z(bool Z);}}
