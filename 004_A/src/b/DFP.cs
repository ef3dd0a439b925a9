/*
 * Runs the inherited W layouter on the graph, when set, and then an Rq stage whose W is the core
 * from the constructor, a new Gt by default. Js also needs W's acceptance and a core.
 */
namespace B
{
	public class DFP:Uq
	{
		private Rq stage;
		public DFP():this(new Gt())
		{
		}
		public DFP(Uz core):base()
		{
            this.stage = new Rq();
			this.c = core;
		}
		public override bool Js(wa graph)
		{
			if (graph != null)
			{
				if (this.W == null || this.W.Js(graph))
				{
					return this.c != null;
				}
			}
			return false;
		}
		public override void JC(wa graph)
		{
			Uz coreLayouter = this.W;
			if (coreLayouter != null)
			{
				coreLayouter.JC(graph);
			}
			this.stage.JC(graph);
		}
		public virtual iC M
		{
			get
			{
				return this.stage.t;
			}
			set
			{
				this.stage.t = value;
			}
		}
		public virtual Uz c
		{
			get
			{
				return this.stage.W;
			}
			set
			{
				this.stage.W = value;
			}
		}
	}
}
