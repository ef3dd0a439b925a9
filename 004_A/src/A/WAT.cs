/*
 * Internal interface where ZX takes an OLT, and XX and TX take no arguments.
 */
namespace A {
internal interface WAT{void ZX(OLT Z);void XX();void TX();}}
