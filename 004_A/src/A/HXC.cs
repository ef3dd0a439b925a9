using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Internal contract with one void method, F, that accepts an IOC.
	/// </summary>
	internal interface HXC
	{
		void F(IOC K);
	}
}
