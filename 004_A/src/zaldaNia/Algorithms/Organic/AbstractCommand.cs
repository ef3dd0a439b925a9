namespace zaldaNia.Algorithms.Organic
{
	/// <summary>
	/// Base class for commands that work on a set of targets.
	/// </summary>
	internal abstract class AbstractCommand : CommandBase
	{
		protected IObjectList targets;
		protected ICommandExecutor executor;
		protected ICommandListener listener;

		public abstract void Execute(LayoutContext context);

		public AbstractCommand()
		{
			targets = new ObjectList();
		}

		/// <summary>
		/// An unmodifiable view of the targets.
		/// </summary>
		public virtual IObjectList Targets
		{
			get
			{
				// Callers cannot change the list through this view; use SetTargets instead.
				return CollectionUtil.Unmodifiable(targets);
			}
		}

		public virtual void SetTargets(IObjectList newTargets)
		{
			// Fills the existing list rather than keeping newTargets, so later changes to the
			// passed list are not seen.
			targets.Clear();
			targets.AddAll(newTargets);
		}

		public virtual ICommandExecutor Executor
		{
			get
			{
				return executor;
			}
		}

		public virtual void SetExecutor(ICommandExecutor newExecutor)
		{
			executor = newExecutor;
		}

		public virtual ICommandListener Listener
		{
			get
			{
				return listener;
			}
		}

		public virtual void SetListener(ICommandListener newListener)
		{
			listener = newListener;
		}

		/// <summary>
		/// Does nothing by default.
		/// </summary>
		public virtual void Cancel()
		{
		}
	}
}
