/*
 * Base for a hints stage that holds an item list plus a handler and a provider; subclasses
 * implement Run, and CleanUp is an empty hook.
 */
namespace O
{
	internal abstract class AbstractHintsStage : AxE
	{
		protected DZ items;

		protected AxN handler;

		protected Axb provider;

		public abstract void Run(oc context);

		public virtual DZ GetItems()
		{
			return cZ.j(items);
		}

		public virtual void SetItems(DZ newItems)
		{
			// Replaces the contents of the existing list rather than the list itself, so the field
			// keeps its instance.
			items.Clear();
			items.E((AD)newItems);
		}

		public virtual AxN GetHandler()
		{
			return handler;
		}

		public virtual void SetHandler(AxN value)
		{
			handler = value;
		}

		public virtual Axb GetProvider()
		{
			return provider;
		}

		public virtual void SetProvider(Axb value)
		{
			provider = value;
		}

		public virtual void CleanUp()
		{
		}

		public AbstractHintsStage()
		{
			items = new yx();
		}
	}
}
