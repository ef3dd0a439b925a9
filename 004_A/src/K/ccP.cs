/*
 * Supplies component licenses through the .NET LicenseProvider mechanism. Outside runtime,
 * GetLicense reads a license file beside the component's assembly, flattens its XML with Lic into
 * a key string, wraps it in ccj and saves the key into the context. At runtime it tries a saved
 * key under no assembly, then under each assembly on the call stack, then under every loaded
 * assembly. Last, it tries an XML resource embedded in an assembly, located by FindLicenseDocument
 * and cached per assembly. When nothing is found it returns null or throws LicenseException,
 * depending on the allowExceptions flag.
 */
using System;
using System.Collections;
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
	public sealed class ccP : LicenseProvider
	{
		private static readonly IDictionary<Assembly, XmlDocument> DocumentCache = new Dictionary<Assembly, XmlDocument>();
		private static readonly string MissingLicenseMessage = Decode("Mn khbdmrd ehkd entmc!");

		public override License GetLicense(LicenseContext a, Type b, object c, bool d)
		{
			if (a != null)
			{
				if (a.UsageMode != LicenseUsageMode.Runtime)
				{
					string key = Lic.w(a, b);
					ccj license = new ccj(key);
					license.a(a.UsageMode == LicenseUsageMode.Designtime);
					a.SetSavedLicenseKey(b, license.LicenseKey);
					// A missing key does not stop the call: the license is still saved and
					// returned, and only a message goes to standard error.
					if (key == null)
					{
						Console.Error.WriteLine(string.Concat(GetType().Assembly, ": ", MissingLicenseMessage));
					}
					return license;
				}
				string text = a.GetSavedLicenseKey(b, null);
				if (text != null)
				{
					return new ccj(text);
				}
				// Frames are walked from the innermost call outward; any exception, such as a
				// frame whose method or declaring type is null, ends this search and moves on to
				// the loaded assemblies.
				try
				{
					StackTrace stackTrace = new StackTrace();
					StackFrame[] frames = stackTrace.GetFrames();
					if (frames != null)
					{
						for (int num = 0; num < frames.Length; num++)
						{
							StackFrame stackFrame = frames[num];
							Assembly assembly = stackFrame.GetMethod().DeclaringType.Assembly;
							text = a.GetSavedLicenseKey(b, assembly);
							if (text != null)
							{
								return new ccj(text);
							}
						}
					}
				}
				catch (Exception)
				{
				}
				try
				{
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					for (int i = 0; i < assemblies.Length; i++)
					{
						Assembly assembly2 = assemblies[i];
						string savedLicenseKey = a.GetSavedLicenseKey(b, assembly2);
						if (savedLicenseKey != null)
						{
							return new ccj(savedLicenseKey);
						}
					}
				}
				catch (Exception)
				{
				}
				XmlDocument xmlDocument = FindLicenseDocument(b);
				if (xmlDocument != null)
				{
					return new ccj(Lic.w(xmlDocument));
				}
			}
			// Also reached when the context is null; with allowExceptions false the result is null
			// instead of an exception.
			if (!d)
			{
				return null;
			}
			throw new LicenseException(b, c, MissingLicenseMessage);
		}

		/// <summary>
		/// Shifts each ASCII digit and letter one step forward, wrapping 9 to 0, Z to A and z to a,
		/// and keeps every other character, so "Az9" becomes "Ba0"; null gives null.
		/// </summary>
		private static string Decode(string a)
		{
			if (a == null)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder(a.Length);
			string text = a;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '9')
				{
					stringBuilder.Append('0');
				}
				else if (c >= '0' && c < '9')
				{
					stringBuilder.Append((char)(c + 1));
				}
				else if (c == 'Z')
				{
					stringBuilder.Append('A');
				}
				else if (c == 'z')
				{
					stringBuilder.Append('a');
				}
				else if (c >= 'A' && c < 'Z')
				{
					stringBuilder.Append((char)(c + 1));
				}
				else if (c >= 'a' && c < 'z')
				{
					stringBuilder.Append((char)(c + 1));
				}
				else
				{
					stringBuilder.Append(c);
				}
			}
			return stringBuilder.ToString();
		}

		private XmlDocument FindLicenseDocument(Type a)
		{
			Assembly assembly = a.Assembly;
			XmlDocument val = null;
			// The cache also stores null for assemblies without a license resource, so each is
			// scanned once; a cached null for the type's own assembly lets the search go on to the
			// stack and the loaded assemblies.
			if (DocumentCache.ContainsKey(assembly))
			{
				if (DocumentCache[assembly] != null)
				{
					return DocumentCache[assembly];
				}
			}
			else
			{
				val = LoadLicenseDocument(assembly);
				DocumentCache[assembly] = val;
			}
			if (val != null)
			{
				return val;
			}
			try
			{
				StackTrace stackTrace = new StackTrace();
				StackFrame[] frames = stackTrace.GetFrames();
				if (frames != null)
				{
					// Unlike GetLicense, this walks frames from the outermost caller inward and
					// loaded assemblies from last to first.
					for (int num = frames.Length - 1; num >= 0; num--)
					{
						Assembly assembly2 = frames[num].GetMethod().DeclaringType.Assembly;
						if (DocumentCache.ContainsKey(assembly2))
						{
							if (DocumentCache[assembly2] != null)
							{
								return DocumentCache[assembly2];
							}
						}
						else
						{
							val = LoadLicenseDocument(assembly2);
							DocumentCache[assembly2] = val;
							if (val != null)
							{
								return val;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			try
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int num2 = assemblies.Length - 1; num2 >= 0; num2--)
				{
					Assembly assembly3 = assemblies[num2];
					if (!DocumentCache.ContainsKey(assembly3))
					{
						val = LoadLicenseDocument(assembly3);
						DocumentCache[assembly3] = val;
						if (val != null)
						{
							return val;
						}
					}
					else if (DocumentCache[assembly3] != null)
					{
						return DocumentCache[assembly3];
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		private XmlDocument LoadLicenseDocument(Assembly a)
		{
			string[] manifestResourceNames = a.GetManifestResourceNames();
			string[] array = manifestResourceNames;
			// The first resource whose name ends with Ny.rE, ignoring case, is parsed; a null
			// stream moves on to the next match.
			foreach (string name in array)
			{
				if (!name.EndsWith(Ny.rE, StringComparison.InvariantCultureIgnoreCase))
				{
					continue;
				}
				Stream manifestResourceStream = a.GetManifestResourceStream(name);
				if (manifestResourceStream != null)
				{
					XmlDocument xmlDocument = new XmlDocument();
					// With no resolver, external entities and DTDs are not fetched while loading.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(manifestResourceStream);
					return xmlDocument;
				}
			}
			return null;
		}

		internal static class Lic
		{
			/// <summary>
			/// Finds the assembly path through the design-time type resolution service when
			/// present, else the module path, and tries Ny.rj and then Ny.rE in that directory; a
			/// missing file or a parse failure gives null.
			/// </summary>
			internal static string w(LicenseContext a, Type b)
			{
				string text = null;
				if (a != null)
				{
					ITypeResolutionService typeResolutionService = (ITypeResolutionService)a.GetService(typeof(ITypeResolutionService));
					if (typeResolutionService != null)
					{
						text = typeResolutionService.GetPathOfAssembly(b.Assembly.GetName());
					}
				}
				if (text == null)
				{
					text = b.Module.FullyQualifiedName;
				}
				string directoryName = Path.GetDirectoryName(text);
				string text2 = directoryName + Path.DirectorySeparatorChar + Ny.rj;
				if (!File.Exists(text2))
				{
					text2 = directoryName + Path.DirectorySeparatorChar + Ny.rE;
				}
				if (!File.Exists(text2))
				{
					return null;
				}
				try
				{
					return R(text2);
				}
				catch
				{
					return null;
				}
			}

			internal static string R(string a)
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.XmlResolver = null;
					xmlDocument.Load(a);
					return w(xmlDocument);
				}
				catch (Exception)
				{
					return null;
				}
			}

			/// <summary>
			/// Flattens the root's leaf child elements into name|value pairs, escaping backslash
			/// and pipe in values, so &lt;a&gt;x|y&lt;/a&gt;&lt;b&gt;1&lt;/b&gt; gives
			/// "a|x\|y|b|1"; non-elements and elements with children are skipped.
			/// </summary>
			internal static string w(XmlDocument a)
			{
				StringBuilder stringBuilder = new StringBuilder(1024);
				IEnumerator enumerator = a.DocumentElement.ChildNodes.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode xmlNode = (XmlNode)enumerator.Current;
						if (xmlNode.NodeType != XmlNodeType.Element)
						{
							continue;
						}
						if (xmlNode.SelectNodes("./*").Count != 0)
						{
							continue;
						}
						stringBuilder.Append(xmlNode.Name).Append('|');
						string value = xmlNode.InnerXml.Replace("\\", "\\\\").Replace("|", "\\|");
						stringBuilder.Append(value).Append("|");
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				// Drops the trailing pipe; with no leaf elements the builder is empty and
				// ToString(0, -1) throws ArgumentOutOfRangeException, which R catches but the call
				// in GetLicense does not.
				return stringBuilder.ToString(0, stringBuilder.Length - 1);
			}
		}
	}
}
