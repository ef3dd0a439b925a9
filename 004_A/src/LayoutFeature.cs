/*
 * Base for features added to an OrganicLayouter. Handle throws if a stage of exactly the same type
 * is already present, and otherwise calls OnApply, which does nothing unless overridden.
 * CheckRequired throws unless a stage of exactly the given type is present.
 */
using System;
using System.Collections.Generic;
using zaldaNia.Layout;

internal abstract class LayoutFeature : object, IHandler
{
	protected LayoutFeature() : base()
	{
	}

	public virtual void Handle(OrganicLayouter layouter)
	{
		CheckNotAdded(layouter);
		OnApply(layouter);
	}

	protected virtual void OnApply(OrganicLayouter layouter)
	{
	}

	protected virtual void CheckNotAdded(OrganicLayouter layouter)
	{
		IList<object> list = layouter.Stages;
		for (int i = 0; i < list.Count; i++)
		{
			// The exact type is compared, so a subclass of this feature does not count as already
			// added. Every stage must be an IHandler for the cast to succeed.
			if (((IHandler)list[i]).GetType() == GetType())
			{
				throw new InvalidOperationException("This feature has already been added: " + GetType().FullName);
			}
		}
	}

	protected virtual void CheckRequired(OrganicLayouter layouter, Type requiredType)
	{
		IList<object> list = layouter.Stages;
		for (int i = 0; i < list.Count; i++)
		{
			if (((IHandler)list[i]).GetType() == requiredType)
			{
				return;
			}
		}
		throw new InvalidOperationException("The feature " + requiredType.FullName + " must be added to the layouter before adding " + GetType().FullName);
	}
}
