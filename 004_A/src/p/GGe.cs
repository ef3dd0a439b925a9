/*
 * Runs compaction directly on a GfR representation without splitting nodes, then scales the
 * result. iJ first adds each graph edge the representation lacks and gives every edge the values 1
 * and 1.0. In mode 1 it also adds two Gkd constraints for each face the selection accepts. It then
 * configures a Gft compactor with a pair chosen by compactorType and multiplies every node
 * position by L before writing it to the graph. ad and af must be called first, because iJ reads
 * graph, representation and statistics.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal sealed class GGe : GGV
	{
		private GfR representation;
		private WO graph;
		private short mode;
		private short compactorType;
		public int L;
		private bool option;
		private Gfy statistics;
		private int compactionRounds = 3;

		public GGe()
		{
		}

		public void ad(GfR value)
		{
			this.representation = value;
			this.graph = (WO) value.p();
		}

		public void ae(int value)
		{
			this.L = value;
		}

		public void af(Gfy value)
		{
			this.statistics = value;
		}

		public void a(short value)
		{
			this.mode = value;
		}

		public void b(short value)
		{
			this.compactorType = value;
		}

		public int b() => compactionRounds;

		public void a(int value) => compactionRounds = value;

		public bool a() => option;

		public void a(bool value) => option = value;

		public void iJ()
		{
			Wd.d(this, "------->>> Entering Compaction Phase");
			var timer = new GM();
			var array = graph.UN();
			for (var i = 0; i < array.Length; i++)
			{
			    var edge = array[i];
			    // Edges the representation already holds, where M is true, are skipped.
			    if (!representation.M(edge))
			    {
			        representation.ET(edge);
			    }
			}
			var edges = representation.p().Ue();
			while (((GA) edges).e)
			{
			    // qg is set through both overloads, once with an int and once with a double.
			    this.representation.qg(edges.e, 1);
			    this.representation.qg(edges.e, 1.0);
			    edges.V();
			}
			var selection = this.graph.lm(Gej.e);
			if (this.mode == 1)
			{
			    GA faces = this.representation.P();
			    while (faces.e)
			    {
			        var face = (Gki) faces.s;
			        if (selection.z(face))
			        {
			            // corners is indexed by the direction G() of each face edge whose Yb is 1,
			            // and stores that edge's X. A direction with no such edge leaves its slot
			            // null, and a later edge with the same direction overwrites an earlier
			            // one.
			            var corners = new Wc[4];
			            var faceEdges = face.k();
			            while (((GA) faceEdges).e)
			            {
			                var faceEdge = faceEdges.e;
			                if (this.representation.Yb(faceEdge) == 1)
			                {
			                    corners[this.representation.G(faceEdge).G()] = faceEdge.X;
			                }
			                faceEdges.V();
			            }
			            // The constraints chain corner 1 to corner 0 and corner 2 to corner 1,
			            // each with the values 2 and 1 and its own Gkf direction.
			            var firstConstraint = new Gkd(corners[1], corners[0], 2, 1, Gkf.cia);
			            this.representation.a(firstConstraint);
			            var secondConstraint = new Gkd(corners[2], corners[1], 2, 1, Gkf.A);
			            this.representation.a(secondConstraint);
			        }
			        faces.V();
			    }
			}
			this.statistics.C = (int) timer.c();
			timer.B();
			var compactor = new Gft();
			compactor.a(this.compactionRounds);
			// Each known type pairs its own GfZ with a GGP. An unknown type is only logged, and
			// configuration goes on without either.
			switch (this.compactorType)
			{
			case 2:
			    compactor.a(new GkQ());
			    compactor.a(new GGP());
			    break;
			case 1:
			    compactor.a(new GkW());
			    compactor.a(new GGP());
			    break;
			case 0:
			    compactor.a(new Gku());
			    compactor.a(new GGP());
			    break;
			default:
			    Wd.B("Unknown Compactor !");
			    break;
			}
			var nodeMap = this.graph.Uk();
			compactor.a(this.representation);
			compactor.a(this.option);
			compactor.a(nodeMap);
			this.statistics.S = (int) timer.c();
			timer.B();
			// Example: with L 10, a position (2, 3) becomes (20, 30). Both axes use the same
			// factor, and the node map and the graph get the same scaled point.
			var length = this.L;
			var length2 = this.L;
			var nodes = this.graph.Ug();
			while (nodes.e)
			{
			    var node = nodes.h;
			    var position = (GQ) nodeMap.g(node);
			    var scaled = new GQ(position.t * length, position.x * length2);
			    nodeMap.V(node, scaled);
			    this.graph.n(node, scaled.t, scaled.x);
			    nodes.V();
			}
			this.graph.Uj(nodeMap);
			statistics.w = compactor.c();
			statistics.Y = compactor.e();
			statistics.T = compactor.f();
			statistics.E = compactor.a();
			Wd.d(this, yu.R<object, object>("Prof: -> Total running time of compaction Phase: ", timer, '\u00E3', 211));
			Wd.d(this, "<<<------- Leaving Compaction Phase");
		}
	}

}
