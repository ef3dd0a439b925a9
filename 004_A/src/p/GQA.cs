/*
 * Nested list type that stores an integer id fixed at construction.
 */
namespace p {
	public partial class GQA : kZ {
		internal sealed class IndexedList : WW {
			private readonly int id;
			internal IndexedList(int id) {
				this.id = id;
			}
			internal int GetId() {
				return id;
			}
		}
	}
}
