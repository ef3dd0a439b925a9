/*
 * Public extension of MS exposing a JZX property, RX, and two parameterless void methods.
 */
namespace A {
public interface WZX:MS{JZX RX{get;}void YX();void IX();}}
