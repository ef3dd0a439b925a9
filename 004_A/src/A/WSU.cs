/*
 * Public contract of read-only properties, including a WGU value, two KYU and HJU pairs and three
 * objects; TU is the only one that can also be set.
 */
namespace A {
public interface WSU {
	WGU XU { get; }
	VJ P { get; }
	IB Z { get; }
	KYU M { get; }
	HJU O { get; }
	KYU V { get; }
	HJU K { get; }
	object J { get; }
	object I { get; }
	object D { get; }
	bool UU { get; }
	bool GU { get; }
	LGU F { get; }
	bool TU { get; set; }
}
}
