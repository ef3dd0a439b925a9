using System;
using System.Diagnostics;
using zaldaNia.Algorithms.Util;

using zaldaNia.Utils.Annotations;

namespace zaldaNia.Algorithms
{
  /// <summary>
  /// An instance of this class represents a handler that can be used to stop or
  /// cancel other operations and that allows to check whether either was triggered.
  /// <para>
  /// An operation may -- and it is generally allowed to do so -- poll the status
  /// of this handler either by calling
  /// <see cref="Check()" />. This method automatically honors the stop
  /// and cancel timers and will also throw an <see cref="AlgorithmAbortedException"/>
  /// when the cancel timer is triggered.
  /// So operations typically do not need to invoke <see cref="CancelRequested" />
  /// or <see cref="StopRequested" /> explicitly.
  /// </para>
  /// <para>
  /// Multiple operations can share a cancel handler. E.g. a stop request
  /// received once is honored by multiple operations that hold a reference to
  /// a common cancel handler. Using
  /// <see cref="AbortHandler.Reset" /> an
  /// instance can be reused.
  /// </para>
  /// <para>
  /// It is easiest to set the stop and cancel durations upon instantiation. For
  /// a convenient way to configure the cancel handler in wrapper methods see
  /// <see cref="GraphDpKey{TValue}" />.
  /// </para>
  /// </summary>
  public class AbortHandler
  {

    /// <summary>
    /// Initializes a new <code>CancelHandler</code> instance with no stop timer and
    /// no cancel timer.
    /// </summary>
    public AbortHandler()
    {
      // The stopwatch runs from construction, so both timers count from here until Reset restarts
      // it.
      stopwatch = new Stopwatch();
      stopwatch.Start();
    }

    /// <summary>
    /// Requests that algorithms that are registered with this instance should stop
    /// working as soon as possible.
    /// </summary>
    /// <remarks>
    /// Any algorithm should honor the <see cref="StopRequested" /> as soon
    /// as possible but there are no guarantees about the time until the request
    /// is honored.
    /// <seealso cref="StopRequested" />
    /// </remarks>
    public virtual void Stop()
    {
      // Stop only ever sets the flag; nothing but Reset clears it, so a stop request stays in
      // force for every operation sharing this handler.
      if (!stopRequested)
      {
        stopRequested = true;
      }
    }

    /// <summary>
    /// Gets whether <see cref="Stop" /> has been called.
    /// </summary>
    public virtual bool StopRequested
    {
      get { return stopRequested; }
    }

    /// <summary>
    /// Gets the remaining time until the stop timer is triggered.
    /// </summary>
    public virtual TimeSpan TimeToStop()
    {
      return RemainingTime(stopDurationAsTimeSpan);
    }

    /// <summary>
    /// Gets or sets the maximum amount of time to run.
    /// </summary>
    /// <value>
    /// The amount of time until a stop request is triggered or
    /// 0, if no time limit was set. This must be a positive value.
    /// </value>
    /// <exception cref="System.ArgumentException">If the given value is negative.</exception>
    public virtual TimeSpan StopDuration
    {
      get { return stopDurationAsTimeSpan; }
      set
      {
        if (value.Ticks < 0)
        {
          throw new ArgumentException("Duration should be non-negative: " + value);
        }
        stopDurationAsTimeSpan = value;
      }
    }

    /// <summary>
    /// Requests that algorithms that are registered with this instance should exit
    /// with an <see cref="AlgorithmAbortedException" /> as soon as possible.
    /// <seealso cref="CancelRequested" />
    /// </summary>
    public virtual void Cancel()
    {
      // Cancel takes the same lock that Check reads under, so a reader never sees the cancel flag
      // without the stop flag that goes with it.
      lock (syncObject)
      {
        if (!cancelRequested)
        {
          cancelRequested = true;
          // A cancel implies a stop, which is why Check only needs to test the stop flag before
          // looking at cancel.
          stopRequested = true;
        }
      }
    }

    /// <summary>
    /// Gets whether <see cref="Cancel" /> has been called.
    /// </summary>
    /// <value>Returns <code>cancelRequested</code> value.</value>
    public virtual bool CancelRequested
    {
      get { return cancelRequested; }
    }

    /// <summary>
    /// Gets the remaining time until the cancel timer is triggered.
    /// </summary>
    public virtual TimeSpan TimeToCancel()
    {
      return RemainingTime(cancelDurationAsTimeSpan);
    }

    /// <summary>
    /// Gets or sets the maximum amount of time to run.
    /// </summary>
    /// <value>
    /// The amount of time until a cancel request is triggered or
    /// 0, if no time limit was set. This must be a positive value.
    /// </value>
    /// <exception cref="System.ArgumentException">If the given value is negative.</exception>
    public virtual TimeSpan CancelDuration
    {
      get { return cancelDurationAsTimeSpan; }
      set
      {
        if (value.Ticks < 0)
        {
          throw new ArgumentException("Duration should be non-negative: " + value);
        }
        cancelDurationAsTimeSpan = value;
      }
    }

    /// <summary>
    /// A duration of zero means no timer, so the remaining time is reported as zero, not as a
    /// negative value.
    /// </summary>
    private TimeSpan RemainingTime(TimeSpan duration)
    {
      if (duration.TotalMilliseconds > 0)
      {
        // This may go negative once the timer has expired; callers get the overrun, not a clamped
        // zero.
        return duration - stopwatch.Elapsed;
      }
      else
      {
        return TimeSpan.Zero;
      }
    }

    /// <summary>
    /// Gets whether a <see cref="Check" /> failed due to a stop or cancel request indicated by
    /// <see cref="StopRequested" /> or <see cref="CancelRequested" />.
    /// </summary>
    public virtual bool CheckFailed
    {
      get { return checkFailed; }
    }

    /// <summary>
    /// This method returns whether a stop has been requested, either explicitly or by one of the timers.
    /// </summary>
    /// <returns>The current state of the handler.</returns>
    /// <seealso cref="CheckFailed" />
    /// <exception cref="AlgorithmAbortedException">If the cancel timer has been triggered.</exception>
    public virtual bool Check()
    {
      bool stopRequested;
      bool cancelRequested;

      lock (syncObject)
      {
        // capture the state within a synchronized block to avoid that a Stop and a subsequent Cancel
        // call are never detected by the caller
        stopRequested = this.stopRequested;
        cancelRequested = this.cancelRequested;
      }

      // Timers are only evaluated when no explicit stop was requested; an explicit Stop already
      // answers the question.
      if (!stopRequested)
      {
        var stopMillis = stopDurationAsTimeSpan.TotalMilliseconds;
        var cancelMillis = cancelDurationAsTimeSpan.TotalMilliseconds;

        // we will use the stopwatch only if there are timers
        var time = stopMillis > 0 || cancelMillis > 0 ? stopwatch.ElapsedMilliseconds : 0;

        // The cancel timer fires strictly after its duration, e.g. a 500 ms limit triggers at 501
        // ms elapsed, not at 500.
        bool cancel = time > cancelMillis && cancelMillis > 0;
        cancelRequested = cancel;

        // An expired cancel timer also counts as a stop, matching what Cancel does to the flags.
        stopRequested = cancel || (time > stopMillis && stopMillis > 0);
      }

      if (!stopRequested)
      {
        return false;
      }

      // remember state
      checkFailed = true;

      // if a cancel has been requested, throw an exception
      if (cancelRequested)
      {
        throw new AlgorithmAbortedException();
      }

      return true;
    }

    /// <summary>
    /// Resets the state of an instance to the initialized state. This also
    /// restarts the stopwatch for the timers.
    /// </summary>
    public virtual void Reset()
    {
      lock (syncObject)
      {
        // Reset and Start together restart the timers from zero for a reused handler.
        stopwatch.Reset();
        stopwatch.Start();

        cancelRequested = false;
        stopRequested = false;
        checkFailed = false;
      }
    }

    /// <summary>
    /// This key is used to associate an <see cref="AbortHandler"/> to a <see cref="Graph"/>.
    /// </summary>
    public static readonly GraphDpKey<AbortHandler> AbortHandlerDpKey
        = new GraphDpKey<AbortHandler>(typeof(AbortHandler), "AbortHandlerDpKey");

    /// <summary>
    /// Utility method to obtain an <code>AbortHandler</code> to be used together
    /// with a <code>Graph</code>.
    /// </summary>
    /// <param name="graph">The graph to fetch or store a cancel handler for</param>
    /// <returns>The cancel handler stored at the graph or a newly created instance.</returns>
    public static AbortHandler CreateForGraph(Graph graph)
    {
      // Returns the handler already stored on the graph, so repeated calls share one instance
      // instead of replacing it.
      var cancelHandler = GetCancelHandler(graph);
      if (cancelHandler == null)
      {
        cancelHandler = new AbortHandler();
        SetCancelHandler(graph, cancelHandler);
        return cancelHandler;
      }
      return cancelHandler;
    }

    /// <summary>
    /// Utility method to remove an <see cref="AbortHandler" /> from a
    /// <see cref="Graph"/> that was stored and used with
    /// the methods <see cref="CreateForGraph(Graph)"/>,
    /// <see cref="GetFromGraph(Graph)"/> or
    /// <see cref="SetCancelHandler(Graph, AbortHandler)"/>.
    /// </summary>
    /// <param name="graph">The graph to remove the cancel handler from</param>
    public static void RemoveFromGraph(Graph graph)
    {
      if (HasHandler(graph))
      {
        graph.RemoveDataProvider(AbortHandlerDpKey);
      }
    }

    /// <summary>
    /// Utility method to get the persistent cancel handler of a <code>Graph</code>.
    /// </summary>
    /// <param name="graph">The graph holding a cancel handler as user data.</param>
    /// <returns>The cancel handler stored at the graph or a handler that always returns
    ///      false to the <code>Check()</code> method if there is no valid cancel
    ///      handler.</returns>
    /// <see cref="CreateForGraph(Graph)"/>
    public static AbortHandler GetFromGraph(Graph graph)
    {
      var cancelHandler = GetCancelHandler(graph);
      // Falls back to a shared handler whose Check always returns false, so callers never need a
      // null test.
      return cancelHandler != null ? cancelHandler : noOpHandler;
    }

    /// <summary>
    /// Copies the <see cref="AbortHandler"/> from the source graph to the target graph.
    /// </summary>
    /// <param name="source">The source graph from which the abort handler should be
    ///         copied.</param>
    /// <param name="target">The target graph where the abort handler should be
    ///         copied to.</param>
    public static void CopyHandler(Graph source, Graph target)
    {
      var ca = GetCancelHandler(source);
      // Nothing is copied when the source has no handler or the target is null; an existing
      // handler on the target is kept.
      if (ca != null && target != null)
      {
        SetCancelHandler(target, ca);
      }
    }

    /// <summary>
    /// Verifies whether the <see cref="AbortHandler"/> is set on the given <see cref="Graph"/>.
    /// </summary>
    /// <param name="graph">The graph used to check for the  <see cref="AbortHandler"/></param>
    /// <returns>true if the graph has a valid <see cref="AbortHandler"/>, otherwise false.</returns>
    public static bool HasHandler(Graph graph)
    {
      return GetCancelHandler(graph) != null;
    }

    /// <summary>
    /// Utility method that calls <see cref="Check()"/> on the <see cref="AbortHandler"/>
    /// stored at the given <code>Graph</code>, if there is one.
    /// </summary>
    /// <param name="graph">The graph holding the abort handler.</param>
    /// <returns><code>true</code> if the graph holds a handler whose check reports a stop request.</returns>
    /// <see cref="CreateForGraph(Graph)"/>
    public static bool Check(Graph graph)
    {
      var cancelHandler = GetCancelHandler(graph);
      // Without a stored handler this returns false rather than creating one.
      return cancelHandler != null && cancelHandler.Check();
    }

    private static AbortHandler GetCancelHandler(Graph graph)
    {
      var dataProvider = graph.GetDataProvider(AbortHandlerDpKey);
      // The handler is held by a constant provider, so the graph itself is passed only as the
      // lookup key.
      return dataProvider != null ? (AbortHandler)dataProvider.Get(graph) : null;
    }

    private static void SetCancelHandler(Graph graph, AbortHandler handler)
    {
      var dataProvider = DataProviders.CreateConstantDataProvider(handler);
      graph.AddDataProvider(AbortHandlerDpKey, dataProvider);
    }

    #region Synthetic fields
    private readonly object syncObject = new object();
    private volatile bool stopRequested;
    private volatile bool cancelRequested;
    private TimeSpan stopDurationAsTimeSpan = new TimeSpan();
    private TimeSpan cancelDurationAsTimeSpan = new TimeSpan();
    private readonly Stopwatch stopwatch;
    private volatile bool checkFailed;
    private static readonly AbortHandler noOpHandler = new NoOpAbortHandler();
    #endregion
    /// <summary>
    /// Shared by every graph without a handler, so it ignores Stop, Cancel, Reset and duration
    /// changes; otherwise one caller could stop unrelated operations.
    /// </summary>
    private sealed class NoOpAbortHandler : AbortHandler
    {
      public NoOpAbortHandler() : base() {
      }

      public override bool Check()
      {
        return false;
      }

      public override void Reset()
      {
      }

      public override void Cancel()
      {
      }

      public override void Stop()
      {
      }

      public override TimeSpan StopDuration
      {
        set
        {
        }
      }

      public override TimeSpan CancelDuration
      {
        set
        {
        }
      }
    }
  }
}
