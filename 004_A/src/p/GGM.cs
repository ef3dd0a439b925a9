/*
 * Supplies license keys to the component licensing framework. At design time the nested jPL reader
 * reads an Xml license file beside the component's assembly, and the key is saved into the
 * context. At run time the code tries, in order, the key saved for the type, keys saved for
 * assemblies on the call stack, keys saved for every loaded assembly, and finally an Xml manifest
 * resource found in some assembly. Resource documents, including misses stored as null, are cached
 * per assembly in a static dictionary shared by all instances. The jPL reader turns an Xml
 * document's leaf child elements into one pipe-separated key string.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.ComponentModel;

namespace p
{
	/// <summary>
	/// Extracts license keys from license files next to the assembly or from Xml manifest resource files.
	/// </summary>
	public sealed class GGM : LicenseProvider
	{
		#region System.ComponentModel.LicenseProvider implementation

		/// <summary>
		/// Extracts the license key from a license file or an Xml manifest resource file
		/// </summary>
		/// <param name="context">The license context which can be <code>null</code>.</param>
		/// <param name="type">The licensed component.</param>
		/// <param name="instance">the instance.</param>
		/// <param name="allowExceptions">if set to <c>true</c> exceptions are thrown.</param>
		/// <returns>
		/// a <see cref="System.ComponentModel.License"/> instance or <see langword="null"/>.
		/// </returns>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// With a null context nothing is looked up; control drops to the throw-or-null tail.
			if (context != null)
			{
				if (context.UsageMode == LicenseUsageMode.Designtime)
				{
					// extract license key from license file
					string licenseKey = jPL.G(context, type);
					// If no file was found, licenseKey is null, yet a license with a null key is
					// still saved and returned; only a line on standard error reports it.
					GGh license = new GGh(licenseKey);
					license.DesignMode = context.UsageMode == LicenseUsageMode.Designtime;
					context.SetSavedLicenseKey(type, license.LicenseKey);
					if (licenseKey == null)
					{
						Console.Error.WriteLine(GetType().Assembly + ": " + LicenseErrorMessage);
					}
					return license;
				}

				// Runtime path. The first attempt is the key saved for the type without naming an
				// assembly.
				string savedKey = context.GetSavedLicenseKey(type, null);
				if (savedKey != null)
				{
					return new GGh(savedKey);
				}

				try
				{
					// Walks the stack from the innermost frame outward and returns the first key
					// saved against a frame's assembly. Any exception, such as a frame whose
					// method has a null ReflectedType, is swallowed and the next strategy runs.
					StackTrace trace = new StackTrace();
					StackFrame[] stackFrames = trace.GetFrames();
					if (stackFrames != null)
					{
						foreach (StackFrame frame in stackFrames)
						{
							Assembly assembly = frame.GetMethod().ReflectedType.Assembly;
							var licenseKey = context.GetSavedLicenseKey(type, assembly);
							if (licenseKey != null)
							{
								return new GGh(licenseKey);
							}
						}
					}
				}
				catch {}

				try
				{
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					for (int i = 0; i < assemblies.Length; i++)
					{
						var licenseKey = context.GetSavedLicenseKey(type, assemblies[i]);
						if (licenseKey != null)
						{
							return new GGh(licenseKey);
						}
					}
				}
				catch {}

				// Last resort: an embedded Xml license resource, turned into a key string by
				// jPL.j.
				XmlDocument xmlDocument = LocateLicenseDocument(type);
				if (xmlDocument != null)
				{
					return new GGh(jPL.j(xmlDocument));
				}
			}

			// Reached when the context is null or every lookup failed.
			if (allowExceptions)
			{
				throw new LicenseException(type, instance, LicenseErrorMessage);
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Maps each assembly to its license resource document. A null value means the assembly was
		/// already scanned without a match, so it is not scanned again.
		/// </summary>
		private static readonly System.Collections.Generic.IDictionary<Assembly, XmlDocument> LicenseDocuments = new System.Collections.Generic.Dictionary<Assembly, XmlDocument>();

		/// <summary>
		/// Computed once during type initialization and shared by the standard error message and
		/// the LicenseException text.
		/// </summary>
		private static readonly string LicenseErrorMessage = Unscramble("Mn khbdmrd ehkd entmc!");

		//<summary>
		//Shifts letters and digits by one position, wrapping around.
		//</summary>
		private static string Unscramble(string value)
		{
			if (value == null)
			{
				return null;
			}

			// Example: 'a' becomes 'b', 'z' wraps to 'a' because (25 + 1) % 26 = 0, and '9'
			// becomes '0'. Spaces and punctuation pass through unchanged.
			StringBuilder builder = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c >= 'a' && c <= 'z')
				{
					builder.Append((char) ((c - 'a' + 1)%26 + 'a'));
				}
				else if (c >= 'A' && c <= 'Z')
				{
					builder.Append((char) ((c - 'A' + 1)%26 + 'A'));
				}
				else if (c >= '0' && c <= '9')
				{
					builder.Append((char) ((c - '0' + 1)%10 + '0'));
				}
				else
				{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Locate license XML document
		/// </summary>
		private XmlDocument LocateLicenseDocument(Type type)
		{
			// Search order: the type's own assembly, then stack-frame assemblies from the
			// outermost caller inward, then loaded assemblies in reverse order.
			Assembly assembly = type.Assembly;
			XmlDocument result = null;
			// A cached null for the type's assembly leaves result null, so the search goes on
			// without rescanning that assembly.
			if (LicenseDocuments.ContainsKey(assembly))
			{
				if (LicenseDocuments[assembly] != null)
				{
					return LicenseDocuments[assembly];	
				}
			}
			else
			{
				// First visit: the outcome is cached even when it is null.
				result = LoadLicenseDocument(assembly);
				LicenseDocuments[assembly] = result;
			}

			if (result != null)
			{
				return result;
			}

			try
			{
				StackTrace trace = new StackTrace();
				StackFrame[] stackFrames = trace.GetFrames();
				if (stackFrames != null)
				{
					// Runs from the last frame to the first, the opposite direction from the stack
					// walk in GetLicense.
					for (int i = stackFrames.Length - 1; i >= 0; i--)
					{
						Assembly itemAssembly = stackFrames[i].GetMethod().ReflectedType.Assembly;

						// A cached document is returned at once, a cached null skips the assembly,
						// and an unseen assembly is loaded and cached.
						if (LicenseDocuments.ContainsKey(itemAssembly))
						{
							if (LicenseDocuments[itemAssembly] != null)
							{
								return LicenseDocuments[itemAssembly];
							}
						}
						else
						{
							result = LoadLicenseDocument(itemAssembly);
							LicenseDocuments[itemAssembly] = result;
							if (result != null)
							{
								return result;
							}
						}
					}
				}
			}
			catch {}

			try
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = assemblies.Length - 1; i >= 0; i--)
				{
					Assembly itemAssembly = assemblies[i];
						if (LicenseDocuments.ContainsKey(itemAssembly))
						{
							if (LicenseDocuments[itemAssembly] != null)
							{
								return LicenseDocuments[itemAssembly];
							}
						}
						else
						{
							result = LoadLicenseDocument(itemAssembly);
							LicenseDocuments[itemAssembly] = result;
							if (result != null)
							{
								return result;
							}
						}
				}
			}
			catch {}
			return null;
		}

		/// <summary>
		/// Looks for a manifest resource whose name ends with the license file name.
		/// </summary>
		private XmlDocument LoadLicenseDocument(System.Reflection.Assembly assembly)
		{
			string[] manifestResourceNames = assembly.GetManifestResourceNames();
			for (int i = 0; i < manifestResourceNames.Length; i++)
			{
				string manifestResourceName = manifestResourceNames[i];
				// Case-insensitive suffix match against GW.xn. The first matching resource that
				// yields a stream is returned, and later matches are ignored.
				if (manifestResourceName.ToLowerInvariant().EndsWith(GW.xn.ToLowerInvariant()))
				{
					Stream manifestResourceStream = assembly.GetManifestResourceStream(manifestResourceName);
					if (manifestResourceStream != null)
					{
						XmlDocument document = new XmlDocument();
						// With a null resolver, external resources the Xml refers to are not
						// fetched while loading.
						document.XmlResolver = null;
						document.Load(manifestResourceStream);
						return document;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads license keys from license files located next to the assembly of a type.
		/// </summary>
		internal static class jPL
		{
			/// <summary>
			/// The path comes from the context's type resolution service when one is offered, and
			/// otherwise from the module's FullyQualifiedName.
			/// </summary>
			internal static string G(LicenseContext context, Type type)
			{
				string path = null;

				if (context != null)
				{
					ITypeResolutionService typeResolutionSevice = (ITypeResolutionService)context.GetService(typeof (ITypeResolutionService));
					if (typeResolutionSevice != null)
					{
						path = typeResolutionSevice.GetPathOfAssembly(type.Assembly.GetName());
					}
				}
				if (path == null)
				{
					// fall back to the path of the module
					// module path does not need to be absolute
					path = type.Module.FullyQualifiedName;
				}
				// get directory of assembly path of module
				string directoryName = Path.GetDirectoryName(path);
				// A file named GW.xH is preferred; GW.xn is tried only when it is absent. If
				// neither exists, the result is null.
				string licxPath = directoryName + Path.DirectorySeparatorChar + GW.xH;
				if (!File.Exists(licxPath))
				{
					licxPath = directoryName + Path.DirectorySeparatorChar + GW.xn;
				}
				if (File.Exists(licxPath))
				{
					try
					{
						return k(licxPath);
					}
					catch
					{
						return null;
					}
				}
				return null;
			}

			/// <summary>
			/// Returns null on any failure, whether loading the file or the flattening in j throws.
			/// </summary>
			internal static string k(string path)
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(path);
					return j(xmlDocument);
				}
				catch (Exception)
				{

				}
				return null;
			}

			internal static string j(XmlDocument document)
			{
				StringBuilder sb = new StringBuilder(1024);
				// Only direct children of the root are read. Elements that have element children
				// are skipped, and non-element nodes are ignored.
				XmlNodeList nodeList = document.DocumentElement.ChildNodes;
				foreach (XmlNode n in nodeList)
				{
					if (n.NodeType == XmlNodeType.Element)
					{
						if (n.SelectNodes("./*").Count != 0)
						{
							continue;
						}
						sb.Append(n.Name).Append('|');
						// Backslashes are doubled before pipes are escaped, so separators stay
						// unambiguous. Example: element Name with text a|b\c appends
						// Name|a\|b\\c|.
						var key = n.InnerText.Replace("\\", "\\\\").Replace("|", "\\|");
						sb.Append(key).Append("|");
					}
				}
				// Drops the trailing separator. If no leaf element was appended, the length is
				// zero and ToString(0, -1) throws ArgumentOutOfRangeException.
				return sb.ToString(0, sb.Length - 1);
			}
		}
	}
}
