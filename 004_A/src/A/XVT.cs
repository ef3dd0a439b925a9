/*
 * Internal interface with a single parameterless bool method, Z.
 */
namespace A{
internal interface XVT{bool Z();}}
