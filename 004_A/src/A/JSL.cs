namespace A
{
	internal class JSL:FMR
	{
		private FMR inner;
		private MSL[] lists;

		public JSL(FMR inner)
		{
			this.inner = inner;
		}

		#if !SILVERLIGHT
		[System.Runtime.CompilerServices.SpecialName]
		#endif
		public virtual FMR L()
		{
			return inner;
		}

		#if !SILVERLIGHT
		[System.Runtime.CompilerServices.SpecialName]
		#endif
		public virtual MSL[] R()
		{
			return lists;
		}

		public virtual void S()
		{
			lists = null;
		}

		public virtual void ZA(JCR graph, HTR tree, ETR data, PTR settings)
		{
			inner.ZA(graph, tree, data, settings);
			if (tree.V() == 0)
			{
				this.lists = new MSL[0];
				return ;
			}
			this.lists = CreateLists(tree, data);
		}

		private static MSL[] CreateLists(HTR tree, ETR data)
		{
			int innerCount = CountInnerNodes(tree);
			int freeCount = CountFreeNodes(tree, data);
			MSL[] result;
			int index = 0;
			if (freeCount == 1)
			{
				result = new MSL[innerCount];
			}
			else
			{
				result = new MSL[innerCount + 1];
				MSL first = new MSL(0);
				first.R(new KSL());
				result[0] = first;
				index = 1;
			}
			for (int i = 0; i < tree.V(); i++)
			{
				NTR treeNode = tree.W(i);
				if (treeNode.K == BIR.S)
					continue;
				if (treeNode.K == BIR.U)
				{
					continue;
				}
				MSL list = new MSL(index);
				result[index] = list;
				int position = 0;
				for (GRR cell = treeNode.O.WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					QTR info = data.U(node);
					if (info.AR == default(EIR))
					{
						GSL plain = new GSL(index, position++, node);
						list.R(plain);
					}
					else if (info.AR == EIR.L)
					{
						CSL fixedCandidate = new CSL(index, position++, info.T);
						list.R(fixedCandidate);
					}
				}
				index++;
			}
			return result;
		}
		
		private static int CountInnerNodes(HTR tree)
		{
			int count = 0;
			for (int i = 0; i < tree.V(); i++)
			{
				NTR treeNode = tree.W(i);
				if (treeNode.K == BIR.S)
				{
					continue;
				}
				if (treeNode.K == BIR.U)
				{
					continue;
				}
				count++;
			}
			return count;
		}
		
		private static int CountFreeNodes(HTR tree, ETR data)
		{
			int count = 0;
			for (GRR cell = tree.W(0).O.WR; cell != null; cell = cell.U())
			{
				VAR node = (VAR) cell.M;
				QTR info = data.U(node);
				if (info.AR != default(EIR))
					continue;
				count++;
			}
			return count;
		}
	}
}
