/*
 * Runs a layout loop that other threads can pause, resume and stop, either interactively or in
 * time-budgeted steps through the nested Wse. In interactive mode (e() true), oX splits re.W()
 * time into runningTime and sleepTime around each base.oX. Throttle then calls re.K(50) while
 * running exceeds workRatio of the total, and oE loops on waitLock once the aj() criterion holds,
 * until S clears waiting. In non-interactive mode, oX only counts iterations, and oE returns true
 * once IsTimeUp sees re.W() pass the budget Wse.kg set. stopRequested, terminated, inProgress and
 * finished are handled under stateLock.
 */
namespace M
{
   using System;
   using zaldaNia.jalsaTro.Algorithms;

   internal sealed class BrG : Bat
   {
      public BrG() : this( true )
      {
      }
      private bool stopRequested;
      /// <summary>
      /// Target share of runningTime in runningTime + sleepTime; Throttle acts only when the
      /// running share is above it.
      /// </summary>
      private double workRatio = 0.9;
      private long runningTime;
      private long sleepTime;
      private long runStart;
      /// <summary>
      /// Set only by oE and cleared only by S. While it is set, f() is true and IsTimeUp reports
      /// true at once.
      /// </summary>
      private bool waiting;
      private bool running;
      private readonly object waitLock;
      /// <summary>
      /// Last re.W() reading taken in oE, gr or S. V() measures from it, and Brr compares that
      /// against its w limit.
      /// </summary>
      private long lastActivity;
      private bool interactive = true;
      private BBq accessStrategy;
      private bool finished;
      private bool inProgress;
      private bool terminated;
      private readonly object stateLock;
      private long stepStart;
      private long stepDuration;
      /// <summary>
      /// Counts non-interactive oX calls since the last clock check. checkInterval is how many must
      /// pass before IsTimeUp reads re.W() again, against the deadline stepStart + stepDuration.
      /// </summary>
      private int iterationCount;
      private long lastCheck;
      private long checkInterval = 1;
      public BrG( bool value ) : base( value )
      {
         waitLock = new object();
         accessStrategy = new Brq();
         stateLock = new object();
         Brr criterion = new Brr();
         ( (Bat) this ).a( criterion );
      }
      public override void oE( rH graph )
      {
         lastActivity = re.W();
         object monitor;
         // Nothing in this class clears terminated, so after G every later oE returns here, before
         // resetting timers or calling base.oE.
         Ur.on.r<object>( monitor = stateLock, 246, 172 );
         try
         {
            if ( this.terminated )
               return;
         }
         finally
         {
            System.Threading.Monitor.Exit( monitor );
         }
         this.a( false );
         runningTime = sleepTime = 0;
         StartTimer();
         base.oE( graph );
      }
      public override void gr( rH graph )
      {
         lastActivity = re.W();
         object monitor;
         Ur.on.r<object>( monitor = stateLock, 330, 272 );
         try
         {
            // A skipped run still sets finished and calls BFC.I on stateLock, so a thread looping
            // in L on inProgress && !finished stops looping.
            if ( this.terminated )
            {
               inProgress = false;
               finished = true;
               BFC.I<object>( stateLock, 911, '\u0388' );
               return;
            }
            inProgress = true;
            finished = false;
         }
         finally
         {
            System.Threading.Monitor.Exit( monitor );
         }
         try
         {
            base.gr( graph );
         }
         finally
         {
            // This runs even when base.gr throws, so L never keeps looping on a run that failed.
            object innerMonitor;
            Ur.on.r<object>( innerMonitor = stateLock, 213, 143 );
            try
            {
               inProgress = false;
               finished = true;
               BFC.I<object>( stateLock, 291, '\u0124' );
            }
            finally
            {
               BnO.C<object>( innerMonitor, '\u0239', 518 );
            }
         }
      }
      private void Throttle()
      {
         // Same as runningTime > workRatio × (runningTime + sleepTime). With workRatio 0.9,
         // runningTime 1000 and sleepTime 100, 1000 × 0.1 = 100 exceeds 100 × 0.9 = 90, so
         // re.K(50) is called.
         if ( runningTime * ( 1 - workRatio ) > sleepTime * workRatio )
         {
            long start = re.W();
            try
            {
               try
               {
                  re.K( 50 );
               }
               catch ( Exception )
               {
                  zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.x();
               }
            }
            finally
            {
               sleepTime += re.W() - start;
            }
         }
      }
      protected override bool oE()
      {
         // The checks run in this order. A stop request returns true, and a true ot() or oD() from
         // the access strategy returns false. Next comes the time budget (non-interactive only),
         // then the aj() criterion evaluated on t().
         if ( i() )
            return true;
         if ( accessStrategy.ot() )
            return false;
         if ( accessStrategy.oD() )
            return false;
         if ( !e() && IsTimeUp() )
            return true;
         if ( !aj().EP( t() ) )
            return false;
         if ( !e() )
         {
            // Non-interactive mode does not block; waiting stays set, so every later IsTimeUp
            // reports true until S clears it.
            waiting = true;
            return true;
         }
         object monitor;
         System.Threading.Monitor.Enter( monitor = waitLock );
         try
         {
            waiting = true;
            // Only S sets waiting to false, so this loop lasts until another thread calls S. Any
            // exception from Mp.H leads to a call to AlgorithmAbortedException.x().
            while ( waiting )
            {
               try
               {
                  Mp.H<object>( waitLock, 873, '\u034B' );
               }
               catch ( Exception )
               {
                  zaldaNia.jalsaTro.Algorithms.AlgorithmAbortedException.x();
               }
            }
         }
         finally
         {
            BnO.C<object>( monitor, '\u029D', 674 );
         }
         // G sets stopRequested before calling S, so a loop woken by G ends here. A loop woken by
         // S alone restarts its timer and continues.
         if ( i() )
            return true;
         StartTimer();
         return false;
      }
      private bool IsTimeUp()
      {
         if ( f() )
            return true;
         // Since checkInterval never drops below 1, iterationCount is at least 2 when
         // UpdateCheckInterval divides by it.
         if ( iterationCount <= checkInterval )
            return false;
         long deadline = stepStart + stepDuration;
         long now = re.W();
         UpdateCheckInterval( now, deadline );
         iterationCount = 0;
         lastCheck = now;
         return now >= deadline;
      }
      private void UpdateCheckInterval( long now, long deadline )
      {
         if ( !f() )
         {
            // Example: 40 units since lastCheck over 20 iterations is 2 each; with 100 left,
            // checkInterval becomes 100 / 2 + 1 = 51. If either figure is not positive, the old
            // interval stays.
            long timePerIteration = ( now - lastCheck ) / iterationCount;
            long remaining = deadline - now;
            if ( timePerIteration > 0L && remaining > 0L )
               checkInterval = remaining / timePerIteration + 1;
         }
      }
      protected override void EJ( int value )
      {
         base.EJ( value );
         if ( accessStrategy.ot() )
         {
            accessStrategy.Eu( bvx );
            base.U();
         }
         if ( accessStrategy.oD() )
            accessStrategy.El( bvx );
      }
      public void S()
      {
         object monitor;
         Ur.on.r<object>( monitor = waitLock, 961, 923 );
         try
         {
            if ( waiting )
            {
               waiting = false;
               BFC.I<object>( waitLock, 392, '\u018F' );
            }
         }
         finally
         {
            System.Threading.Monitor.Exit( monitor );
         }
         lastActivity = re.W();
      }
      protected override void oX()
      {
         // runningTime covers the code between oX calls, because the timer stops before base.oX
         // and restarts after Throttle. Non-interactive iterations skip base.oX and only feed
         // IsTimeUp's counter.
         if ( e() )
         {
            StopTimer();
            base.oX();
            Throttle();
            StartTimer();
            return;
         }
         iterationCount++;
      }
      private void StopTimer()
      {
         runningTime += re.W() - runStart;
         running = false;
      }
      private void StartTimer()
      {
         runStart = re.W();
         running = true;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public BBq h()
      {
         return accessStrategy;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void a( BBq value )
      {
         accessStrategy = value;
      }
      public void a( BBI value )
      {
         accessStrategy.EH( value );
      }
      [System.Runtime.CompilerServices.SpecialName]
      public bool n()
      {
         return running;
      }
      public void G()
      {
         object monitor;
         Ur.on.r<object>( monitor = stateLock, 156, 198 );
         try
         {
            this.terminated = true;
            stopRequested = true;
         }
         finally
         {
            BnO.C<object>( monitor, '\u016C', 339 );
         }
         if ( f() )
            S();
      }
      public void L()
      {
         // L calls G first and then loops until any gr in progress has set finished. Exceptions
         // from Mp.H are ignored, and the flags are checked again.
         G();
         object monitor;
         Ur.on.r<object>( monitor = stateLock, 26, 64 );
         try
         {
            while ( inProgress && !finished )
            {
               try
               {
                  Mp.H<object>( stateLock, 283, '\u0139' );
               }
               catch ( Exception )
               {
               }
            }
         }
         finally
         {
            System.Threading.Monitor.Exit( monitor );
         }
      }
      [System.Runtime.CompilerServices.SpecialName]
      public double m()
      {
         return workRatio;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void a( double value )
      {
         workRatio = value;
      }
      internal void a( bool value )
      {
         object monitor;
         Ur.on.r<object>( monitor = stateLock, 407, 461 );
         try
         {
            stopRequested = value;
         }
         finally
         {
            System.Threading.Monitor.Exit( monitor );
         }
      }
      [System.Runtime.CompilerServices.SpecialName]
      public bool i()
      {
         bool value;
         object monitor;
         Ur.on.r<object>( monitor = stateLock, 235, 177 );
         try
         {
            value = stopRequested;
         }
         finally
         {
            BnO.C<object>( monitor, '\u0297', 680 );
         }
         return value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public bool f()
      {
         bool value;
         object monitor;
         Ur.on.r<object>( monitor = waitLock, 361, 307 );
         try
         {
            value = waiting;
         }
         finally
         {
            BnO.C<object>( monitor, '\u029D', 674 );
         }
         return value;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public long k()
      {
         return lastActivity;
      }
      internal long V()
      {
         return re.W() - lastActivity;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public bool e()
      {
         return interactive;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void b( bool value )
      {
         interactive = value;
      }
      public Baq a( object item )
      {
         Bae data = ah();
         if ( data == null )
            return null;
         return h().ot( data, item );
      }
      public BS a( rF node )
      {
         Baq nodeData = a( (object) node );
         if ( nodeData != null )
         {
            Bad position = nodeData.h0();
            return new BS( position.ex(), position.ez() );
         }
         try
         {
            return ( (rH) node.I ).L( node );
         }
         catch ( Exception )
         {
            return null;
         }
      }
      public Brz.WsL a( rH graph )
      {
         Wse handle = new Wse( this, graph );
         handle.m();
         return handle;
      }
      /// <summary>
      /// Step driver returned by a(rH). m makes the owner non-interactive and calls c(graph). Each
      /// kg sets a budget, resets lastCheck and advances through Bat.a(step), keeping step between
      /// calls. oH calls G and then EF.
      /// </summary>
      private sealed class Wse : Brz.WsL
      {
         private readonly BrG owner;
         private readonly rH graph;
         private int step;
         public Wse( BrG owner, rH graph )
         {
            this.owner = owner;
            this.graph = graph;
         }
         public void m()
         {
            owner.b( false );
            owner.c( graph );
            step = 0;
         }
         public void kg( long duration )
         {
            owner.stepDuration = duration;
            owner.stepStart = re.W();
            owner.lastCheck = owner.stepStart;
            step = ( (Bat) owner ).a( step );
         }
         public void oH()
         {
            owner.G();
            owner.EF( graph );
         }
      }
   }
}
