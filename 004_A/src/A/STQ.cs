/*
 * Internal extension of MS that adds one method, CX, returning an ATQ.
 */
namespace A{
internal interface STQ:MS{ATQ CX();}}
