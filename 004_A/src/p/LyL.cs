/*
 * Turns each group node marked as fixed into two templates and hands them to the layout through a
 * stage registered on the algorithm. cB first builds, for every fixed group, an inner template for
 * its content and a grown replacement. It then nests each fixed group's replacement in its nearest
 * fixed ancestor, gives each node the template list of its nearest fixed ancestor or the top-level
 * list, and sets preferred lengths for edges touching fixed groups. The template map and the stage
 * stay in fields until l releases them, so l must follow cB; LyT registers a touch that calls it.
 */
using System;

namespace p { 

/// <summary>
/// This finishing touch represents group nodes with fixed bounds by node layout
/// templates, assigns these templates to the nodes of the graph and adjusts the
/// preferred lengths of the edges that connect such groups.
/// </summary>
internal sealed class LyL : LLx {
	
	/// <summary>
	/// Algorithm on which the template stage is registered in cB and unregistered in l.
	/// </summary>
	private readonly LLh algorithm;
	/// <summary>
	/// Node map from each node to its template list; created in cB, kept alive for the stage and
	/// freed only in l.
	/// </summary>
	private ny templateMap;

	private LyL.TrI templateStage;

	internal LyL(LLh g) {
		this.algorithm = g;
	}

	/// <summary>
	/// Uses the provider registered under LyT.R; without one it falls back to the provider gO.Yt
	/// builds from true, so cB always has a key to test.
	/// </summary>
	private Lc GetFixedGroupKey(aq graph) {
		Lc dpkey = graph.nh(p.LyT.R);
		if (dpkey == null) {
			dpkey = gO.Yt((System.Object)true);
		}
		return dpkey;
	}
	
	/// <summary>
	/// Creates the templates for the group nodes with fixed bounds and registers
	/// them for the following layout steps.
	/// </summary>
	public void cB(LLM context , LLF gm) {
		aq g = gm.@do();
		// Same kU.sM test that Lyn uses to stop early; nothing is built or registered then.
		if (kU.sM(g)) {
			return;
		}

		Lc insetsDpKey = g.nh(yZ.x);
		templateMap = g.gn();
		kU hierarchy = new kU(g);
		ny innerTemplateMap = g.gn();
		ny replacementMap = g.gn();
		nx topLevelReplacements = new nx();
		// Used when no insets provider exists or it gives null for a group; fx is added to x and W
		// to y, while fx with G and W with L are taken off width and height.
		nj defaultInsets = new nj(5d , 5d , 5d , 5d);
		Lc fixedGroupDpKey = GetFixedGroupKey(g);
		int fixedGroupCount = 0;
		for (ng np = g.gp(); ((LU)np).u; np.s()) {
			nD v1 = np.u;
			if (!hierarchy.F(v1) || !fixedGroupDpKey.L(v1)) {
				continue;
			}
			fixedGroupCount++;
			nj insets = defaultInsets;
			if (insetsDpKey != null) {
				nj groupInsets = nS.EK(insetsDpKey.n(v1));
				if (groupInsets != null) {
					insets = groupInsets;
				}
			}
			// Inner area of the group: with default insets, a group at 0,0 sized 100 by 60 gives
			// x0 5, y0 5, w0 90 and h0 50.
			double x0 = g.o(v1) + insets.fx;
			double y0 = g.l(v1) + insets.W;
			double w0 = g.e(v1) - insets.fx - insets.G;
			double h0 = g.aM(v1) - insets.W - insets.L;
			// The radius is a tenth of the value vE.oU.n gives for w0 and h0; it also sets how far
			// the replacement grows beyond the group.
			double radius = vE.oU.n(w0 , h0 , 'Ǫ' , 431) / 10d;
			Lng innerTemplate = new Lng(new Lgr(x0 , y0 , w0 , h0 , radius) , Lng.F , 0d , 1d);
			innerTemplate.b(10d);
			nx innerTemplates = new nx(1);
			innerTemplates.Add(innerTemplate);
			innerTemplateMap.n(v1 , innerTemplates);
			// The replacement spans the group grown by radius on each side, e.g. radius 5 turns
			// 0,0,100,60 into -5,-5,110,70.
			Lng ownerReplacement = new Lng(new LyL.TrG(g.o(v1) - radius , g.l(v1) - radius , g.e(v1) + 2d * radius , g.aM(v1) + 2d * radius , radius) , Lng.D , 0d , 1d);
			ownerReplacement.a(Lng.B);
			ownerReplacement.b(10d);
			// Direct children of the root join the top-level list here; the next loop adds only
			// deeper fixed groups without a fixed ancestor, so no replacement is added twice.
			if ((object)hierarchy.l(v1) == (object)hierarchy.b) {
				topLevelReplacements.Add(ownerReplacement);
			}
			replacementMap.n(v1 , ownerReplacement);
			gm.jn(v1).d(1d);
			gm.jn(v1).b(true);
		}
		// All replacement lists are filled before the loop further down assigns them to nodes.
		if (fixedGroupCount > 0) {
			//each fixed group keeps the fixed groups nested in it
			for (ng np = g.gp(); ((LU)np).u; np.s()) {
				nD v = np.u;
				if (!hierarchy.F(v) || !fixedGroupDpKey.L(v)) {
					continue;
				}
				nD owner = hierarchy.l(v);
				// Climbs the hierarchy until it meets a fixed ancestor or the root hierarchy.b.
				while ((object)owner != (object)hierarchy.b && !fixedGroupDpKey.L(owner)) {
					owner = hierarchy.l(owner);
				}
				if ((object)owner != (object)hierarchy.b) {
					((nx)innerTemplateMap.n(owner)).Add(replacementMap.n(v));
				} else if ((object)hierarchy.l(v) != (object)hierarchy.b) {
					topLevelReplacements.Add(replacementMap.n(v));
				}
			}
			//every node gets the templates of its nearest fixed group
			for (ng np2 = g.gp(); ((LU)np2).u; np2.s()) {
				nD v2 = np2.u;
				LLF.TKv info = gm.jn(v2);
				// Fixed groups with hz() set get no entry; every other node, fixed or not, is
				// assigned a list.
				if (info.hz() && fixedGroupDpKey.L(v2)) {
					continue;
				}
				nD owner = hierarchy.l(v2);
				while ((object)owner != (object)hierarchy.b && !fixedGroupDpKey.L(owner)) {
					owner = hierarchy.l(owner);
				}
				// Nodes without a fixed ancestor get topLevelReplacements, so they see the grown
				// replacements of the outermost fixed groups.
				if ((object)owner == (object)hierarchy.b) {
					templateMap.n(v2 , topLevelReplacements);
				} else {
					templateMap.n(v2 , innerTemplateMap.n(owner));
				}
			}
			//edges between fixed groups get a length that fits the groups
			for (nL ep = g.gD(); ep.u; ep.s()) {
				LZ edge = ep.X;
				// Edges for which hierarchy.sX is true keep their preferred length.
				if (hierarchy.sX(edge)) {
					continue;
				}
				// The groups compared are the direct parents of the edge ends; an end nested
				// deeper inside a fixed group does not count.
				nD sourceGroup = hierarchy.l(edge.b);
				nD targetGroup = hierarchy.l(edge.w);
				bool sourceFixed = (object)sourceGroup != (object)hierarchy.b && fixedGroupDpKey.L(sourceGroup);
				bool targetFixed = (object)targetGroup != (object)hierarchy.b && fixedGroupDpKey.L(targetGroup);
				if (sourceFixed && targetFixed) {
					if ((object)sourceGroup != (object)targetGroup) {
						// The length is the value jU.u gives for the squared distance between the
						// g.V and g.i points of both groups, e.g. 9 plus 16, or 25, for points 3
						// apart in x and 4 in y.
						double x1 = g.V(sourceGroup);
						double y1 = g.i(sourceGroup);
						double x2 = g.V(targetGroup);
						double y2 = g.i(targetGroup);
						double len2 = jU.u((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1) , '\u000F' , '\u0008');
						gm.jn(edge).a(len2);
					}
				} else if (targetFixed) {
					if ((object)sourceGroup == (object)hierarchy.b) {
						double halfWidth = g.e(targetGroup) / 2d;
						double halfHeight = g.aM(targetGroup) / 2d;
						double groupRadius = jU.u(halfWidth * halfWidth + halfHeight * halfHeight , '\u0005' , '\u0002');
						gm.jn(edge).a(groupRadius * 0.3);
					}
				} else if (sourceFixed && (object)targetGroup == (object)hierarchy.b) {
					double halfWidth = g.e(sourceGroup) / 2d;
					double halfHeight = g.aM(sourceGroup) / 2d;
					double groupRadius = jU.u(halfWidth * halfWidth + halfHeight * halfHeight , '\u0011' , '\u0016');
					gm.jn(edge).a(groupRadius * 0.3);
				}
			}
			// The stage is created and registered only when some fixed group was found; otherwise
			// templateStage stays null and l skips unregistering it.
			templateStage = new LyL.TrI(templateMap);
			algorithm.a((Lny)templateStage);
		}
		// The helper maps are freed here, while templateMap stays alive for the stage.
		g.RS(innerTemplateMap);
		g.RS(replacementMap);
		hierarchy.l();
	}
	
	/// <summary>
	/// Frees the template map and unregisters the stage; nulling both fields makes a second call do
	/// nothing.
	/// </summary>
	internal void l(LLF b) {
		if (templateMap != null) {
			b.@do().RS(templateMap);
			templateMap = null;
		}
		if (templateStage != null) {
			algorithm.b((Lny)templateStage);
			templateStage = null;
		}
	}
	
	/// <summary>
	/// Template stage whose xj returns, for any graph, the key given at construction, here the
	/// template map filled by cB.
	/// </summary>
	internal sealed class TrI : LgP {
		private Lc provider;
		
		internal TrI(Lc dpkey) {
			provider = dpkey;
		}
		
		protected override Lc xj(aq g) {
			return provider;
		}
	}
	
	/// <summary>
	/// Template shaped as a rectangle with a border band as wide as radius; A and every setter keep
	/// the centre fields in step with the bounds.
	/// </summary>
	internal sealed class TrG : Lny {
		private double width;
		private double height;
		private double x;
		private double y;
		private double centerX;
		private double centerY;
		public void A(double x , double y , double width , double height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.centerX = this.x + this.width / 2;
			this.centerY = this.y + this.height / 2;
		}
		private double radius = 50;

		/// <summary>
		/// Without bounds all fields are zero, so the centre is 0,0 and radius keeps its default of
		/// 50.
		/// </summary>
		public TrG() {
			this.centerX = this.x + this.width / 2;
			this.centerY = this.y + this.height / 2;
		}

		public TrG(double x , double y , double width , double height , double radius) {
			// The centre computed here still uses zero fields; A then recomputes it from the given
			// bounds.
			this.centerX = this.x + this.width / 2;
			this.centerY = this.y + this.height / 2;
			A(x , y , width , height);
			this.radius = radius;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double e() {
			return radius;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void d(double d) {
			radius = d;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double b() {
			return height;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void b(double d) {
			this.height = d;
			this.centerY = this.y + d / 2;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double c() {
			return width;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void e(double d) {
			this.width = d;
			this.centerX = this.x + d / 2;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a() {
			return x;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double d) {
			this.x = d;
			this.centerX = d + this.width / 2;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double d() {
			return y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void c(double d) {
			this.y = d;
			this.centerY = d + this.height / 2;
		}
		/// <summary>
		/// Classifies the label position by its offset from the centre and writes the outcome into
		/// result. With zero or negative width or height, result is returned untouched.
		/// </summary>
		public LLW rr(LLB aLabel , LLM context , LLE result) {
			LLW graphInfo = aLabel.h0();
			if (width > 0 && height > 0) {
				double innerWidth = width - 2 * radius;
				double innerHeight = height - 2 * radius;
				double xDiff = graphInfo.ex() - centerX;
				double yDiff = graphInfo.ez() - centerY;
				// Offsets are compared through vE.oU.K; beyond half the width or height the point
				// is outside and Gv is called on result.
				if (vE.oU.K(xDiff , 'ě' , 350) > width / 2 || vE.oU.K(yDiff , '\u001F' , 90) > height / 2) {
					//outside of the template, nothing to do
					result.Gv();
					return result;
				}
				// Inside the inner rectangle, shrunk by radius on each side, the raw offset is
				// stored and Gy is called.
				if (vE.oU.K(xDiff , '͜' , 793) <= innerWidth / 2 && vE.oU.K(yDiff , 'ͼ' , 825) <= innerHeight / 2) {
					//inner area
					result.rI(xDiff , yDiff , 0);
					result.Gy();
					return result;
				}
				double xBorderOffset = 0;
				double yBorderOffset = 0;
				// Right band: with width 100 and radius 10, xDiff 45 passes 40 and leaves offset
				// 5, stored as 5 divided by 10, 0.5. Border results call neither Gy nor Gv.
				if (xDiff > innerWidth / 2) {
					xBorderOffset = width / 2 - xDiff;
					if (vE.oU.K(yDiff , 'ƥ' , 480) <= innerHeight / 2) {
						//right border
						result.rI(xBorderOffset / radius , 0 , 0);
						return result;
					}
				} else if (xDiff < -innerWidth / 2) {
					xBorderOffset = -width / 2 - xDiff;
					if (vE.oU.K(yDiff , '͑' , 788) <= innerHeight / 2) {
						//left border
						result.rI(xBorderOffset / radius , 0 , 0);
						return result;
					}
				}
				// Top and bottom bands work the same way on y, with the offset divided by radius.
				if (yDiff > innerHeight / 2) {
					yBorderOffset = height / 2 - yDiff;
					if (vE.oU.K(xDiff , 'ψ' , 909) <= innerWidth / 2) {
						result.rI(0 , yBorderOffset / radius , 0);
						return result;
					}
				} else if (yDiff < -innerHeight / 2) {
					yBorderOffset = -height / 2 - yDiff;
					if (vE.oU.K(xDiff , 'Ħ' , 355) <= innerWidth / 2) {
						result.rI(0 , yBorderOffset / radius , 0);
						return result;
					}
				}
				//corner area: offsets from the border range between 0 and radius
				double xInitScale = radius - vE.oU.K(xBorderOffset , 'ɹ' , 572);
				double yInitScale = radius - vE.oU.K(yBorderOffset , '¶' , 243);
				double cornerDist = jU.u(xInitScale * xInitScale + yInitScale * yInitScale , 'ƙ' , 'ƞ');
				if (cornerDist > radius) {
					result.Gv();
					return result;
				}
				double scale = 1 - cornerDist / radius;
				result.rI(xBorderOffset , yBorderOffset , 0);
				result.Gy();
				result.jj(scale);
				return result;
			}
			return result;
		}
	}
}
}
