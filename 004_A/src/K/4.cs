using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace k
{

	#region source

	/// <summary>
	/// Provides license information for applications containing the library's assemblies.
	/// </summary>
	/// <remarks>
	/// Provides license information for applications containing the library's assemblies.
	/// </remarks>
	/// <exclude></exclude>
	public sealed class cWd:LicenseProvider
	{
		/// <summary>
		/// Gets a license for the instance described by the given context.
		/// </summary>
		/// <remarks>
		/// If the method is called in design mode, no exception is thrown for invalid licenses.
		/// </remarks>
		/// <returns>
		/// A System.ComponentModel.License representing the license,
		/// or null if no license could be found.
		/// </returns>
		/// <param name="context">
		/// A System.ComponentModel.LicenseContext that specifies where you can use the
		/// licensed object.
		/// </param>
		/// <param name="type">
		/// A System.Type that represents the component requesting the license.
		/// </param>
		/// <param name="instance">An object requesting the license.</param>
		/// <param name="allowExceptions">
		/// true if a System.ComponentModel.LicenseException should be thrown when
		/// the component cannot be granted a license; otherwise, false.
		/// </param>
		/// <exception cref="LicenseException">no valid license could be found and allowExceptions is true.</exception>
		public override License GetLicense(LicenseContext context, Type type, Object instance,
		                                   bool allowExceptions)
		{
			if(context != null)
			{
				// in a designer scenario we are looking for the .lic file on disk
				if(context.UsageMode != LicenseUsageMode.Runtime)
				{
					string del2 = DFm.R(context, type);
					// The flag is true only for Designtime usage; other non-runtime modes leave it
					// false.
					cWj lic = new cWj(del2) {a = context.UsageMode == LicenseUsageMode.Designtime};
					// The key is saved even when no license file was read, so a null key is stored
					// for the type in that case.
					context.SetSavedLicenseKey(type, lic.LicenseKey);
					// A missing or unreadable file is only reported on the error stream, and a
					// license is still returned, so the designer never throws here.
					if(del2 == null)
					{
						Console.Error.WriteLine(string.Concat(GetType().Assembly, ": ", licenseErrorMessage));
					}
					return lic;
				}

				// in the case we have a saved license key - use it
				string key;
				// A key saved without an assembly is checked before the stack and loaded-assembly
				// scans.
				if((key = context.GetSavedLicenseKey(type, null)) != null)
				{
					return new cWj(key);
				}

				// look for a key saved for one of the assemblies on the call stack
				try
				{
					// Any exception during the walk, such as a frame whose method has no declaring
					// type, ends the whole walk and falls through to the loaded-assembly scan.
					StackTrace stackTrace = new StackTrace();
					StackFrame[] frames = stackTrace.GetFrames();
					if(frames != null)
					{
						for(int i = 0; i < frames.Length; i++)
						{
							Assembly assembly = frames[i].GetMethod().DeclaringType.Assembly;
							if((key = context.GetSavedLicenseKey(type, assembly)) != null)
							{
								return new cWj(key);
							}
						}
					}
				}
				catch(Exception)
				{
				}

				// look for a key saved for one of the loaded assemblies
				try
				{
					// Loaded assemblies are tried in load order, and the first assembly with a
					// saved key wins.
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					for(int i = 0; i < assemblies.Length; i++)
					{
						if((key = context.GetSavedLicenseKey(type, assemblies[i])) != null)
						{
							return new cWj(key);
						}
					}
				}
				catch(Exception)
				{
				}

				// finally use license data embedded in an assembly
				XmlDocument doc = FindLicenseDocument(type);
				if(doc != null)
				{
					return new cWj(DFm.W(doc));
				}
			}

			// This is reached when the context is null or every lookup failed.
			if(allowExceptions)
				throw new LicenseException(type, instance, licenseErrorMessage);

			return null;
		}

		/// <summary>
		/// Moves each ASCII digit and letter forward by one, wrapping within its range ('3' becomes
		/// '4', '9' becomes '0', 'a' becomes 'b', 'Z' becomes 'A'); all other characters are kept
		/// unchanged.
		/// </summary>
		private static string Shift(string text)
		{
			if(text == null) return null;
			var result = new StringBuilder(text.Length);
			foreach(var c in text)
			{
				if(c == '9')
				{ result.Append('0'); }
				else if(c >= '0' && c < '9')
				{ result.Append((char)(c + 1)); }
				else if(c == 'Z')
				{ result.Append('A'); }
				else if(c == 'z')
				{ result.Append('a'); }
				else if(c >= 'A' && c < 'Z')
				{ result.Append((char)(c + 1)); }
				else if(c >= 'a' && c < 'z')
				{ result.Append((char)(c + 1)); }
				else { result.Append(c); }
			}
			return result.ToString();
		}

		/// <summary>
		/// The message is stored in shifted form and restored once by Shift when the class is
		/// initialized.
		/// </summary>
		private static readonly string licenseErrorMessage = Shift("Mn khbdmrd ehkd entmc!");

		/// <summary>
		/// Looks for license data embedded as a resource in the assembly of the given type, in the assemblies on the
		/// call stack or in the loaded assemblies. The results are cached per assembly.
		/// </summary>
		private XmlDocument FindLicenseDocument(Type type)
		{
			Assembly typeAssembly = type.Assembly;
			XmlDocument doc = null;
			// A cached null means the type's assembly has no license resource, so the search
			// continues on the stack and in the loaded assemblies.
			if(documentCache.ContainsKey(typeAssembly))
			{
				if(documentCache[typeAssembly] != null)
				{
					return documentCache[typeAssembly];
				}
			}
			else
			{
				doc = LoadLicenseResource(typeAssembly);
				// Null results are cached too, so assemblies without the resource are not scanned
				// again.
				documentCache[typeAssembly] = doc;
			}

			if(doc != null)
			{
				return doc;
			}

			try
			{
				// Frames are walked from the last index to the first, so the outermost caller's
				// assembly is tried first; an exception ends only this scan.
				StackTrace stackTrace = new StackTrace();
				StackFrame[] frames = stackTrace.GetFrames();
				if(frames != null)
					for(int i = frames.Length - 1; i >= 0; i--)
					{
						StackFrame frame = frames[i];
						Assembly assembly = frame.GetMethod().DeclaringType.Assembly;
						// An assembly that is cached as null is skipped without being reloaded.
						if(!documentCache.ContainsKey(assembly))
						{
							XmlDocument del2 = LoadLicenseResource(assembly);
							documentCache[assembly] = del2;
							if(del2 != null)
							{
								return del2;
							}
						}
						else if(documentCache[assembly] != null)
							return documentCache[assembly];
					}
			}
			catch(Exception)
			{
			}

			try
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				// Loaded assemblies are tried in reverse order, so the most recently listed ones
				// come first.
				for(int i = assemblies.Length - 1; i >= 0; i--)
				{
					Assembly assembly = assemblies[i];
					if(!documentCache.ContainsKey(assembly))
					{
						XmlDocument del2 = LoadLicenseResource(assembly);
						documentCache[assembly] = del2;
						if(del2 != null)
						{
							return del2;
						}
					}
					else if(documentCache[assembly] != null)
						return documentCache[assembly];
				}
			}
			catch(Exception)
			{
			}

			return null;
		}

		private XmlDocument LoadLicenseResource(Assembly assembly)
		{
			foreach(string name in assembly.GetManifestResourceNames())
			{
				// The first resource whose name ends with cH.oF, ignoring case, is used; any other
				// matching resources are ignored.
				if(name.EndsWith(cH.oF, StringComparison.OrdinalIgnoreCase))
				{
					Stream resource = assembly.GetManifestResourceStream(name);
					if(resource != null)
					{
						XmlDocument doc = new XmlDocument();
						// With no resolver, external entities and DTDs referenced by the license
						// XML are not fetched.
						doc.XmlResolver = null;
						// A malformed resource throws here; FindLicenseDocument's catch blocks
						// absorb this only inside the stack and assembly scans.
						doc.Load(resource);
						return doc;
					}
				}
			}

			return null;
		}

		private static readonly IDictionary<Assembly, XmlDocument> documentCache =
			new Dictionary<Assembly, XmlDocument>();

		/// <summary>
		/// Reads license files and turns license documents into license key strings.
		/// </summary>
		internal static class DFm
		{
			/// <summary>
			/// Tries to read the license file that is expected next to the assembly of the given type.
			/// </summary>
			internal static string R(LicenseContext context, Type type)
			{
				string licPath = null;

				if(context != null)
				{
					// try to locate the license file next to the assembly known to the TypeResolutionService
					ITypeResolutionService trs = (ITypeResolutionService)context.GetService
						(typeof(ITypeResolutionService));
					if(trs != null)
					{
						licPath = trs.GetPathOfAssembly(type.Assembly.GetName());
					}
				}

				// if that fails, check the path of the control assembly
				if(licPath == null)
				{
					// This is the fallback when there is no context, no resolution service, or no
					// known path.
					licPath = type.Module.FullyQualifiedName;
				}

				string licDirectory = System.IO.Path.GetDirectoryName(licPath);
				// The cH.oW file name takes precedence, and cH.oF is tried only if that file does
				// not exist.
				string fullPath = licDirectory + System.IO.Path.DirectorySeparatorChar + cH.oW;
				if(!File.Exists(fullPath))
				{
					fullPath = licDirectory + System.IO.Path.DirectorySeparatorChar + cH.oF;
				}

				if(File.Exists(fullPath))
				{
					try
					{
						return H(fullPath);
					}
					catch
					{
						// Read errors yield null, so the designer path in GetLicense reports the
						// failure instead of throwing.
						return null;
					}
				}
				return null;
			}

			/// <summary>
			/// Reads the license file at the given path and converts it to a license string.
			/// </summary>
			internal static string H(string licensePath)
			{
				try
				{
					XmlDocument document = new XmlDocument();
					// External entities are not resolved while the file is loaded.
					document.XmlResolver = null;
					document.Load(licensePath);
					return W(document);
				}
				catch(Exception)
				{
					return null;
				}
			}


			/// <summary>
			/// Converts an XML document of license information into a license key string.
			/// </summary>
			internal static string W(XmlDocument data)
			{
				StringBuilder keyStr = new StringBuilder(1024);
				// Only direct child elements of the root are read, in document order.
				foreach(XmlNode node in data.DocumentElement.ChildNodes)
				{
					if(node.NodeType != XmlNodeType.Element)
						continue;

					// elements with child elements carry no value of their own
					if(node.SelectNodes("./*").Count != 0)
						continue;

					// Append the element name and its value
					keyStr.Append(node.Name).Append("|");

					// escape each of these values so that no stray "|" appear
					var escapedValue =
						node.InnerText.Replace("\\", "\\\\").Replace("|", "\\|");
					keyStr.Append(escapedValue).Append("|");
				}
				// This drops the trailing separator. For example, <a>x</a><b>1</b> gives
				// "a|x|b|1".
				return keyStr.ToString(0, keyStr.Length - 1);
			}
		}


	}
	#endregion

	#region source


	/// <summary>
	/// License that carries the license key to be saved for the licensed component.
	/// </summary>
	internal sealed class cWj:License
	{
		private string key;
		private bool designTime;

		internal cWj(string key)
		{
			this.key = key;
		}

		public override void Dispose()
		{
			// After Dispose, LicenseKey and ToString return null.
			key = null;
		}

		public override string LicenseKey
		{
			get { return key; }
		}

		internal bool a
		{
			get { return designTime; }
			set { designTime = value; }
		}

		public override string ToString()
		{
			return key;
		}
	}
	#endregion

	#region source

	/// <summary>
	/// Places the nodes of a graph at positions drawn from a seeded generator inside a given area.
	/// </summary>
	/// <remarks>
	/// Places the nodes of a graph at positions drawn from a seeded generator inside a given area.
	/// </remarks>
	public class cWK:gl
	{
		private long seed;

		/// <summary>
		/// Gets or sets the area in which the nodes are placed.
		/// </summary>
		/// <exclude></exclude>
		/// <returns>the value.</returns>
		public virtual Xi h
		{
			get { return bvw; }
			set { bvw = value; }
		}

		/// <exclude></exclude>
		public override bool XG(Xa b)
		{
			// The layouter accepts every graph.
			return true;
		}

		/// <exclude></exclude>
		public override void XD(Xa b)
		{
			FS.g(b);
			double width = 0;
			double height = 0;
			// This first pass finds the largest node width and height over all nodes.
			HN enumerator = b.Hg();
			while(enumerator.j)
			{
				width = Math.Max(width, b.t(enumerator.W));
				height = Math.Max(height, b.e(enumerator.W));
				enumerator.G();
			}

			cO rec = new cO.DK();
			// The area is moved inward by half the largest node size and shrunk by the full size,
			// so that nodes with centers inside it stay within the area. For example, an area from
			// x 0 with width 100 and widest node 20 keeps centers between 10 and 90. If nodes are
			// larger than the area, the resulting size is negative.
			rec.U(bvw.fq + width / 2.0d, bvw.s + height / 2.0d, bvw.fr - width, bvw.B - height);
			// A new generator is created from the same seed on every call, so the same graph and
			// node order always give the same positions.
			tp obj = new tp(seed);
			enumerator = b.Hg();
			while(enumerator.j)
			{
				// Two draws are taken per node, first for x and then for y, and each is scaled
				// into the shrunk area.
				cF pt = new cF(obj.W() * rec.o + rec.t, obj.W() * rec.r + rec.n);
				b.i(enumerator.W, pt);
				enumerator.G();
			}
		}

		/// <summary>
		/// Gets or sets the seed of the position generator.
		/// </summary>
		/// <exclude></exclude>
		public virtual long f
		{
			get { return seed; }
			set { seed = value; }
		}
	}
	#endregion

	#region source

	/// <summary>
	/// Keeps the mapping between the elements of an input graph and their originals and copies,
	/// together with the data attached to nodes, edges and labels.
	/// </summary>
	public class cWN:cWQ
	{
		/// <exclude></exclude>
		/// <param name="parentGraph"></param>
		/// <param name="algorithm"></param>
		internal cWN(Xa parentGraph, cWg algorithm)
		{
			owner = algorithm;
			originals = new Xj();
			nodeTags = XO.i();
			// The tag tables must exist before the loops, because Sh silently does nothing while a
			// table is null.
			nodeLabelTags = new Xj();
			nodesByOriginal = new Xj();
			nodeCopies = new Xj();
			edgeCopies = new Xj();
			ya helper = new ya(parentGraph);

			HV originalProvider = parentGraph.Nc(cWg.A);
			HV nodeLabelProvider = parentGraph.Nc(cWg.b);
			// Node data is optional; every other provider here is used without a null check.
			HV nodeDataProvider = parentGraph.Nc(cWg.bwc);

			HN ieN = parentGraph.Hg();
			while(ieN.j)
			{
				Hg nodeAction = ieN.W;
				object original = originalProvider.F(nodeAction);
				// A later node with the same original replaces the earlier mapping.
				nodesByOriginal.P(original, nodeAction);
				object nodeData = nodeDataProvider == null ? null : nodeDataProvider.F(nodeAction);
				Sh(nodeAction, new cWg.DFL(nodeAction, original, helper.k(nodeAction), nodeData, this));
				iX[] labels = parentGraph.Nh(nodeAction);
				for(int i = 0; i < labels.Length; i++)
				{
					Sh(labels[i], new cWg.DFA(labels[i], nodeLabelProvider.F(labels[i])));
				}

				ieN.G();
			}

			// This runs once all nodes are registered and before the edges are processed.
			helper.d();
			edgeTags = XO.C();
			edgeLabelTags = new Xj();
			edgesByOriginal = new Xj();
			HV edgeDataProvider = parentGraph.Nc(cWg.S);
			HV edgeOriginalProvider = parentGraph.Nc(cWg.G);

			HK ieE = parentGraph.Hq();
			while(ieE.j)
			{
				Hd edgeAction = ieE.Q;
				object original = edgeOriginalProvider.F(edgeAction);
				edgesByOriginal.P(original, edgeAction);
				Sh(edgeAction, new cWg.DFt(edgeAction, edgeDataProvider.F(edgeAction), 0, this));
				Kz[] labels = parentGraph.NT(edgeAction);
				for(int i = 0; i < labels.Length; i++)
				{
					Sh(labels[i], new cWg.DFC(labels[i], edgeOriginalProvider.F(labels[i])));
				}

				ieE.G();
			}
		}

		/// <summary>
		/// Adds the given label to the labels of the given node.
		/// </summary>
		public virtual void u(iX label, Hg nodeCpy)
		{
			// Labels are changed only for graphs of type XS; for any other graph this does
			// nothing.
			if(nodeCpy.V is XS)
			{
				iX[] oldLabelArray = ((XS)nodeCpy.V).Nr(nodeCpy);
				// The label array is replaced by a copy with the new label appended at the end,
				// and existing labels keep their order.
				iX[] newLabelArray = new iX[oldLabelArray.Length + 1];
				Array.Copy(oldLabelArray, 0, newLabelArray, 0, oldLabelArray.Length);
				newLabelArray[oldLabelArray.Length] = label;
				((XS)nodeCpy.V).M(nodeCpy, newLabelArray);
			}
		}

		/// <summary>
		/// Removes the given label from the labels of the given node.
		/// </summary>
		public virtual bool g(iX label, Hg node)
		{
			bool changed = false;
			if(node.V is XS)
			{
				iX[] labelArray = ((XS)node.V).Nr(node);
				cN remaining = new cN();
				for(int i = 0; i < labelArray.Length; i++)
				{
					// Every entry equal to the label is dropped, and the remaining labels keep
					// their order.
					if(Equals(labelArray[i], label))
					{
						changed = true;
						continue;
					}

					remaining.Add(labelArray[i]);
				}

				iX[] newLabelArray = new iX[remaining.j];
				int j = 0;
				cQ cursor = remaining.y();
				while(cursor.j)
				{
					newLabelArray[j] = (iX)cursor.g;
					cursor.G();
					j++;
				}

				((XS)node.V).M(node, newLabelArray);
			}

			return changed;
		}

		/// <exclude></exclude>
		internal virtual void SD(Hg a, object b)
		{
			// The mapping is recorded first, then the chain of registered originals is followed
			// until one has no node in this graph, and the node registered for that element is
			// passed to cWg.MJ.
			originals.P(a, b);
			if(Y(b) == null)
			{
				if(Q(b) == null)
				{
					Hg copy = m(b);
					cWg.MJ(copy, a);
				}
				else
					SD(a, Q(b));
			}
		}

		/// <exclude></exclude>
		internal virtual void SD(Hd a, object b)
		{
			// This is the edge counterpart of the node SD above, using the edge tables.
			originals.P(a, b);
			if(n(b) == null)
			{
				if(Q(b) == null)
				{
					Hd copy = W(b);
					cWg.MJ(copy, a);
				}
				else
					SD(a, Q(b));
			}
		}

		/// <summary>
		/// Lookup for the element registered for the given element.
		/// </summary>
		internal virtual object Q(object a)
		{
			return originals.NA(a);
		}

		/// <summary>
		/// Gets the graph set for this instance.
		/// </summary>
		public virtual Xa h
		{
			get { return graph; }
		}

		/// <summary>
		/// Gets the algorithm this instance belongs to.
		/// </summary>
		public virtual cWg Algorithm
		{
			get { return owner; }
		}

		internal virtual void v(Xa a)
		{
			graph = a;
		}

		internal virtual void Sb(Hg a, object b)
		{
			nodeCopies.P(b, a);
		}

		internal virtual void Sb(Hd a, object b)
		{
			edgeCopies.P(b, a);
		}

		/// <summary>
		/// Lookup for the node registered for the given object.
		/// </summary>
		public virtual Hg m(object a)
		{
			return (Hg)nodeCopies.NA(a);
		}

		/// <summary>
		/// Lookup for the edge registered for the given object.
		/// </summary>
		public virtual Hd W(object a)
		{
			return (Hd)edgeCopies.NA(a);
		}

		/// <summary>
		/// Gets the node subtag object for a given node of the local layout graph.
		/// </summary>
		internal virtual object u(Hg localNode)
		{
			// A null node gives null, but an unregistered node makes rD return null and the member
			// access fail.
			return localNode == null ? null : rD(localNode).r;
		}

		/// <summary>
		/// Lookup for the node of the graph that belongs to the given original node.
		/// </summary>
		public virtual Hg Y(object a)
		{
			// A null original maps to null instead of being looked up.
			return a == null ? null : (Hg)nodesByOriginal.NA(a);
		}

		/// <summary>
		/// Lookup for the edge of the graph that belongs to the given original edge.
		/// </summary>
		public virtual Hd n(object a)
		{
			return a == null ? null : (Hd)edgesByOriginal.NA(a);
		}

		public virtual cWB rr(Kz a)
		{
			if(edgeLabelTags != null)
			{
				return (cWB)edgeLabelTags.NA(a);
			}

			return null;
		}

		public virtual cWU rG(iX a)
		{
			if(nodeLabelTags != null)
			{
				return (cWU)nodeLabelTags.NA(a);
			}

			return null;
		}

		internal virtual void Sh(iX a, cWU b)
		{
			if(nodeLabelTags != null)
			{
				nodeLabelTags.P(a, b);
			}
		}

		internal virtual void Sh(Kz a, cWB b)
		{
			if(edgeLabelTags != null)
			{
				edgeLabelTags.P(a, b);
			}
		}

		internal virtual void Sh(Hd a, cWM b)
		{
			if(edgeTags != null)
			{
				edgeTags.D(a, b);
			}
		}

		internal virtual void Sh(Hg a, cWz b)
		{
			if(nodeTags != null)
			{
				nodeTags.D(a, b);
			}
		}

		/// <summary>
		/// Gets the node additional tag object for a given node of the local layout graph
		/// </summary>
		public virtual cWz rD(Hg a)
		{
			if(nodeTags != null)
			{
				return (cWz)nodeTags.F(a);
			}

			return null;
		}

		public virtual cWM rb(Hd a)
		{
			if(edgeTags != null)
			{
				return (cWM)edgeTags.F(a);
			}

			return null;
		}

		private Hj edgeTags;
		private He nodeTags;
		private Xj nodeLabelTags;
		private Xj edgeLabelTags;
		private Xj nodesByOriginal;
		private Xj nodeCopies;
		private Xj edgeCopies;
		private Xj edgesByOriginal;
		private Xa graph;
		private Xj originals;
		private cWg owner;
	}
	#endregion

	#region source

	/// <summary>
	/// Helper that creates edges between node copies and copies node labels onto other nodes.
	/// </summary>
	/// <exclude></exclude>
	public class cWe:cWt
	{
		/// <summary>
		/// Creates an edge between the given nodes in the direction given by <paramref name="j"/> and
		/// transfers the data of the edge registered for the given original to it.
		/// </summary>
		public virtual Hd b(cWN a, Hg c, Hg e, object i, bool j)
		{
			// If j is true the edge runs from c to e; otherwise it runs from e to c.
			Hd tempEdge =
				(j
					? a.s
					 (c, e, i)
					: a.s
					 (e, c, i));
			Hd repEdge = a.n(i);
			cWg.s(repEdge, tempEdge, a);

			return tempEdge;
		}

		/// <summary>
		/// Creates an edge between the given nodes in the direction of the registered edge for the given original and
		/// transfers that edge's data to it.
		/// </summary>
		public virtual Hd h(cWN a, Hg c, Hg e, object i, object j)
		{
			// A registered copy is preferred, and the edge for the original is used only when no
			// copy exists.
			Hd localEdge = a.W(i);
			if(localEdge == null)
			{
				localEdge = a.n(i);
			}

			// The new edge keeps the direction of the registered edge relative to e.
			Hd tempEdge = ((localEdge.u == e) ? a.s(c, e, i) : a.s(e, c, i));
			cWg.s(localEdge, tempEdge, a);

			return tempEdge;
		}

		protected virtual Hi L(cWN a, object c, sbyte e)
		{
			switch(e)
			{
				// Codes 4, 3 and 2 select the named minimum half sizes; any other code gets 30 by
				// 30.
				case 4:
					return MinNodeHalf;
				case 3:
					return MinSmallNodeHalf;
				case 2:
					return MinGroupNodeHalf;
			}

			return new Hi(30, 30);
		}


		private static readonly Hi MinSmallNodeHalf = new Hi(40, 30);
		private static readonly Hi MinNodeHalf = new Hi(40, 30);
		private static readonly Hi MinGroupNodeHalf = new Hi(40, 30);
		private static readonly HM MinPatternSize = new HM(5, 5, 5, 5);

		/// <summary>
		/// Copies the labels of one node to another node and centers them on it. If <paramref name="i"/> is true,
		/// the target node is enlarged first so that it can hold the largest label.
		/// </summary>
		/// <exclude></exclude>
		internal static void d(Hg a, Hg c, cWN e, bool i)
		{
			iX[] nodeLabels = ((Xa)a.V).Nh(a);
			if(nodeLabels == null || nodeLabels.Length == 0)
			{
				// Without labels the target node is not enlarged either.
				return;
			}

			if(i)
			{
				double width = 0d;
				double height = 0d;
				foreach(iX label in nodeLabels)
				{
					Hi size = (Hi)label.n;
					height = Math.Max(height, size.u);
					width = Math.Max(width, size.N);
				}

				Xa graph = (Xa)c.V;
				Hi nodeSize = graph.p(c);
				// The target is only grown, never shrunk, by the largest label plus the padding on
				// both sides. For example, a 50 by 10 label with padding 5 gives at least 60 by
				// 20.
				graph.e(c, Math.Max(nodeSize.h, width + MinPatternSize.s + MinPatternSize.W),
				        Math.Max(nodeSize.S, height + MinPatternSize.y + MinPatternSize.Q));
			}

			FF layout = ((Xa)c.V).ND(c);
			foreach(iX label in nodeLabels)
			{
				iX copy = m(label, c, e);
				Hp pt = label.M;
				// The point is moved to the center of the target's layout before it is converted
				// to a label parameter.
				pt.s(layout.j + layout.P * 0.5, layout.h + layout.p * 0.5);
				object parameter = copy.N.NM(pt, layout);
				copy.S = parameter;
			}
		}

		/// <summary>
		/// A simple function that clones a given label and adds it to a certain node.
		/// </summary>
		internal static iX m(iX a, Hg c, cWN e)
		{
			Br returnThis = new Br();
			((BO)returnThis).M = a.M;
			returnThis.S = a.S;
			returnThis.N = a.N;
			cWU cwuTag = e.rG(a);
			// The tag is copied only when the source label has one.
			if(cwuTag != null)
			{
				e.Sh((iX)returnThis, new cWg.DFA(returnThis, cwuTag));
			}

			// The clone is added only if the node's graph is of type XS, as u requires.
			e.u(returnThis, c);
			return returnThis;
		}

		public cWe()
		{
		}
	}
	#endregion
}
