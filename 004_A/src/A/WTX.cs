/*
 * Internal interface with one bool method, T, taking an object.
 */
namespace A{
internal interface WTX{bool T(object Z);}}
