/*
 * Declares an empty sealed handler and a nested wrapper that holds one integer.
 */
namespace B {
    internal sealed class DefaultHandler : Dx {
        public DefaultHandler() {
        }
    }
    public class DMP : Lx {
        internal sealed class IntValue : ww {
            internal IntValue(int value) {
                w = value;
            }
            /// <summary>
            /// Returns the value passed to the constructor, unless w has changed since.
            /// </summary>
            internal int GetValue() {
                return w;
            }
        }
    }
}
