/*
 * Runs a staged pass over a hierarchy: an optional tZ step, the required AAt step, then an ARG
 * step unless cro is 3, all sharing the same two ARF iterators built over hierarchyInfo. After
 * each stage it stores timing.c() into a field that the int getters return. Finally it writes an
 * index pair per graph into the given cache. hierarchyInfo and coords must be set before a(Ds)
 * runs.
 */
namespace O
{
	using zaldaNia.jalsaTro.Algorithms;
	
	sealed class AAk
	{
		// node structure information
		private AAN hierarchyInfo;

		private tZ nodeOrder;
		private AAt coords ;
		private bool nodeReordering = false;

		private int crossingsAfterLayer;
		private int crossingsAfterNodeInsertion;
		private int crossingsAfterReduction;
		private int crossingsAfterNodeReordering;

		/// <summary>
		/// The default of 3 skips the ARG stage in a(Ds).
		/// </summary>
		private int cro = 3;

		public AAk()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void  a(O.AAN hierarchyInfo)
		{
			this.hierarchyInfo = hierarchyInfo;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void  a(O.AAt coords)
		{
			this.coords = coords;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void  a(O.tZ nodeOrder)
		{
			this.nodeOrder = nodeOrder;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int d()
		{
			return cro;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void  a(int cro)
		{
			this.cro = cro;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return nodeReordering;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void  a(bool nodeReordering)
		{
			this.nodeReordering = nodeReordering;
		}

		public void  a(O.Ds cache)
		{
			Aj timing = new Aj();

			// Every stage and the final loop share these two iterators, so m() releases them only
			// at the end.
			ARF iterator1 = new ARF(0, hierarchyInfo);
			ARF iterator2 = new ARF(1, hierarchyInfo);

			crossingsAfterLayer = (int) timing.c();
			timing.k();

			// When nodeOrder is null, crossingsAfterNodeInsertion keeps its previous value.
			if (nodeOrder != null)
			{
				nodeOrder.TE(hierarchyInfo, iterator1, iterator2);
				crossingsAfterNodeInsertion = (int) timing.c();
				timing.k();
			}

			coords.TJ(hierarchyInfo, iterator1, iterator2);
			crossingsAfterReduction = (int) timing.c();
			timing.k();

			// For example, cro = 2 runs ARG configured with 2; with 3,
			// crossingsAfterNodeReordering keeps its previous value, 0 on first use.
			if (cro != 3)
			{
				ARG ner = new ARG();
				ner.a(cro);
				ner.TJ(hierarchyInfo, iterator1, iterator2);
				crossingsAfterNodeReordering = (int) timing.c();
			}

			O.Do current = hierarchyInfo.p().po();
			while (current.S)
			{
				ag graph = current.C;
				int preindex = iterator1.Ry(graph).k();
				int nextindex = iterator2.Ry(graph).k();
				// AQ receives iterator2's value first, then iterator1's.
				cache.u(graph, new AQ(nextindex, preindex));

				current.R();
			}

			iterator2.m();
			iterator1.m();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int c()
		{
			return crossingsAfterLayer;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return crossingsAfterNodeInsertion;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int f()
		{
			return crossingsAfterReduction;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return crossingsAfterNodeReordering;
		}
	}
}
