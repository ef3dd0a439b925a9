	using System;
	using System.Collections;
	using IEnumerator = System.Collections.IEnumerator;
	namespace A
	{
		/// <summary>
		/// This class provides a number of forces to be used by a generic self-organizing algorithm.
		/// It is possible to add and remove different forces, which will then all be combined and applied to the nodes' layout as the sum of the descent.
		/// </summary>
		internal class LET:TRT
		{
			/// <summary>
			/// Abstract base Force class. Provides basic functions for its inheritors.
			/// </summary>
			public abstract class GET:TRT
			{
				/// <summary>
				/// True means the force acts on simple agents, false means it acts on compound
				/// agents. Pulling forces reverse their sign for compound agents.
				/// </summary>
				protected bool aru = true;
				/// <summary>
				/// Creates a new instance of Force which applies to simple agents.
				/// </summary>
				protected GET()
				{
				}
				/// <summary>
				/// Creates a new instance of Force which applies to a certain type of agent only.
				/// </summary>
				/// <param name="apply"> whether this force applies to simple agents (true) or compound agents (false) </param>
				protected GET(bool apply)
				{
					aru = apply;
				}
				/// <summary>
				/// Calculates this force's vector for the specified agent.
				/// </summary>
				/// <param name="agent"> an agent whose best direction to move his layout should be calculated </param>
				/// <param name="snapshot"> the snapshot used for laying out the other agents </param>
				/// <param name="result"> the vector that receives the force for the current agent </param>
				public abstract XET VX(WPT agent, JDT snapshot, TET result);
				/// <summary>
				/// Makes the receiving force apply on simple agents only.
				/// </summary>
				internal virtual void V()
				{
					aru = true;
				}
				/// <summary>
				/// Makes the receiving force apply on compound agents only.
				/// </summary>
				internal virtual void R()
				{
					aru = false;
				}
				/// <summary>
				/// Determines if the receiving force applies on simple agents.
				/// </summary>
				/// <returns> whether the force applies to simple agents </returns>
				internal virtual bool I()
				{
					return aru;
				}
				/// <summary>
				/// Determines if the receiving force applies on compound agents.
				/// </summary>
				/// <returns> whether the force applies to compound agents </returns>
				internal virtual bool Q()
				{
					return !aru;
				}
			}
			/// <summary>
			/// A force that will move the agents concerned towards a certain point.
			/// </summary>
			public abstract class AET:GET
			{
				/// <summary>
				/// Default range used by the parameterless constructor, together with a fresh SOT
				/// position.
				/// </summary>
				private const int arv = 150;
				/// <summary>
				/// The position this force applies onto
				/// </summary>
				protected XET arw;
				/// <summary>
				/// This force's range (beyond which the force has no effect)
				/// </summary>
				protected double Q;
				/// <summary>
				/// Creates a new instance of Force with the default range.
				/// </summary>
				protected AET():this(new SOT(), arv)
				{
				}
				/// <summary>
				/// Creates a new instance of Force.
				/// </summary> 
				/// <param name="position"> the point this force applies onto </param>
				/// <param name="range"> the range beyond which this force has no effect </param>
				protected AET(XET position, double range):this(position, range, true)
				{
				}
				/// <summary>
				/// Creates a new instance of Force.
				/// </summary> 
				/// <param name="position"> the point this force applies onto </param>
				/// <param name="range"> the range beyond which this force has no effect </param>
				/// <param name="apply"> whether this force applies to simple agents (true) or compound agents (false) </param>
				protected AET(XET position, double range, bool apply):base(apply)
				{
					arw = position;
					this.Q = range;
				}
				/// <summary>
				/// Creates a new instance of Force applying to a certain type of agent.
				/// </summary>
				/// <param name="apply"> whether this force applies to simple agents (true) or compound agents (false) </param>
				protected AET(bool apply):base(apply)
				{
				}
				[System.Runtime.CompilerServices.SpecialName]
				public virtual XET T()
				{
					return arw;
				}
				[System.Runtime.CompilerServices.SpecialName]
				public virtual void Z(XET position)
				{
					arw = position;
				}
				[System.Runtime.CompilerServices.SpecialName]
				public virtual double Z()
				{
					return Q;
				}
				[System.Runtime.CompilerServices.SpecialName]
				public virtual void Z(double range)
				{
					Q = range;
				}
			}
			/// <summary>
			/// This force decreases linearly with the distance up to its range.
			/// </summary>
			public class SET:AET
			{
				public SET():base()
				{
				}
				public SET(XET position, double range):base(position, range)
				{
				}
				public SET(bool apply):base(apply)
				{
				}
				public SET(XET position, double range, bool apply):base(position, range, apply)
				{
				}
	
				public override XET VX(WPT agent, JDT snapshot, TET result)
				{
					XET position = agent.RX();
					double dx = arw.H() - position.H();
					double dy = arw.J() - position.J();
					double distance;
					// For compound agents, the distance is measured from the agent's rim, so EX is
					// subtracted from the center distance.
					if (aru == true)
					{
						distance = System.Math.Sqrt(dx * dx + dy * dy);
					}
					else
					{
						distance = System.Math.Sqrt(dx * dx + dy * dy) - agent.EX();
					}
					// Clamping to 0.001 keeps the divisions below finite. Because of the clamp,
					// the "< 0.001" test that follows never fires.
					distance = System.Math.Max(distance, 0.001);
					if (distance > this.Q || distance < 0.001)
					{
						return result;
					}
					// Falls linearly from 1 near the point to 0 at the range. Example: Q = 150 and
					// distance 75 give strength 0.5. The vector is the unit direction scaled by
					// strength, and it is negated for compound agents so that they are pushed
					// away.
					double strength = 1 - distance / this.Q;
					double forceX = dx / distance * strength;
					double forceY = dy / distance * strength;
					double resultX = aru == true?forceX:- forceX;
					double resultY = aru == true?forceY:- forceY;
					result.ZX(resultX);
					result.XX(resultY);
					// Forces are planar, so the third component is always 0.
					result.TX(0d);
					return result;
				}
			}
			/// <summary>
			/// This force is a gaussian curve moved by range (standard deviation) units.
			/// </summary>
			public class MET:AET
			{
				public MET():base()
				{
				}
				public MET(XET position, double range):base(position, range)
				{
				}
				public MET(XET position, double range, bool apply):base(position, range, apply)
				{
				}
				public MET(bool apply):base(apply)
				{
				}
	
				public override XET VX(WPT agent, JDT snapshot, TET result)
				{
					XET position = agent.RX();
					double dx = arw.H() - position.H();
					double dy = arw.J() - position.J();
					double squaredDistance = dx * dx + dy * dy;
					double distance;
					if (aru == true)
					{
						distance = System.Math.Sqrt(squaredDistance);
					}
					else
					{
						distance = System.Math.Sqrt(squaredDistance) - agent.EX();
					}
					distance = System.Math.Max(distance, 0.001);
					if (distance > this.Q || distance < 0.001)
					{
						return result;
					}
					// Uses the squared center distance even for compound agents. Example: with Q =
					// 150, a distance of 300 gives relative = 1 and strength e^-1 ≈ 0.37. Strength
					// peaks where relative = 1.
					double relative = squaredDistance / (this.Q * this.Q * 4d);
					double strength = System.Math.Exp(- relative) * relative;
					double forceX = dx / distance * strength;
					double forceY = dy / distance * strength;
					double resultX = aru == true?forceX:- forceX;
					double resultY = aru == true?forceY:- forceY;
					result.ZX(resultX);
					result.XX(resultY);
					result.TX(0d);
					return result;
				}
			}
			/// <summary>
			/// This force moves the agent towards a certain line segment.
			/// </summary>
			public class UET:GET
			{
				protected XET arx, T;
				/// <summary>
				/// The actual length of the line segment
				/// </summary>
				protected double Q;
				/// <summary>
				/// The relative vector of the line segment
				/// </summary>
				protected double V, R;
				/// <summary>
				/// The normed normal vector to the line segment
				/// </summary>
				protected double I, F;
				/// <summary>
				/// The range of this force
				/// </summary>
				protected double D;
				public UET(XET first, XET second, double range):this(first, second, range, true)
				{
				}
				protected UET(XET first, XET second, double range, bool apply):base(apply)
				{
					this.Z(first, second);
					D = range;
				}
				/// <summary>
				/// Resets the line segment receiving this force.
				/// </summary>
				/// <param name="first"> one end of the line segment </param>
				/// <param name="second"> another end of the line segment </param>
				public virtual void Z(XET first, XET second)
				{
					arx = first;
					this.T = second;
					V = second.H() - first.H();
					R = second.J() - first.J();
					// Q, V and R are the segment's length and direction. (I, F) is the unit
					// normal. Two identical end points give Q = 0 and a non-finite normal.
					Q = System.Math.Sqrt(V * V + R * R);
					I = R / Q;
					F = -V / Q;
				}
				[System.Runtime.CompilerServices.SpecialName]
				public virtual double Z()
				{
					return D;
				}
				[System.Runtime.CompilerServices.SpecialName]
				public virtual void Z(double range)
				{
					D = range;
				}
				public override XET VX(WPT agent, JDT snapshot, TET result)
				{
					XET position = agent.RX();
					double dx = position.H() - arx.H();
					double dy = position.J() - arx.J();
					// Signed perpendicular distance from the line, positive on the side the normal
					// (I, F) points to.
					double distance = (dx * R - dy * V) / this.Q;
					if (aru == false)
						distance -= agent.EX();
					// Only acts when the agent lies on the positive side within range D and its
					// projection falls between the two end points. The last two terms test each
					// end along the segment direction.
					if (distance > D || distance <= 0.001 || (position.H() - this.T.H()) * F - (position.J() - this.T.J()) * I < 0 || (position.H() - arx.H()) * F - (position.J() - arx.J()) * I > 0)
					{
						return result;
					}
					double strength = 1 - distance / D;
					double forceX = I * strength;
					double forceY = F * strength;
					// Simple agents are pulled back against the normal toward the segment, while
					// compound agents are pushed along it.
					double resultX = aru == true?- forceX:forceX;
					double resultY = aru == true?- forceY:forceY;
					result.ZX(resultX);
					result.XX(resultY);
					result.TX(0d);
					return result;
				}
			}
			private MZX forces;
			public LET()
			{
				forces = new GXT();
			}
			/// <summary>
			/// Add the given Force to this ForceCollection
			/// </summary>
			/// <param name="force"> the force to add </param>
			public virtual void Z(GET force)
			{
				forces.O(force);
			}
			/// <summary>
			/// Removes the given Force from this ForceCollection
			/// </summary>
			/// <param name="force"> the force to remove </param>
			public virtual void T(GET force)
			{
				// Removing a force that is not in the collection does nothing.
				int index = forces.IndexOf(force);
				if (index < 0)
				{
					return;
				}
				forces.QT(index);
			}
			/// <summary>
			/// clears the list of forces.
			/// </summary>
			public virtual void Z()
			{
				forces.Clear();
			}
			[System.Runtime.CompilerServices.SpecialName]
			public virtual MZX T()
			{
				return CDQ.Z(forces);
			}
			/// <summary>
			/// Collects all forces of this collection and sums them up
			/// </summary>
			/// <param name="agent"> the agent that should be layouted by the sum of the forces </param>
			/// <param name="snapshot"> the snapshot of the graph (used for effective calculation) </param>
			/// <param name="result"> the vector that receives the sum of the forces </param>
			public virtual XET VX(WPT agent, JDT snapshot, TET result)
			{
				// One scratch vector is reused and reset before each force, because a force that
				// is out of range returns it unchanged.
				TET single = new SOT();
				for (int i = 0; i < forces.Count; i++)
				{
					LET.GET force = (LET.GET) forces.VT(i);
					single.S();
					result.M(force.VX(agent, snapshot, single));
				}
				return result;
			}
		}
	}
