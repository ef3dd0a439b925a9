#pragma warning disable

using System;
using IList = System.Collections.IList;
using ArrayList = System.Collections.ArrayList;
using Class = System.Type;

namespace A
{
	public class JNF : KL
	{
		private ZO layouter;
		private XSF stage;

		public JNF() : this(new BUF())
		{
		}

		/// <summary>
		/// Constructs a new instance that will use the given core layouter to perform the basic
		/// layout.
		/// </summary>
		public JNF(ZO coreLayouter) : base()
		{
			stage = new XSF();
			TSB = coreLayouter;
		}

		/// <summary>
		/// Returns the core layouter that this instance uses to perform the basic layout.
		/// </summary>
		/// <summary>
		/// Sets the core layouter that this instance uses to perform the basic layout.
		/// </summary>
		public virtual ZO TSB
		{
			get
			{
				// The core layouter is held in the stage instead of a field of this class, so
				// reads and writes go through the stage.
				return stage.NC;
			}
			set
			{
				stage.NC = value;
			}
		}

		/// <summary>
		/// Checks whether the given input can be handled.
		/// </summary>
		public override bool JI(XSB graph)
		{
			// Fails when the graph is null or no core layouter is set. A null inherited NC is
			// accepted, while a non-null NC must also accept the graph.
			return (graph != null &&
				(NC == null || NC.JI(graph)) &&
				TSB != null);
		}

		/// <summary>
		/// Delegates to the core layouter.
		/// </summary>
		public override void ZI(XSB graph)
		{
			ZO N = NC;
			if (N != null)
			{
				// NC runs before the stage, so the core layouter always sees the graph first.
				N.ZI(graph);
			}

			stage.ZI(graph);
		}

		public virtual NSF ZL
		{
			set
			{
				stage.ZL = value;
			}
			get
			{
				return stage.ZL;
			}
		}
	}
}
