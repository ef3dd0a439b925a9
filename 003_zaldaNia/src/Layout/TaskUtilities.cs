namespace zaldaNia.Layout
{
    using System.Threading.Tasks;

    using zaldaNia.Annotations;

    internal class TaskUtilities
    {
        /// <summary>
        /// Executes func on a different thread and returns the Task for that work.
        /// </summary>
        [NotNull]
        internal static Task<T> TaskFromResult<T>([NotNull] System.Func<T> func)
        {
            // The returned task is already started; a faulting func surfaces its exception only
            // through the task, not to this caller.
            return Task.Factory.StartNew(func);
        }
    }
}
