/*
 * Places every node of a graph at a random point inside the rectangle held in M, drawn from an xs
 * generator built from the seed stored in J. MS first scans all nodes, folding graph.w and graph.i
 * through Fxi.K, then insets the rectangle by half of each result on both sides before drawing
 * positions.
 */
namespace l
{
	public class FFg : pK
	{
		private long randomSeed;

		public virtual uq l
		{
			set
			{
				M = value;
			}

			get
			{
				return M;
			}

		}
        
		public override bool MD(uM graph)
		{
			return true;
		}

		public override void MS(uM graph)
		{
			Au.Q(graph);
			double maxWidth = 0;
			double maxHeight = 0;
			uY nodes = graph.OF();
			while (nodes.l)
			{
				maxWidth = Fxi.K(maxWidth, graph.w(nodes.t), 592, 'ɜ');
				maxHeight = Fxi.K(maxHeight, graph.i(nodes.t), 347, 'ŗ');
				nodes.D();
			}

			Fv area = new Fv.Tb();
			area.p(M.D + (maxWidth / 2), M.fm + (maxHeight / 2), M.fo - maxWidth, M.fn - maxHeight);

			xs random = new xs(randomSeed);

			uY cursor = graph.OF();
			while (cursor.l)
			{
				Fc position = new Fc((random.i() * area.T) + area.Q, (random.i() * area.O) + area.d);
				graph.E(cursor.t, position);
				cursor.D();
			}
		}

		public virtual long J
		{
			get
			{
				return randomSeed;
			}

			set
			{
				randomSeed = value;
			}

		}
	}
}
