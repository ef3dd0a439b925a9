/*
 * Wraps an int in an NB subtype, storing it in the inherited y and reading it back unchanged.
 */
namespace i {
    public class LNk : wS {
        internal sealed class IntItem : NB {
            internal IntItem(int value) {
                y = value;
            }
            internal int GetValue() {
                return y;
            }
        }
    }
}
