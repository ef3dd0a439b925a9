/*
 * Base for stages that hold a list of features, a handler and a metric, each replaced through its
 * Visit method. Subclasses supply VisitLayer, and Complete does nothing unless overridden.
 */
using System.Collections.Generic;
using zaldaNia.Layout;

internal abstract class LayoutStage : object, ILayoutVisitor
{
	protected IList<object> Items;

	protected ILayerHandler handler;

	protected IMetric metric;

	public abstract void VisitLayer(OrganicLayoutContext layoutContext);

	public virtual IList<object> Features
	{
		get
		{
			// Callers get a read-only view of Items, so changes must go through VisitList.
			return ListUtilities.AsUnmodifiableList(Items);
		}
	}

	public virtual void VisitList(IList<object> list)
	{
		// Replaces the whole contents rather than appending to them.
		Items.Clear();
		CollectionExtensions.TryAddRange(Items, list);
	}

	public virtual ILayerHandler Handler
	{
		get
		{
			return handler;
		}
	}

	public virtual void VisitHandler(ILayerHandler newHandler)
	{
		handler = newHandler;
	}

	public virtual IMetric Observer
	{
		get
		{
			return metric;
		}
	}

	public virtual void VisitMetric(IMetric newMetric)
	{
		metric = newMetric;
	}

	public virtual void Complete()
	{
	}

	public LayoutStage() : base()
	{
		Items = new ObjectArrayList();
	}
}
