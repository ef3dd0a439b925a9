/*
 * Exposes per-key options, with inclusion and exclusion tests and four integer values for each YG
 * key. It also carries global enabled, factor and limit settings, along with validation, reset and
 * a write-only context.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E { 
	internal interface INodeOptions 
	{
		AhY Context { set; }
		bool Enabled { get; }
		double Factor { get; }
		int Limit { get; }
		bool IsValid();
		void Reset();
		bool IsIncluded(YG key);
		bool IsExcluded(YG key);
		int GetFirstValue(YG key);
		int GetSecondValue(YG key);
		int GetThirdValue(YG key);
		int GetFourthValue(YG key);
	}
}
