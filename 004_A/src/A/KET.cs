	/*
	 * Computes a repulsion on one agent from every other agent in the snapshot's graph and adds
	 * each contribution into the result vector. Other agents for which ZX() returns true are
	 * skipped, as are agents at the same point. The exponent sets how steeply the push grows as
	 * the free gap shrinks.
	 */
	using System;
	namespace A
	{
		internal class KET:TRT
		{
			private int exponent = 2;
			public KET()
			{
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual int Z()
			{
				return exponent;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual void Z(int exponent)
			{
				this.exponent = exponent;
			}
			public virtual XET VX(WPT agent, JDT snapshot, TET result)
			{
				PTX node = agent.PX();
				XET position = agent.RX();
				SPT graph = snapshot.G();
				double radius = agent.EX();
				for (DXX cursor = graph.FX().PT(); cursor.L; cursor.K())
				{
					PTX otherNode = cursor.NX;
					if (otherNode == node)
						continue;
					WPT otherAgent = graph.U(otherNode);
					if (otherAgent.ZX() == true)
						continue;
					XET otherPosition = otherAgent.RX();
					double dx = position.H() - otherPosition.H();
					double dy = position.J() - otherPosition.J();
					double dz = position.O() - otherPosition.O();
					double distance = System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
					if (distance == 0)
						continue;
					double otherRadius = otherAgent.EX();
					// The gap is the space left between both radii. It is floored at 0.001 so that
					// overlapping agents give a large finite push rather than a division by zero.
					double gap = System.Math.Max(distance - (radius + otherRadius), 0.001);
					double scale = snapshot.ZX();
					double force;
					switch (exponent)
					{
						case 1:  
							force = scale / (gap * distance);
							break;
						case 2:  
							// Since dx/distance is a unit direction, the magnitude here is
							// (scale/gap)^2. For example, scale 10 and gap 3 give about 11.1, and
							// case 1 gives scale/gap.
							force = scale * scale / (gap * gap * distance);
							break;
						default:  
							force = LGT.Z(scale / gap, exponent) / distance;
							break;
					}
					result.U(dx * force, dy * force, dz * force);
				}
				return result;
			}
		}
	}
