/*
 * Declares a class whose only constructor is private, so outside code cannot create instances.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace T {
    internal sealed class Ykq {
        private Ykq() {
        }
    }
}
