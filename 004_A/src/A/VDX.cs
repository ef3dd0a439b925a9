/*
 * Public interface with a readable and writable int property Q and a bool method V.
 */
namespace A{
public interface VDX{int Q{get;set;}bool V();}}
