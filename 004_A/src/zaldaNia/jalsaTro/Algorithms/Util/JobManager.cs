using System;
using System.Collections.Generic;
using System.Threading;

namespace zaldaNia.jalsaTro.Algorithms.Util
{
  /// <summary>
  /// Base class for a manager that controls the execution of <see cref="Job">jobs</see>.
  /// <para>
  /// A job manager creates <see cref="JobExecutor">executors</see> which run
  /// a collection of jobs and return when all of them are finished.
  /// </para>
  /// </summary>
  /// <seealso cref="PlainJobManager" />
  /// <seealso cref="ParallelJobManager" />
  public abstract class JobManager
  {
    /// <summary>
    /// The <see cref="PlainJobManager" />.
    /// </summary>
    public static readonly JobManager PLAIN = new PlainJobManager();
    /// <summary>
    /// The <see cref="ParallelJobManager" />.
    /// </summary>
    public static readonly JobManager PARALLEL = new ParallelJobManager();
    /// <summary>
    /// The parallel manager is the default, so callers that never set DefaultInstance get pooled,
    /// concurrent execution.
    /// </summary>
    private static JobManager defaultInstance = PARALLEL;

    /// <summary>
    /// Gets or sets the default job manager instance.
    /// <para>
    /// Initially, this is <see cref="PARALLEL" />.
    /// </para>
    /// </summary>
    public static JobManager DefaultInstance
    {
      get { return defaultInstance; }
      // No null check: assigning null makes DefaultInstance return null until it is set again.
      set { defaultInstance = value; }
    }

    /// <summary>
    /// Constructs a new manager instance.
    /// </summary>
    protected JobManager()
    {
    }

    /// <summary>
    /// Creates a new executor that runs the jobs handed to it.
    /// </summary>
    /// <returns>a new executor</returns>
    public abstract JobExecutor CreateExecutor();

    /// <summary>
    /// A job manager that executes jobs sequentially in the calling thread.
    /// </summary>
    /// <seealso cref="PARALLEL" />
    private sealed class PlainJobManager : JobManager
    {
      internal PlainJobManager()
      {
      }

      public override JobExecutor CreateExecutor()
      {
        return new PlainJobExecutor();
      }

      private class PlainJobExecutor : JobExecutor
      {
        /// <summary>
        /// Jobs run in iteration order on the caller's thread; an exception from a job stops the
        /// loop and leaves later jobs unrun.
        /// </summary>
        public virtual void Execute(YCollection jobs)
        {
          for (YIterator it = jobs.Iterator(); it.HasNext;)
          {
            Job job = (Job) it.Next();
            job.Execute();
          }
        }

        /// <summary>
        /// Nothing to cancel, because Execute only returns after every job has run.
        /// </summary>
        public virtual void Cancel()
        {
        }
      }
    }

    /// <summary>
    /// A job manager that executes jobs concurrently in a thread pool.
    /// </summary>
    /// <seealso cref="PLAIN" />
    private class ParallelJobManager : JobManager
    {
      internal ParallelJobManager()
      {
      }

      public override JobExecutor CreateExecutor()
      {
        return new ParallelJobExecutor();
      }

      private class ParallelJobExecutor : JobExecutor
      {
        /// <summary>
        /// Contains all jobs that have not been started so far.
        /// </summary>
        private YArrayList availableJobs;

        private Exception failure;

        public void Execute(YCollection jobs)
        {
          // The jobs are copied, so the workers consume this list and the caller's collection is
          // never emptied.
          YArrayList jobList = new YArrayList((Collection) jobs);
          availableJobs = jobList;
          failure = null;
          int maxThreads;
          int minThreads;
          // Both values are read but never used; the worker count comes from the cap below.
          ThreadPool.GetMaxThreads(out maxThreads, out minThreads);

          // determine the number of threads used during execution
          int numOfThreads = Math.Min(jobList.Count, 64);
          // At most 64 workers, one event each; WaitHandle.WaitAll rejects arrays of more than 64
          // handles.
          List<WaitHandle> handles = new List<WaitHandle>(numOfThreads);
          List<ResetEventHolder> resetEvents = new List<ResetEventHolder>(numOfThreads);

          int count = 0;

          // create at most numOfThreads signals
          lock (availableJobs)
          {
            foreach (object job in jobList)
            {
              // Number of threads exceeded?
              if (count >= numOfThreads) break;
              count++;

              // Create reset signal and place it into the lists
              AutoResetEvent @event = new AutoResetEvent(false);
              handles.Add(@event);
              ResetEventHolder resetEventHolder = new ResetEventHolder(@event);
              resetEvents.Add(resetEventHolder);
            }
          }

          foreach (ResetEventHolder resetEventHolder in resetEvents)
          {
            // Each pooled worker keeps taking jobs until the shared list is empty, so fewer
            // workers than jobs still run every job.
            ThreadPool.QueueUserWorkItem(DoWork, resetEventHolder);
          }

          // With no jobs no workers are started, and WaitAll would reject an empty array.
          if (handles.Count > 0)
          {
            try
            {
              // Blocks until every worker has signalled, which each does only after finding the
              // list empty or failing with an exception.
              WaitHandle.WaitAll(handles.ToArray());
            }
            catch (ThreadInterruptedException e)
            {
              throw new Exception("Thread interrupted!", e);
            }
            if (failure != null)
            {
              throw failure;
            }
          }
        }

        /// <summary>
        /// Jobs already running finish; only jobs not yet taken are dropped. Calling this before
        /// Execute throws, because the list is still null.
        /// </summary>
        public void Cancel()
        {
          lock (availableJobs)
          {
            availableJobs.Clear();
          }
        }

        private void DoWork(object o)
        {
          ResetEventHolder resetEventHolder = (ResetEventHolder) o;
          try
          {
            while (true)
            {
              Job tmpJob = null;
              lock (availableJobs)
              {
                if (availableJobs.Count > 0)
                {
                  // Jobs are taken from the end of the list, so they start in reverse order of the
                  // collection.
                  tmpJob = (Job) availableJobs.Remove(availableJobs.Count - 1);
                }
                else
                {
                  tmpJob = null;
                }
              }
              if (tmpJob == null)
              {
                break;
              }
              // Runs outside the lock so other workers can take jobs while this one executes.
              tmpJob.Execute();
            }
          }
          catch (Exception e)
          {
            Interlocked.CompareExchange(ref failure, e, null);
          }
          finally
          {
            // Set the signal, handle exception in main thread
            resetEventHolder.Event.Set();
          }
        }

        private class ResetEventHolder
        {
          private readonly EventWaitHandle instance;

          public ResetEventHolder(EventWaitHandle e)
          {
            instance = e;
          }

          public EventWaitHandle Event
          {
            get { return instance; }
          }
        }
      }
    }
  }
}
