namespace l
{
	internal sealed class nsO : nnH
	{
		private nQ.AT bounds;

		public nsO(nQ.AT bounds)
		{
			this.bounds = bounds;
		}

		public void sp(nne context, nnU layout)
		{
			pn graph = layout.@do();
			pX hider = new pX(graph);
			DO fixedNodes = new DO();
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH node = nodes.c;
				if (layout.eV(node).h9() == 1)
				{
					fixedNodes.Add(node);
				}
				nodes.e();
			}
			hider.Dn(fixedNodes);
			this.I(context, layout);
			hider.E();
		}

		internal void I(nne context, nnU layout)
		{
			pn graph = layout.@do();
			if (graph.Q == 0)
			{
				return;
			}
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				nnU.AYY nodeData = layout.eV(nodes.c);
				// Scaling positions never changes a node's own size, so one oversized node ends
				// the fit before any move.
				if (nodeData.h5() > ((nQ)this.bounds).X)
				{
					return;
				}
				if (nodeData.h4() > ((nQ)this.bounds).j)
				{
					return;
				}
				nodes.e();
			}
			nQ box = this.o(context, layout);
			double halfWidth = ((nQ)this.bounds).X / 2;
			double halfHeight = ((nQ)this.bounds).j / 2;
			double boxCenterX = box.S + box.X / 2;
			double boxCenterY = box.U + box.j / 2;
			double scaleX = 1;
			double scaleY = 1;
			DM cursor = graph.Eu();
			while (cursor.r)
			{
				nnU.AYY nodeData = layout.eV(cursor.c);
				// Scaling is done about the center of the center box; a distance of 0 gives an
				// infinite factor, which the minimum ignores.
				double distanceX = nfX.ATh.E(boxCenterX - nodeData.h1(), 'ʅ', 722);
				double distanceY = nfX.ATh.E(boxCenterY - nodeData.h2(), 'Ą', 339);
				// spaceX is how far a node's h1() may lie from the box centre. Bounds width 200
				// and h5() 20 give 90, so a distance of 180 asks for 0.5.
				double spaceX = halfWidth - nodeData.h5() / 2;
				double spaceY = halfHeight - nodeData.h4() / 2;
				scaleX = nUj.N(scaleX, spaceX / distanceX, 'ħ', 'ł');
				scaleY = nUj.N(scaleY, spaceY / distanceY, '˥', 'ʀ');
				cursor.e();
			}
			if (scaleX < 1 || scaleY < 1)
			{
				this.l(context, layout, boxCenterX, boxCenterY, scaleX, scaleY);
			}
			// The box is measured again after scaling, and the shift moves its centre onto the
			// bounds centre. For example, bounds S 0 and width 200 give 100, while a box at 150
			// with width 40 has centre 170, so shiftX is −70. No shift is made when bounds.g(box)
			// holds.
			box = this.o(context, layout);
			double shiftX = (this.bounds.S + halfWidth) - (box.S + box.X / 2);
			double shiftY = (((nQ)this.bounds).U + halfHeight) - (box.U + box.j / 2);
			if (this.bounds.g(box))
			{
				return;
			}
			DM movers = graph.Eu();
			while (movers.r)
			{
				nnU.AYY nodeData = layout.eV(movers.c);
				nodeData.g(nodeData.h1() + shiftX);
				nodeData.f(nodeData.h2() + shiftY);
				movers.e();
			}
		}

		internal nQ o(nne context, nnU layout)
		{
			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;
			DM nodes = layout.@do().Eu();
			while (nodes.r)
			{
				nnU.AYY nodeData = layout.eV(nodes.c);
				minX = nUj.N(minX, nodeData.h1(), 'κ', 'ϟ');
				minY = nUj.N(minY, nodeData.h2(), 'Ȱ', 'ɕ');
				maxX = nfM.l(maxX, nodeData.h1(), 'Ź', 335);
				maxY = nfM.l(maxY, nodeData.h2(), 'Ȫ', 540);
				nodes.e();
			}
			return new nQ.AT(minX, minY, maxX - minX, maxY - minY);
		}

		internal void l(nne context, nnU layout, double centerX, double centerY, double scaleX, double scaleY)
		{
			pn graph = layout.@do();
			nT transform = new nT();
			// One point object serves as both input and output for every node's transform.
			Dj point = new Dj.LU();
			transform.I(centerX, centerY);
			transform.o(scaleX, scaleY);
			transform.I(-centerX, -centerY);
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH node = nodes.c;
				nnU.AYY nodeData = layout.eV(node);
				point.X(nodeData.h1(), nodeData.h2());
				transform.R(point, point);
				nodeData.g(point.I);
				nodeData.f(point.o);
				nodes.e();
			}
		}
	}
}
