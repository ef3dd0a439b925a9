/*
 * Public interface extending av that adds one method returning a non-generic IComparer.
 */
namespace S {
	public interface Dqb : av {
		System.Collections.IComparer fO();
	}
}
