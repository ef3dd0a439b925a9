/*
 * Runs a list of layout stages as one stage: each stage's CoreLayout is pointed at the next, the
 * last wraps this composite's own CoreLayout, and only the first is run on the graph.
 */
using System.Collections.Generic;

namespace zaldaNia.Layout
{
	public class CompositeLayoutStage : LayoutStageBase
	{
		private IList<object> stages;

		public CompositeLayoutStage()
			: base(null)
		{
			stages = new ObjectArrayList();
		}

		public CompositeLayoutStage(ILayoutStage outerStage, ILayoutStage innerStage)
			: this()
		{
			// The outer stage goes first, so it wraps the inner one.
			stages.Add(outerStage);
			stages.Add(innerStage);
		}

		public virtual void PrependStage(ILayoutStage stage)
		{
			stages.Insert(0, stage);
		}

		public virtual IList<object> LayoutStages
		{
			get
			{
				return stages;
			}
		}

		public virtual void AppendStage(ILayoutStage stage)
		{
			stages.Add(stage);
		}

		public override void ApplyLayout(LayoutGraph graph)
		{
			for (int i = 0; i < stages.Count - 1; i++)
			{
				GetStage(i).CoreLayout = GetStage(i + 1);
			}
			// An empty list gives index -1 here.
			GetStage(stages.Count - 1).CoreLayout = CoreLayout;
			GetStage(0).ApplyLayout(graph);
		}

		private ILayoutStage GetStage(int index)
		{
			return (ILayoutStage)stages[index];
		}
	}
}
