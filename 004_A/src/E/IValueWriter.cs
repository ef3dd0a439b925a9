/*
 * Extends Ax with typed setters that write an object, boolean, double or integer value onto an Ahs
 * target.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IValueWriter : Ax
	{
		void SetObject(Ahs target, object value);
		void SetBoolean(Ahs target, bool value);
		void SetDouble(Ahs target, double value);
		void SetInteger(Ahs target, int value);
	}
}
