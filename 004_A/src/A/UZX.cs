/*
 * Public extension of UL adding object and int returning methods and a read-only bool L.
 */
namespace A {
public interface UZX:UL{void G(object Z);bool L{get;}int U();object M();int S();void O(object Z);}}
