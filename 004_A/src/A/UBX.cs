/*
 * Public interface of five object-to-object methods with identical signatures.
 */
namespace A {
public interface UBX{object Z(object Z);object T(object Z);object Q(object Z);object V(object Z);object R(object Z);}}
