/*
 * Declares Split and Join operations that go in opposite directions between one Az and an array of
 * parts, plus two assignment methods that take a pair of Ahs arrays.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IElementDistributor {
		void Split(Az item, Az[] parts);
		void Join(Az[] parts, Az item);
		void AssignFirst(Az item, Ahs[] x, Ahs[] y);
		void AssignSecond(Az item, Ahs[] x, Ahs[] y);
	}
}
