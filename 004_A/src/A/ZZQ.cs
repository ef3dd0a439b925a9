/*
 * Internal extension of WAT adding one void method, QX, that takes an OZQ.
 */
namespace A {
internal interface ZZQ:WAT {void QX (OZQ Z);}}
