/*
 * Collects AAh items, result handlers, a jI source and a distance function, and then executes
 * through Run.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IProcessingPipeline
	{
		void Add(AAh item);
		void AddHandler(IResultHandler handler);
		void Attach(jI source);
		void SetDistanceFunction(IDistanceFunction function);
		void Run();
	}
}
