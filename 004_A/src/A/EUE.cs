/*
 * Computes an orthogonal layout for a graph with directed edges and edge groups by preparing
 * per-edge data, running a configured core inside an orientation stage, and then putting the graph
 * back as it was. TK first copies the per-edge distances under TE. It then decides from the group
 * counts whether to keep edge direction. If it does not, it reverses every edge, which also swaps
 * the groups and distances, and optionally swaps the label parameters. It assigns port candidates
 * per edge and per group and refines them with KBE and FBE. After the layout it undoes each of
 * these steps in turn. LBE and TBE share originalParameters, so each LBE call needs a matching TBE
 * call.
 */
using System;

namespace A
{
	using zaldaNia.jalsaTro.Algorithms;
	using zaldaNia.jalsaTro.Algorithms.Util;

	/// <summary>
	/// Layout stage that computes an orthogonal layout for a graph with directed edges and edge groups.
	/// </summary>
	public class EUE : NO
	{
		private bool nodeLabelOption;
		private bool labelingEnabled;
		private bool labelingRequired;
		private EZE labelTranslator;
		/// <summary>
		/// Filled by LBE with each label's original parameters keyed by the label, then read and
		/// cleared by TBE.
		/// </summary>
		private IVC originalParameters;
		private SUE defaultDistances;
		private bool overlapAllowed;
		private bool distanceOption;
		/// <summary>
		/// Default edge spacing. PF passes it to the router's AG and TK passes it to the core's P.
		/// </summary>
		private int edgeSpacing = 20;
		private bool considerNodeSizes = true;

		/// <summary>Constructs an instance with default configuration. </summary>
		public EUE()
		{
			// Kept so the DM setter can install this translator into QK whenever labeling is
			// enabled or required.
			this.labelTranslator = new HDE();
			SF = false;
			XK = false;
			EZE et = UK;
			if (et is WIC)
			{
				((WIC) et).PTE = false;
			}
			// Default orientation stage. TK combines it with its own computed direction through
			// CombineOrientations.
			AJE aje = new AJE();
			aje.YF = false;
			this.YK = aje;
		}

		/// <summary>
		/// Shares its key with LUE.TE, so both stages read the same per-edge distance data.
		/// </summary>
		public static readonly object TE = LUE.TE;
		/// <summary>
		/// Key of the provider whose M(edge) marks directed edges. AssignPortCandidates and
		/// AssignGroupPortCandidates read it.
		/// </summary>
		public static readonly object LN = "y.layout.orthogonal.DirectedOrthogonalLayouter.DIRECTED_EDGE_DPKEY";

		virtual public bool SBE
		{
			get
			{
				return distanceOption;
			}
			
			set
			{
				this.distanceOption = value;
			}
			
		}
		/// <summary>Hook for providing a custom default distances instance. </summary>
		protected virtual SUE AD()
		{
			return new SUE();
		}
		
		/// <summary>Gets or sets the default distances used for edges without own values. </summary>
		virtual public SUE ZD
		{
			get
			{
				// Created on first read through the overridable AD hook. The setter rejects null.
				if (defaultDistances == null)
				{
					defaultDistances = AD();
				}
				return defaultDistances;
			}
			
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				defaultDistances = value;
			}
			
		}
		virtual public bool NK
		{
			get
			{
				// Returns the installed HDE translator's IW. Without an HDE translator it throws
				// if labeling is required and returns false otherwise.
				EZE labelLayoutTranslator = QK;
				HDE translator = labelLayoutTranslator as HDE;
				if (translator != null)
				{
					return translator.IW;
				}
				if (labelingRequired)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			
			set
			{
				this.labelingRequired = value;
				// Re-runs the DM setter with the current enabled flag, so the translator's IW is
				// refreshed with the new required value.
				DM = labelingEnabled;
			}
			
		}
		virtual public bool CBE
		{
			get
			{
				return overlapAllowed;
			}
			
			set
			{
				this.overlapAllowed = value;
			}
			
		}
		virtual public bool DM
		{
			get
			{
				EZE labelLayoutTranslator = QK;
				HDE translator = labelLayoutTranslator as HDE;
				if (translator != null)
				{
					if (!translator.ZW)
					{
						return false;
					}
					return translator.KW;
				}
				if (labelingEnabled)
				{
					throw new System.InvalidOperationException("No LabelLayoutTranslator registered");
				}
				return false;
			}
			
			set
			{
				this.labelingEnabled = value;
				// Either flag installs the translator. For example, enabled false and required
				// true gives ZW and KW false, IW true, and BF true.
				if (labelingEnabled || labelingRequired)
				{
					QK = labelTranslator;
					HDE translator = QK as HDE;
					if (translator != null)
					{
						translator.ZW = labelingEnabled;
						translator.KW = labelingEnabled;
						translator.IW = labelingRequired;
					}
					BF = true;
				}
				else
				{
					BF = false;
				}
			}
			
		}
		virtual public int OF
		{
			get
			{
				return this.edgeSpacing;
			}
			
			set
			{
				this.edgeSpacing = value;
			}
			
		}
		virtual public bool NBE
		{
			get
			{
				return this.nodeLabelOption;
			}
			
			set
			{
				this.nodeLabelOption = value;
			}
			
		}
		virtual public bool PBE
		{
			get
			{
				return this.considerNodeSizes;
			}
			
			set
			{
				this.considerNodeSizes = value;
			}
			
		}

		public override void PF(FZE graph)
		{
			JZE router = (JZE) this.JK;
			// The router gets the current spacing before the base pipeline runs, and that pipeline
			// calls TK.
			router.AG = this.OF;
			
			base.PF(graph);
		}

		/// <summary>
		/// Uses the edge's own SUE from the provider when there is one, and otherwise the shared
		/// default ZD.
		/// </summary>
		private SUE GetDistances(OBE distances, ABE edge)
		{
			if (distances != null && distances.Q(edge) != null)
			{
				return (SUE) distances.Q(edge);
			}
			return ZD;
		}

		public override void TK(FZE graph)
		{
			// Per-edge source and target candidate maps. They are registered under RXS.Q and RXS.M
			// only during the layout and disposed afterwards.
			XBE sourceCandidates = graph.BC();
			XBE targetCandidates = graph.BC();
			// TE is replaced by fresh copies made with F, so RBE can swap T and R in place without
			// touching the caller's SUE objects. The original provider is put back at the end.
			OBE originalDistances = graph.RE(TE);
			XBE distances = TJC.R();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				distances.H(edge, GetDistances(originalDistances, edge).F());
				edges.G();
			}
			graph.LC(TE, distances);

			bool keepDirection = KeepsDirection(graph);
			// When the direction is not kept, edges are reversed before the candidates are built,
			// so the group providers read later are already swapped.
			if (!keepDirection)
			{
				if (labelingEnabled)
				{
					this.LBE(graph);
				}
				this.RBE(graph);
			}

			AssignPortCandidates(graph, sourceCandidates, targetCandidates);
			this.KBE(graph, sourceCandidates, targetCandidates);
			this.FBE(graph, sourceCandidates, targetCandidates);
			graph.LC(RXS.Q, sourceCandidates);
			graph.LC(RXS.M, targetCandidates);

			// The computed direction is 2 when the direction is kept and 0 otherwise. It is then
			// composed with YK's direction.
			sbyte direction = keepDirection ? (sbyte) 2 : (sbyte) 0;
			AJE orientation = new AJE((VME) direction);
			orientation.YF = false;
			AJE combined = CombineOrientations(orientation, (AJE) this.YK);
			LXS core = new LXS(combined);
			// The core receives the default distances, the options, whether the JDE.P and JDE.S
			// providers exist, a mode of 2 or 3 depending on considerNodeSizes, overlap, and
			// spacing.
			core.S(ZD);
			core.S(SBE);
			core.R(graph.RE(JDE.P) != null);
			core.T(graph.RE(JDE.S) != null);
			core.R((short) 0);
			if (considerNodeSizes)
			{
				core.L((short) 2);
			}
			else
			{
				core.L((short) 3);
			}
			core.I(overlapAllowed);
			core.P(true);
			core.L(NBE);
			core.P(OF);
			// Installing the core as the orientation's AV makes orientation.PF run the core inside
			// its transform.
			orientation.AV = core;
			orientation.PF(graph);

			graph.TC(RXS.Q);
			graph.SC(sourceCandidates);
			graph.TC(RXS.M);
			graph.SC(targetCandidates);

			// Undoes the earlier steps: labels are restored before the second RBE. RBE reverses
			// each edge again and swaps the distances back.
			if (!keepDirection)
			{
				if (labelingEnabled)
				{
					this.TBE(graph);
				}
				this.RBE(graph);
			}

			if (originalDistances == null)
			{
				graph.TC(TE);
			}
			else
			{
				graph.LC(TE, originalDistances);
			}

			// A final IHE pass runs after the graph has been restored.
			new IHE().PF(graph);
		}

		/// <summary>
		/// Composes two orientations. The directions are added modulo 4 by CombineDirections, and
		/// the mirror flags cancel when both are set. For example, first 2 and second 1 give 3, and
		/// a single mirror gives mask 2.
		/// </summary>
		private AJE CombineOrientations(AJE first, AJE second)
		{
			sbyte firstDirection = (sbyte) first.MW;
			sbyte secondDirection = (sbyte) second.MW;

			sbyte direction = this.CombineDirections(firstDirection, secondDirection);
			bool firstMirrored = first.JW((VME) firstDirection);
			bool secondMirrored = second.JW((VME) secondDirection);
			bool mirrored = this.IsMirrored(firstMirrored, secondMirrored);

			int mirrorMask = this.GetMirrorMask(direction, mirrored);

			AJE result = new AJE((VME) direction);
			result.BD = (QME) mirrorMask;
			result.YF = false;
			return result;
		}

		/// <summary>
		/// Maps a mirrored direction 0, 1, 2 or 3 to mask 1, 8, 4 or 2, and any unmirrored
		/// direction to 0. Any other direction throws.
		/// </summary>
		private int GetMirrorMask(sbyte direction, bool mirrored)
		{
			if (mirrored)
			{
				switch (direction)
				{
					case 2:
						return 4;
					case 0:
						return 1;
					case 3:
						return 2;
					case 1:
						return 8;
					default:
						throw new System.ArgumentException(System.Convert.ToString(direction));
				}
			}
			else
			{
				return 0;
			}
		}

		private bool IsMirrored(bool first, bool second)
		{
			return first ^ second;
		}

		/// <summary>
		/// Equivalent to (first + second) mod 4 for values 0 to 3. For example, 3 and 3 give 2, and
		/// 1 and 3 give 0. Any other value throws ArgumentException.
		/// </summary>
		private sbyte CombineDirections(sbyte first, sbyte second)
		{
			switch (first)
			{
				case 1:
					switch (second)
					{
						case 1:
							return 2;
						case 0:
							return 1;
						case 3:
							return 0;
						case 2:
							return 3;
						default:
							throw new System.ArgumentException(System.Convert.ToString(second));
					}
				case 2:
					switch (second)
					{
						case 1:
							return 3;
						case 0:
							return 2;
						case 3:
							return 1;
						case 2:
							return 0;
						default:
							throw new System.ArgumentException(System.Convert.ToString(second));
					}
				case 3:
					switch (second)
					{
						case 1:
							return 0;
						case 3:
							return 2;
						case 0:
							return 3;
						case 2:
							return 1;
						default:
							throw new System.ArgumentException(System.Convert.ToString(second));
					}
				case 0:
					switch (second)
					{
						case 0:
							return 0;
						case 2:
							return 2;
						case 1:
							return 1;
						case 3:
							return 3;
						default:
							throw new System.ArgumentException(System.Convert.ToString(second));
					}
				default:
					throw new System.ArgumentException(System.Convert.ToString(first));
			}
		}

		/// <summary>Stores the original label parameters and replaces them by adjusted copies.</summary>
		internal virtual void LBE(FZE graph)
		{
			OBE labelsProvider = graph.RE(JDE.S);
			// A new map is created on every call, so originals saved by an earlier LBE without a
			// TBE are dropped.
			this.originalParameters = new VAC();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (labelsProvider != null)
				{
					ZDE[] labels = (ZDE[]) labelsProvider.Q(edge);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							AHE original = label.Q;
							this.originalParameters.D(label, original);
							AHE converted = this.ConvertParameters(original);
							AHE adjusted = new AHE(converted);
							label.Q = adjusted;

							// Reads flags from the converted copy. In the KE branch the angle is
							// negated for IE and rotated by π for QE. For example, 0.5 with both
							// flags becomes −0.5 + π ≈ 2.64, and a VE flag adds another π.
							if (converted.ME)
							{
								if (converted.TE)
								{
									adjusted.O = FME.F;
									adjusted.EE = UME.S;
									adjusted.SE = YME.S;
								}
								else if (converted.KE)
								{
									adjusted.O = FME.K;
									double angle = converted.W;
									if (converted.IE)
									{
										angle = -angle;
									}
									if (converted.QE)
									{
										angle += System.Math.PI;
									}
									adjusted.W = angle;
								}
							}
							if (converted.VE)
							{
								adjusted.W = adjusted.W + System.Math.PI;
							}
							// NE takes priority over LE. When neither is set, U keeps the value
							// ConvertParameters chose.
							if (converted.NE)
							{
								adjusted.U = FME.P;
							}
							else if (converted.LE)
							{
								adjusted.U = FME.S;
							}
						}
					}
				}
				edges.G();
			}
		}

		/// <summary>Restores the label parameters stored before.</summary>
		internal virtual void TBE(FZE graph)
		{
			OBE labelsProvider = graph.RE(JDE.S);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (labelsProvider != null)
				{
					ZDE[] labels = (ZDE[]) labelsProvider.Q(edge);
					if (labels != null)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							AHE original = (AHE) this.originalParameters.M(label);
							label.Q = original;
						}
					}
				}
				edges.G();
			}
			// Clearing the map means the next LBE starts empty.
			this.originalParameters.U();
		}

		/// <summary>Reverses all edges and swaps source and target groups and distances.</summary>
		internal virtual void RBE(FZE graph)
		{
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// The edge's path is taken, UE is applied to the edge, and the path is reversed
				// with WE and stored back, so the bend points follow the reversed edge.
				MBE path = graph.IN(edge);
				graph.UE(edge);
				path.WE();
				graph.ZN(edge, path);
				edges.G();
			}

			// Swaps the group providers. When one is absent, the other key is removed, so a graph
			// with only source groups ends up with only target groups.
			OBE sourceGroups = graph.RE(VHE.L);
			OBE targetGroups = graph.RE(VHE.T);
			if (targetGroups == null)
			{
				graph.TC(VHE.L);
			}
			else
			{
				graph.LC(VHE.L, targetGroups);
			}
			if (sourceGroups == null)
			{
				graph.TC(VHE.T);
			}
			else
			{
				graph.LC(VHE.T, sourceGroups);
			}

			// Requires the TE provider to be present, which TK guarantees. Calling RBE twice
			// restores both the edges and the swapped T and R values.
			OBE distances = graph.RE(TE);
			YBE distanceEdges = graph.ZS();
			while (distanceEdges.O)
			{
				SUE edgeDistances = (SUE) distances.Q(distanceEdges.PE);
				if (edgeDistances != null)
				{
					EUE.SwapDistances(edgeDistances);
				}
				distanceEdges.G();
			}
		}

		private static void SwapDistances(SUE distances)
		{
			double first = distances.T;
			distances.T = distances.R;
			distances.R = first;
		}

		internal virtual void KBE(FZE graph, XBE sourceCandidates, XBE targetCandidates)
		{
			// Edges where neither candidate satisfies T are hidden, so ISE.P computes its node
			// order over the remaining edges only. The hider.Q call at the end brings them back.
			KDC hider = new KDC(graph);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				RXS sourceCandidate = (RXS) sourceCandidates.Q(edges.PE);
				RXS targetCandidate = (RXS) targetCandidates.Q(edges.PE);
				if (!sourceCandidate.T() && !targetCandidate.T())
				{
					hider.J(edges.PE);
				}
				edges.G();
			}

			int[] order = new int[graph.XE];
			ISE.P((zaldaNia.jalsaTro.Algorithms.Graph) graph, order);
			IVC replacements = new VAC();
			YBE orderedEdges = graph.ZS();
			while (orderedEdges.O)
			{
				ABE edge = orderedEdges.PE;
				// For edges whose source comes before their target in the order, each distinct T
				// candidate object gets one replacement with third argument 1. Edges that share
				// the object share the replacement.
				if (order[edge.O.U] < order[edge.G.U])
				{
					RXS sourceCandidate = (RXS) sourceCandidates.Q(orderedEdges.PE);
					RXS replacement = (RXS) replacements.M(sourceCandidate);
					if (replacement == null && sourceCandidate.T())
					{
						replacement = new RXS(sourceCandidate.V(), sourceCandidate.P(), 1, false, 1);
						replacements.D(sourceCandidate, replacement);
					}

					RXS targetCandidate = (RXS) targetCandidates.Q(orderedEdges.PE);
					replacement = (RXS) replacements.M(targetCandidate);
					if (replacement == null && targetCandidate.T())
					{
						replacement = new RXS(targetCandidate.V(), targetCandidate.P(), 1, false, 1);
						replacements.D(targetCandidate, replacement);
					}
				}
				orderedEdges.G();
			}

			// Second pass: every edge whose candidate object has a replacement now points at that
			// replacement.
			YBE allEdges = graph.ZS();
			while (allEdges.O)
			{
				ABE edge = allEdges.PE;
				RXS sourceCandidate = (RXS) sourceCandidates.Q(edge);
				if (sourceCandidate != null && replacements.Q(sourceCandidate))
				{
					RXS replacement = (RXS) replacements.M(sourceCandidate);
					sourceCandidates.H(edge, replacement);
				}
				RXS targetCandidate = (RXS) targetCandidates.Q(edge);
				if (targetCandidate != null && replacements.Q(targetCandidate))
				{
					RXS replacement = (RXS) replacements.M(targetCandidate);
					targetCandidates.H(edge, replacement);
				}
				allEdges.G();
			}
			hider.Q();
		}

		internal virtual void FBE(FZE graph, XBE sourceCandidates, XBE targetCandidates)
		{
			// Edges where neither candidate satisfies F are hidden before the marking pass.
			KDC hider = new KDC(graph);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				RXS sourceCandidate = (RXS) sourceCandidates.Q(edges.PE);
				RXS targetCandidate = (RXS) targetCandidates.Q(edges.PE);
				if (!sourceCandidate.F() && !targetCandidate.F())
				{
					hider.J(edges.PE);
				}
				edges.G();
			}

			// The maps are backed by arrays sized by SS and BS and mark, for each target node, the
			// first edge met there in iteration order.
			XBE firstAtTarget = TJC.P(new bool[graph.SS]);
			IEE targetSeen = TJC.S(new bool[graph.BS]);
			YBE markEdges = graph.ZS();
			while (markEdges.O)
			{
				ABE edge = markEdges.PE;
				if (!targetSeen.M(edge.G))
				{
					firstAtTarget.U(edge, true);
					targetSeen.U(edge.G, true);
				}
				markEdges.G();
			}

			IVC replacements = new VAC();
			YBE otherEdges = graph.ZS();
			while (otherEdges.O)
			{
				ABE edge = otherEdges.PE;
				// Every edge except the first at its target has its F candidates replaced by a
				// copy that keeps L. For example, with three edges into one node, two of them get
				// replacements.
				if (!firstAtTarget.M(edge))
				{
					RXS sourceCandidate = (RXS) sourceCandidates.Q(otherEdges.PE);
					RXS replacement = (RXS) replacements.M(sourceCandidate);
					if (replacement == null && sourceCandidate.F())
					{
						replacement = new RXS(sourceCandidate.V(), sourceCandidate.P(), sourceCandidate.L(), false, 1);
						replacements.D(sourceCandidate, replacement);
					}

					RXS targetCandidate = (RXS) targetCandidates.Q(otherEdges.PE);
					replacement = (RXS) replacements.M(targetCandidate);
					if (replacement == null && targetCandidate.F())
					{
						replacement = new RXS(targetCandidate.V(), targetCandidate.P(), targetCandidate.L(), false, 1);
						replacements.D(targetCandidate, replacement);
					}
				}
				otherEdges.G();
			}

			YBE allEdges = graph.ZS();
			while (allEdges.O)
			{
				ABE edge = allEdges.PE;
				RXS sourceCandidate = (RXS) sourceCandidates.Q(edge);
				if (sourceCandidate != null && replacements.Q(sourceCandidate))
				{
					RXS replacement = (RXS) replacements.M(sourceCandidate);
					sourceCandidates.H(edge, replacement);
				}
				RXS targetCandidate = (RXS) targetCandidates.Q(edge);
				if (targetCandidate != null && replacements.Q(targetCandidate))
				{
					RXS replacement = (RXS) replacements.M(targetCandidate);
					targetCandidates.H(edge, replacement);
				}
				allEdges.G();
			}
			hider.Q();
		}

		private void AssignPortCandidates(FZE graph, XBE sourceCandidates, XBE targetCandidates)
		{
			OBE directed = graph.RE(LN);
			OBE sourceGroups = graph.RE(VHE.L);
			OBE targetGroups = graph.RE(VHE.T);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Each edge gets one RXS object shared by both maps. Directed edges get
				// (1,2,2,false,1) and the others get (0,2,1,false,1). Group candidates then
				// overwrite these, source groups first.
				if (directed != null && directed.M(edge))
				{
					RXS directedCandidate = new RXS(1, 2, 2, false, 1);
					sourceCandidates.H(edge, directedCandidate);
					targetCandidates.H(edge, directedCandidate);
				}
				else
				{
					RXS portConstraint = new RXS(0, 2, 1, false, 1);
					sourceCandidates.H(edge, portConstraint);
					targetCandidates.H(edge, portConstraint);
				}
				edges.G();
			}

			this.AssignGroupPortCandidates(graph, sourceGroups, true, directed, sourceCandidates);
			this.AssignGroupPortCandidates(graph, targetGroups, false, directed, targetCandidates);
		}

		private bool KeepsDirection(FZE graph)
		{
			OBE sourceGroups = graph.RE(VHE.L);
			OBE targetGroups = graph.RE(VHE.T);

			// With no source groups the direction is always kept. With only source groups it never
			// is. Otherwise ties keep the direction. For example, 3 source-grouped edges against 2
			// target-grouped edges give false, so the edges are reversed.
			if (sourceGroups == null)
			{
				return true;
			}
			if (targetGroups == null)
			{
				return false;
			}

			int targetGrouped = 0;
			int sourceGrouped = 0;
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (sourceGroups.Q(edge) != null)
				{
					sourceGrouped++;
				}
				if (targetGroups.Q(edge) != null)
				{
					targetGrouped++;
				}
				edges.G();
			}
			return targetGrouped >= sourceGrouped;
		}

		private void AssignGroupPortCandidates(zaldaNia.jalsaTro.Algorithms.Graph graph, OBE groupIds, bool atSource, OBE directed, XBE candidates)
		{
			if (groupIds == null)
			{
				return;
			}
			MBE groups = new MBE();
			IVC groupsByKey = new VAC();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				if (groupIds.Q(edge) != null)
				{
					// Groups are keyed by the pair of group id and end node, so the same id at
					// different nodes forms separate groups.
					object key = new zaldaNia.jalsaTro.Algorithms.Util.Tuple(groupIds.Q(edge), atSource ? edge.O : edge.G);
					UBE group = (UBE) groupsByKey.M(key);
					if (group == null)
					{
						group = new UBE(edge);
						groupsByKey.D(key, group);
						groups.M((object) group);
					}
					else
					{
						group.M((object) edge);
					}
				}
				edges.G();
			}

			JU groupCursor = groups.JE();
			while (groupCursor.O)
			{
				UBE group = (UBE) groupCursor.SE;
				// Single-edge groups keep their per-edge candidate. Larger groups share one
				// candidate object, directed if any member is directed, which lets KBE and FBE
				// replace all members together.
				if (group.Count > 1)
				{
					bool containsDirected = false;
					YBE groupEdges = group.DS();
					while (groupEdges.O)
					{
						if (directed != null && directed.M(groupEdges.PE))
						{
							containsDirected = true;
							break;
						}
						groupEdges.G();
					}

					RXS candidate = new RXS(containsDirected ? (short) 1 : (short) 0, (short) 1, containsDirected ? (short) 2 : (short) 1, !atSource, 1);

					YBE assignEdges = group.DS();
					while (assignEdges.O)
					{
						candidates.H(assignEdges.PE, candidate);
						assignEdges.G();
					}
				}
				groupCursor.G();
			}
		}

		/// <summary>
		/// Always returns <code>true</code>.
		/// </summary>
		/// <returns> <code>true</code>
		/// </returns>
		public override bool LK(FZE graph)
		{
			return true;
		}

		private AHE ConvertParameters(AHE original)
		{
			// Maps the flags onto settings in priority order: PE before NE for U, RE before TE for
			// O, and ME before DE for G. BE, EE and SE each follow a single flag.
			AHE converted = new AHE(original);

			if (original.PE)
			{
				converted.U = FME.L;
			}
			else if (original.NE)
			{
				converted.U = FME.S;
			}
			else
			{
				converted.U = FME.P;
			}

			if (original.RE)
			{
				converted.O = FME.R;
			}
			else if (original.TE)
			{
				converted.O = FME.K;
			}
			else
			{
				converted.O = FME.F;
			}

			if (original.ME)
			{
				converted.G = JME.S;
			}
			else if (original.DE)
			{
				converted.G = JME.P;
			}
			else
			{
				converted.G = JME.L;
			}

			if (original.VE)
			{
				converted.BE = HME.P;
			}
			else
			{
				converted.BE = HME.S;
			}

			if (original.AE)
			{
				converted.EE = UME.S;
			}
			else
			{
				converted.EE = UME.P;
			}

			if (original.ZE)
			{
				converted.SE = YME.S;
			}
			else
			{
				converted.SE = YME.P;
			}

			return converted;
		}
	}
}
