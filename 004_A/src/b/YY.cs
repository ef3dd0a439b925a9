/*
 * Defines a license provider that finds a license key for a component type, with the license
 * object it returns, plus graph classes: a layout that places nodes at random points, a context of
 * lookup tables built from a source graph, and helpers that copy edges and node labels into a
 * target graph. At design time the key is read from an XML file beside the type's assembly and
 * saved into the license context. At run time the provider tries saved keys first, then an XML
 * resource embedded in a loaded assembly. YYj holds the id, info and owner maps that YYG's copy
 * helpers read and extend through it.
 */
using System;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Collections.Generic;
namespace b
{
	public sealed class YYf
	: LicenseProvider
	{
		private static readonly string NotFoundMessage = Decode("Mn khbdmrd ehkd entmc!");
		
		/// <summary>
		/// Shared by all instances and keyed by assembly. A null value is cached too, so an
		/// assembly found to have no matching resource is never scanned again.
		/// </summary>
		private static readonly IDictionary<Assembly, XmlDocument> documentCache = new Dictionary<Assembly, XmlDocument>();

		/// <summary>
		/// Tries the type's own assembly, then the assemblies of the current call stack from the
		/// outermost frame inward, then every loaded assembly from last to first. It returns the
		/// first document found. Errors while walking the stack or the assembly list are swallowed,
		/// so the result is null rather than an exception.
		/// </summary>
		private XmlDocument FindLicenseDocument (Type type)
		{
			Assembly typeAssembly = type.Assembly;
			XmlDocument document = null;
			// A cached null falls through to the stack search. A fresh load is stored whether or
			// not it found anything.
			if (documentCache.ContainsKey(typeAssembly)) {
				if (documentCache [typeAssembly] != null) {
					return documentCache [typeAssembly];
				}
			} else {
				document = LoadLicenseResource (typeAssembly);
				documentCache [typeAssembly] = document;
			}
			if (document != null) {
				return document;
			}
			try {
				System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
				System.Diagnostics.StackFrame[] frames = trace.GetFrames();
				if (frames != null) {
					for (int index = frames.Length - 1; index >= 0; index--) {
						System.Diagnostics.StackFrame frame = frames[index];
						Assembly frameAssembly = frame.GetMethod().DeclaringType.Assembly;
						if (documentCache.ContainsKey(frameAssembly)) {
							if (documentCache [frameAssembly] != null) {
								return documentCache [frameAssembly];
							}
						} else {
							document = LoadLicenseResource (frameAssembly);
							documentCache [frameAssembly] = document;
							if (document != null) {
								return document;
							}
						}
					}
				}
			} catch (Exception) {
			}
			try {
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int index = assemblies.Length - 1; index >= 0; index--) {
					Assembly candidate = assemblies[index];
					if (!documentCache.ContainsKey(candidate)) {
						document = LoadLicenseResource (candidate);
						documentCache [candidate] = document;
						if (document != null) {
							return document;
						}
					} else {
						if (documentCache [candidate] != null) {
							return documentCache [candidate];
						}
					}
				}
			} catch (Exception) {
			}
			return null;
		}

		/// <summary>
		/// Returns the first manifest resource whose name ends with YY.ji, compared
		/// case-insensitively, parsed as XML. It returns null when no resource matches.
		/// </summary>
		private XmlDocument LoadLicenseResource (Assembly assembly)
		{
			string[] names = assembly.GetManifestResourceNames();
			for (int index = 0; index < names.Length; index++) {
				string name = names[index];
				if (name.ToLower().EndsWith(YY.ji.ToLower())) {
					Stream stream = assembly.GetManifestResourceStream(name);
					if (stream != null) {
						XmlDocument document = new XmlDocument();
						// With no resolver, external entities and DTDs referenced by the XML are
						// not fetched while loading.
						document.XmlResolver = null;
						document.Load(stream);
						return document;
					}
				}
			}
			return null;
		}

		public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			if (context != null) {
				// Design-time and any other non-runtime mode always return a license, even when no
				// key file was found. In that case the key is null and a message goes to standard
				// error.
				if (context.UsageMode != LicenseUsageMode.Runtime) {
					string localKey = LicenseFileReader.ReadKey(context, type);
					YYO license = new YYO(localKey);
					license.DesignTime = context.UsageMode == LicenseUsageMode.Designtime;
					// The saved key is what later runtime calls find through GetSavedLicenseKey.
					context.SetSavedLicenseKey(type, license.LicenseKey);
					if (localKey == null) {
						Console.Error.WriteLine(string.Concat(GetType().Assembly, ": ", NotFoundMessage));
					}
					return license;
				}
				// Runtime lookup order: the key saved with no assembly, then keys saved for each
				// stack frame's assembly from the innermost frame outward, then each loaded
				// assembly, then the embedded resource document.
				string savedKey = context.GetSavedLicenseKey(type, null);
				if (savedKey != null) {
					return (new YYO(savedKey));
				}
				try {
					System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
					System.Diagnostics.StackFrame[] frames = trace.GetFrames();
					if (frames != null) {
						for (int index = 0; index < frames.Length; index++) {
							System.Diagnostics.StackFrame frame = frames[index];
							Assembly frameAssembly = frame.GetMethod().DeclaringType.Assembly;

							savedKey = context.GetSavedLicenseKey(type, frameAssembly);
							if (savedKey != null) {
								return (new YYO(savedKey));
							}
						}
					}
				} catch (Exception) {
				}
				try {
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					for (int index = 0; index < assemblies.Length; index++) {
						Assembly candidate = assemblies[index];
						savedKey = context.GetSavedLicenseKey(type, candidate);
						if (savedKey != null) {
							return (new YYO(savedKey));
						}
					}
				} catch (Exception) {
				}
				XmlDocument document = FindLicenseDocument(type);
				if (document != null) {
					return new YYO(LicenseFileReader.ToKey(document));
				}
			}
			// Reached when the context is null or every lookup failed.
			if (!allowExceptions) {
				return null;
			}
			throw new LicenseException(type, instance, NotFoundMessage);
		}

		static internal class LicenseFileReader
		{
			/// <summary>
			/// Finds the assembly's path through the designer's ITypeResolutionService when one is
			/// available, otherwise through the module's file name. It then tries YY.jF and after
			/// it YY.ji in that same directory. Any failure gives null.
			/// </summary>
			internal static string ReadKey (LicenseContext context, Type type) {
				string assemblyPath = null;
				if (context != null) {
					ITypeResolutionService resolver = (ITypeResolutionService) context.GetService(typeof (ITypeResolutionService));
					if (resolver != null) {
						assemblyPath = resolver.GetPathOfAssembly(type.Assembly.GetName());
					}
				}
				if (assemblyPath == null) {
					assemblyPath = type.Module.FullyQualifiedName;
				}
				string directory = System.IO.Path.GetDirectoryName(assemblyPath);
				string fileName = directory + System.IO.Path.DirectorySeparatorChar + YY.jF;
				if (!System.IO.File.Exists(fileName)) {
					fileName = directory + System.IO.Path.DirectorySeparatorChar + YY.ji;
				}
				if (System.IO.File.Exists(fileName)) {
					try {
						return ReadKeyFile (fileName);
					} catch {
						return null;
					}
				}
				return null;
			}

			internal static string ReadKeyFile (string fileName) {
				try {
					XmlDocument document = new XmlDocument();
					document.XmlResolver = null;
					document.Load(fileName);
					return ToKey (document);
				} catch (Exception) {
					return null;
				}
			}

			/// <summary>
			/// Flattens the root's child elements that have no child elements into name|value
			/// pairs, escaping backslash and pipe in values. For example
			/// &lt;r&gt;&lt;a&gt;x|y&lt;/a&gt;&lt;b&gt;c&lt;/b&gt;&lt;/r&gt; becomes a|x\|y|b|c.
			/// </summary>
			internal static string ToKey (XmlDocument document) {
				System.Text.StringBuilder builder = new System.Text.StringBuilder(1024);
				foreach (XmlNode node in document.DocumentElement.ChildNodes)
				{
					if (node.NodeType == XmlNodeType.Element) {
						// Elements that have element children are skipped entirely. Text and
						// comment nodes never pass the NodeType check.
						if (node.SelectNodes("./*").Count != 0) {
							continue;
						}
						builder.Append(node.Name);
						builder.Append('|');
						string value = node.InnerText.Replace("\\","\\\\").Replace("|", "\\|");
						builder.Append(value).Append("|");
					}
				}
				// Drops the trailing pipe. With no qualifying element the length would be -1 and
				// ToString throws; ReadKeyFile catches this and returns null.
				return builder.ToString (0, builder.Length - 1);
			}
		}

		/// <summary>
		/// Shifts each ASCII letter and digit forward by one and wraps at the end of its range,
		/// leaving other characters unchanged. For example "Az9!" becomes "Ba0!".
		/// </summary>
		private static string Decode (string text) {
			if (text == null) {
				return null;
			}
			System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length);
			for (int index = 0, length = text.Length; index < length; ++index) {
				char ch = text[index];
				if (ch >= 'A' && ch < 'Z') {
					builder.Append((char)(ch + 1));
					continue;
				}
				if (ch == 'Z') {
					builder.Append('A');
					continue;
				}
				if (ch >= 'a' && ch < 'z') {
					builder.Append((char)(ch + 1));
					continue;
				}
				if (ch == 'z') {
					builder.Append('a');
					continue;
				}
				if (ch == '9') {
					builder.Append('0');
					continue;
				}
				if (ch >= '0' && ch < '9') {
					builder.Append((char)(ch + 1));
					continue;
				}
				builder.Append(ch);
			}
			return builder.ToString();
		}
	}

	internal sealed class YYO
	: System.ComponentModel.License
	{
		private string key;
		private bool designTime;

		internal YYO (string licenseKey)
		{
			key = licenseKey;
		}

		/// <summary>
		/// After Dispose, both LicenseKey and ToString return null.
		/// </summary>
		public override void Dispose () {
			key = null;
		}

		public override string LicenseKey {
			get {
				return key;
			}
		}

		/// <summary>
		/// Set only on the non-runtime path of GetLicense; licenses built from saved or embedded
		/// keys leave it false.
		/// </summary>
		internal bool DesignTime {
			get {
				return designTime;
			}
			set {
				designTime = value;
			}
		}

		public override string ToString () {
			return key;
		}
	}

	public class YYC
	: tL
	{
		private Rp bounds;
		private long seed;
		
		public YYC ()
		{
			// Default bounds are Rp(0, 0, 500, 500); the seed can be replaced through W before RG
			// runs.
			bounds = new Rp(0, 0, 500, 500);
			i = false;
			seed = b.RO.H();
			LO style = h;
			if (style is tz) {
				((tz)style).q = false;
			}
		}
		
		public virtual Rp U {
			get {
				return bounds;
			}
			set {
				this.bounds = value;
			}
		}

		/// <summary>
		/// Accepts every graph unconditionally.
		/// </summary>
		public override bool RO (RW graph) {
			return true;
		}
		
		/// <summary>
		/// A first pass over all nodes takes the maxima of graph.ll and graph.lT. The area's fw/ge
		/// origin is moved in by half of each maximum and its gh/gf extent is reduced by the whole
		/// maximum. For example, maxima of 40 and 30 shift the origin by 20 and 15 and shrink the
		/// extent by 40 and 30.
		/// </summary>
		public override void RG (RW graph) {
			Lp.t(graph);
			double maxWidth = 0;
			double maxHeight = 0;
			RR sizeCursor = graph.fu ();
			for (; sizeCursor.h; sizeCursor.G ()) {
				maxWidth = System.Math.Max(maxWidth, graph.ll (sizeCursor.d));
				maxHeight = System.Math.Max(maxHeight, graph.lT (sizeCursor.d));
			}
			Yn area = new Yn.RG ();
			area.x(bounds.fw + maxWidth / 2, bounds.ge + maxHeight / 2, bounds.gh - maxWidth, bounds.gf - maxHeight);
			// A new Gd is created from the stored seed on every call instead of being kept between
			// calls. Each node then takes two p() values, scaled by area.H and area.I and offset
			// by area.C and area.X.
			Gd random = new Gd (seed);
			RR nodeCursor = graph.fu ();
			for (; nodeCursor.h; nodeCursor.G ()) {
				Yb location = new Yb (random.p () * area.H + area.C, random.p () * area.I + area.X);
				graph.F (nodeCursor.d, location);
			}
		}
		
		public virtual long W {
			set {
				this.seed = value;
			}
			get {
				return seed;
			}
		}
	}

	public class YYj
	: YYa
	{
		private Yz edgeInfos;
		private Rb nodeInfos;
		private Rz nodeLabelInfos;
		private Rz edgeLabelInfos;
		private Rz nodesById;
		private Rz registeredNodes;
		private Rz registeredEdges;
		private Rz edgesById;
		private RW graph;
		private Rz owners;
		private YYk converter;
		internal static char[] O;
		
		/// <summary>
		/// Node ids, node data and label ids are read from the source graph's yT tables under YYk
		/// keys. The node data table may be absent, giving null data; the edge data table is used
		/// without that check.
		/// </summary>
		internal YYj(RW sourceGraph, YYk owner) {
			this.converter = owner;
			owners = new Rz();
			nodeInfos = bE.H();
			nodeLabelInfos = new Rz();
			nodesById = new Rz();
			registeredNodes = new Rz();
			registeredEdges = new Rz();
			iM sizes = new iM(sourceGraph);
			Yx nodeIds = sourceGraph.yT(YYk.b);
			Yx nodeLabelIds = sourceGraph.yT(YYk.P);
			Yx nodeData = sourceGraph.yT(YYk.y);
			RR nodeCursor = sourceGraph.fu ();
			for (; nodeCursor.h; nodeCursor.G ()) {
				RL node = nodeCursor.d;
				object id = nodeIds.j(node);
				nodesById.U (id, node);
				object data;
				if (nodeData != null) {
					object value;
					value = nodeData.j(node);
					data = value;
				} else {
					data = null;
				}
				sT (node, new YYk.FIV(node, id, sizes.ll(node), data, this));
				Ub[] labels = sourceGraph.yU(node);
				for (int index = 0; index < labels.Length; index++) {
					sT(labels[index], new YYk.FID(labels[index], nodeLabelIds.j(labels[index])));
				}
			}
			sizes.xs ();
			// The edge and edge-label maps are created only here, after the node loop. sT for
			// edges and edge labels silently does nothing while they are null.
			edgeInfos = bE.t();
			this.edgeLabelInfos = new Rz();
			edgesById = new Rz();
			Yx edgeData = sourceGraph.yT(YYk.L);
			Yx edgeIds = sourceGraph.yT(YYk.R);
			Rq edgeCursor = sourceGraph.fp();
			for (; edgeCursor.h; edgeCursor.G ()) {
				Yh edge = edgeCursor.S;
				object id = edgeIds.j(edge);
				edgesById.U(id, edge);
				sT(edge, new YYk.FIq(edge, edgeData.j(edge), (sbyte)0, this));
				jG[] labels = sourceGraph.ya(edge);
				for (int index = 0; index < labels.Length; index++) {
					sT(labels[index], new YYk.FIk(labels[index], edgeIds.j(labels[index])));
				}
			}
		}
		
		/// <summary>
		/// Appends the label to the node's existing label array. It does nothing unless node.w is a
		/// bG; m does the same for edges.
		/// </summary>
		public virtual void X (Ub label, RL node) {
			if (node.w is bG) {
				Ub[] labels = ((bG)node.w).yE(node);
				Ub[] extended = new Ub[labels.Length + 1];
				System.Array.Copy(labels, 0, extended, 0, labels.Length);
				extended[labels.Length] = label;
				((bG)node.w).C(node, extended);
			}
		}
		
		public virtual void m (jG label, Yh edge) {
			if (edge.u is bG) {
				jG[] labels = ((bG)edge.u).yE(edge);
				jG[] extended = new jG[labels.Length + 1];
				System.Array.Copy(labels, 0, extended, 0, labels.Length);
				extended[labels.Length] = label;
				((bG)edge.u).C(edge, extended);
			}
		}
		
		/// <summary>
		/// Rebuilds the label array without every entry that is the same reference as label. The
		/// result reports whether any other label is left, not whether one was removed. For labels
		/// [a, b], removing a leaves [b] and returns true; for [a] it leaves [] and returns false.
		/// </summary>
		public virtual bool Q (Ub label, RL node) {
			bool keptAny = false;
			if (node.w is bG) {
				Ub[] labels = ((bG)node.w).yE(node);
				Yf remaining = new Yf();
				for (int index = 0; index < labels.Length; index++) {
					if (labels[index] != label) {
						remaining.Add (labels[index]);
						keptAny = true;
					}
				}
				Ub[] result = new Ub[remaining.C];
				int position = 0;
				for (Yk cursor = remaining.v(); cursor.h; cursor.G ()) {
					result[position++] = (Ub)cursor.U;
				}
				((bG)node.w).C(node, result);
			}
			return keptAny;
		}
		
		public virtual bool B (jG label, Yh edge) {
			bool keptAny = false;
			if (edge.u is bG) {
				jG[] labels = ((bG)edge.u).yE(edge);
				Yf remaining = new Yf();
				for (int index = 0; index < labels.Length; index++) {
					if (labels[index] != label) {
						remaining.Add (labels[index]);
						keptAny = true;
					}
				}
				jG[] result = new jG[remaining.C];
				int position = 0;
				for (Yk cursor = remaining.v(); cursor.h; cursor.G ()) {
					result[position++] = (jG)cursor.U;
				}
				((bG)edge.u).C(edge, result);
			}
			return keptAny;
		}

		/// <summary>
		/// Records ownerId as the node's owner. When ownerId is not a known node id, this walks up
		/// ownerId's own owner through Y, re-recording at each step. When no further owner exists,
		/// it hands the node to YYk.ta with the node registered under that id. Reaching a known
		/// node id stops the walk with no call. The edge overload mirrors this with edge ids.
		/// </summary>
		internal virtual void sk (RL node, object ownerId) {
			owners.U(node, ownerId);
			if (Cq(ownerId) == null) {
				if (Y(ownerId) == null) {
					RL registered = Cl(ownerId);
					YYk.ta(registered, node);
				}
				else {
					sk(node, Y(ownerId));
				}
			}
		}
		
		internal virtual void sk (Yh edge, object ownerId) {
			this.owners.U(edge, ownerId);
			if (this.CE(ownerId) == null) {
				if (Y(ownerId) == null) {
					Yh registered = this.CC (ownerId);
					YYk.ta(registered, edge);
				}
				else {
					this.sk (edge, Y (ownerId));
				}
			}
		}

		internal virtual object Y (object item) {
			return owners.yv(item);
		}
		
		public virtual RW Graph {
			get {
				return this.graph;
			}
		}
		
		public virtual YYk Converter {
			get {
				return converter;
			}
		}
		
		internal virtual void p (RW target) {
			graph = target;
		}
		
		internal virtual void sf (RL node, object key) {
			registeredNodes.U(key, node);
		}
		
		internal virtual void sf (Yh edge, object key) {
			registeredEdges.U(key, edge);
		}
		
		public virtual RL Cl (object key) {
			return (RL)registeredNodes.yv(key);
		}
		
		public virtual Yh CC (object key) {
			return (Yh)registeredEdges.yv(key);
		}
		
		/// <summary>
		/// Expects qG to have an info object for any non-null node.
		/// </summary>
		internal virtual object Ca (RL node) {
			if (node != null) {
				YYW info = qG(node);
				return info.u;
			}
			return null;
		}
		
		public virtual RL Cq (object id) {
			if (id != null) {
				return (RL)nodesById.yv(id);
			}
			return null;
		}
		
		public virtual Yh CE (object id) {
			if (id != null) {
				return (Yh)edgesById.yv(id);
			}
			return null;
		}
		
		public virtual YYM qE (jG label) {
			if (edgeLabelInfos != null) {
				return (YYM)edgeLabelInfos.yv(label);
			}
			return null;
		}
		
		public virtual YYE qO (Ub label) {
			if (this.nodeLabelInfos != null) {
				return (YYE)this.nodeLabelInfos.yv(label);
			}
			return null;
		}

		internal virtual void sT (Ub label, YYE info) {
			if (nodeLabelInfos != null) {
				nodeLabelInfos.U(label, info);
			}
		}

		internal virtual void sT (jG label, YYM info) {
			if (edgeLabelInfos != null) {
				edgeLabelInfos.U (label, info);
			}
		}

		internal virtual void sT (Yh edge, YYp info) {
			if (edgeInfos != null) {
				edgeInfos.j(edge, info);
			}
		}

		internal virtual void sT (RL node, YYW info) {
			if (this.nodeInfos != null) {
				this.nodeInfos.j(node, info);
			}
		}
		
		public virtual YYW qG (RL node) {
			if (this.nodeInfos != null) {
				return (YYW)this.nodeInfos.j(node);
			}
			return null;
		}
		
		public virtual YYp qh (Yh edge) {
			if (this.edgeInfos != null) {
				return (YYp)this.edgeInfos.j(edge);
			}
			return null;
		}
		
	}

	public class YYG
	: YYn
	{
		public virtual Yh T (YYj context, RL source, RL target, object id, bool forward) {
			// The forward flag picks the direction of the new edge. The original edge for id is
			// then looked up among the source edges and linked to the new one.
			Yh created = forward ? context.p (source, target, id) : context.p (target, source, id);
			Yh original = context.CE(id);
			YYk.t(original, created, context);
			return created;
		}
		
		public virtual Yh W (YYj context, RL source, RL target, object id, object data) {
			// Keys registered through sf are preferred over source edge ids. The new edge's
			// direction matches the original's only when the original's e is target.
			Yh original = context.CC(id);
			if (original == null) {
				original = context.CE(id);
			}
			Yh created = original.e == target ? context.p (source, target, id) : context.p (target, source, id);
			YYk.t(original, created, context);
			return created;
		}
		
		private static readonly Yp sizeKind4 = new Yp(40, 30);
		private static readonly Yp sizeKind3 = new Yp(40, 30);
		private static readonly Yp sizeKind2 = new Yp(40, 30);
		
		/// <summary>
		/// Kinds 2, 3 and 4 share static Yp(40, 30) instances; any other kind gets a new Yp(30, 30)
		/// on each call.
		/// </summary>
		protected virtual Yp H (YYj context, object id, sbyte kind) {
			if (kind == 4) {
				return sizeKind4;
			}
			if (kind == 2) {
				return sizeKind2;
			}
			if (kind == 3) {
				return sizeKind3;
			}
			return new Yp(30, 30);
		}

		/// <summary>
		/// Copies every label of source onto target. A null or empty label array returns before
		/// target is resized.
		/// </summary>
		internal static void l (RL source, RL target, YYj context, bool resize) {
			Ub[] labels = ((RW)source.w).yU(source);
			if (labels == null) {
				return;
			}
			if (labels.Length == 0) {
				return;
			}
			if (resize) {
				double maxWidth = 0;
				double maxHeight = 0;
				for (int index = 0; index < labels.Length; index++) {
					Yd size = labels[index].x;
					maxHeight = System.Math.Max(maxHeight, size.T);
					maxWidth = System.Math.Max(maxWidth, size.U);
				}
				RW targetGraph = (RW)target.w;
				Yp nodeSize = targetGraph.lh(target);
				// Each dimension is raised to at least the largest label size plus 10 from the
				// insets. For example, a largest label U of 50 with a current q of 40 gives
				// max(40, 50 + 5 + 5) = 60.
				targetGraph.P (target, System.Math.Max(nodeSize.q, maxWidth + labelInsets.X + labelInsets.w), System.Math.Max(nodeSize.Y, maxHeight + labelInsets.J + labelInsets.u));
			}
			LU box = ((RW)target.w).yG(target);
			for (int index = 0; index < labels.Length; index++) {
				Ub copy = i (labels[index], target, context);
				RC position = labels[index].y;
				// The position is set to the middle of target's yG box, and copy.t.yn turns it
				// into the value stored in copy.T.
				position.N(box.D + box.G * 0.50, box.i + box.x * 0.50);
				object parameter = copy.t.yn(position, box);
				copy.T = parameter;
			}
		}

		/// <summary>
		/// The copy shares y, T and t with the original label. If the original has an entry in the
		/// context, the copy gets a new FID built from it. The copy is attached through X, so it is
		/// attached only when node.w is a bG.
		/// </summary>
		internal static Ub i (Ub label, RL node, YYj context) {
			hL copy = new hL();
			copy.y = label.y;
			copy.T = label.T;
			copy.t = label.t;
			YYE info = context.qO(label);
			if (info != null) {
				context.sT(copy, new YYk.FID(copy, info));
			}
			context.X (copy, node);
			return copy;
		}
		private static readonly Rn labelInsets = new Rn(5, 5, 5, 5);
	}
}
