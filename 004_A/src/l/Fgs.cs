/*
 * Supplies component licenses whose keys come from XML. Outside runtime mode, GetLicense reads a
 * key from a file beside the type's assembly, saves it in the context and returns it, writing a
 * message when none is found. At runtime it first reuses saved keys, checked for the type alone,
 * then for each stack frame's assembly, then for each loaded assembly. Failing those, it reads the
 * key from an XML resource embedded in an assembly. TKI turns an XML document into the key string,
 * and Fgz carries it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace l
{
	//
	// Dynamically validates jalsaTro licenses
	// 
	public sealed class Fgs : LicenseProvider
    {
		/// <summary>
		/// Caches the resource document per assembly, null results included, so each assembly's
		/// resources are scanned at most once.
		/// </summary>
		private static readonly System.Collections.Generic.IDictionary<System.Reflection.Assembly, System.Xml.XmlDocument> documents = new System.Collections.Generic.Dictionary<System.Reflection.Assembly, System.Xml.XmlDocument>();
		/// <summary>
		/// Decode runs once when the class loads; the result is the text used in the written
		/// message and in the LicenseException.
		/// </summary>
		private static readonly string message = Decode("Mn khbdmrd ehkd entmc!");


		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) 
		{
			if (context != null)
			{
				if (context.UsageMode != LicenseUsageMode.Runtime)
				{
					String key = TKI.f(context, type);

					Fgz license;

					Fgz created = new Fgz(key);
				    created.a(context.UsageMode == LicenseUsageMode.Designtime);
					license = created;
					context.SetSavedLicenseKey(type, license.LicenseKey);

					if (key != null)
					{
						return license;
					}

				    // Design-time use without a key file still gets a license, with a null key,
				    // after the message goes to the writer from FWW.x.
				    FeM.X<TextWriter, string>(FWW.x(157, 206), GetType().Assembly + ": " + message, 'γ', 1005);
				    return license;
				}
				else
				{
					String savedKey = context.GetSavedLicenseKey(type, null);

					if (savedKey != null)
					{
						return new Fgz(savedKey);
					}

					// Failures while walking the stack or the loaded assemblies are swallowed, so
					// the search falls through to the next source.
					try
					{
						StackTrace trace = new StackTrace();
						StackFrame[] frames = trace.GetFrames();
						if (frames != null)
						{
							for (int index = 0; index < frames.Length; index++)
							{
								Assembly frameAssembly = frames[index].GetMethod().DeclaringType.Assembly;
								savedKey = context.GetSavedLicenseKey(type, frameAssembly);
								if (savedKey != null)
								{
									return new Fgz(savedKey);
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
						for (int index = 0; index < assemblies.Length; index++)
						{
							savedKey = context.GetSavedLicenseKey(type, assemblies[index]);
							if (savedKey != null)
							{
								return new Fgz(savedKey);
							}
						}
					}
					catch (Exception)
					{
					}

					XmlDocument document = FindDocument(type);

					if (document != null)
					{
						return new Fgz(TKI.i(document));
					}
				}
			}

			// Reached with a null context, or at runtime when no source yields a key.
			if (allowExceptions)
			{
				throw new LicenseException(type, instance, message);
			}
			else
			{
			    return null;
			}

		}
		
		/// <summary>
		/// Shifts each digit and ASCII letter one place forward with wraparound and keeps every
		/// other character, so "Az9!" becomes "Ba0!"; null stays null.
		/// </summary>
		private static String Decode(String text)
		{
			if (text == null)
			{
				return null;
			}

		    StringBuilder result = new StringBuilder(text.Length);

			for (int index = 0; index < text.Length; index++)
			{
				char c = text[index];

			    if (c == '9')
			    {
			        result.Append('0');
			    }
			    else if (c >= '0' && c < '9')
			    {
			        result.Append((char) (c + 1));
			    }
			    else if (c == 'Z')
			    {
			        result.Append('A');
			    }
			    else if (c == 'z')
			    {
			        result.Append('a');
			    }
			    else if (c >= 'A' && c < 'Z')
			    {
			        result.Append((char) (c + 1));
			    }
			    else if (c >= 'a' && c < 'z')
			    {
			        result.Append((char) (c + 1));
			    }
			    else
			    {
			        result.Append(c);
			    }
			}

			return result.ToString();
		}

	    /// <summary>
	    /// Looks first at the type's own assembly, then at stack frames from the outermost inward,
	    /// then at loaded assemblies from last to first. It returns the first document found,
	    /// whether cached or newly loaded.
	    /// </summary>
	    private XmlDocument FindDocument(Type type)
		{
		    Assembly assembly = type.Assembly;
			XmlDocument document = null;

		    if (!documents.ContainsKey(assembly))
		    {
		        document = this.LoadDocument(assembly);
		        documents[assembly] = document;
		    }
		    else if (documents[assembly] != null)
		    {
		        return documents[assembly];
		    }

		    if (document != null)
		    {
		        return document;
		    }

		    try
		    {
		        StackTrace trace = new StackTrace();
		        StackFrame[] frames = trace.GetFrames();
		        if (frames != null)
		        {
		            for (int index = frames.Length - 1; index >= 0; index--)
		            {
		                StackFrame frame = frames[index];
		                Assembly frameAssembly = frame.GetMethod().DeclaringType.Assembly;
		                if (!documents.ContainsKey(frameAssembly))
		                {
		                    document = this.LoadDocument(frameAssembly);
		                    documents[frameAssembly] = document;
		                    if (document != null)
		                    {
		                        return document;
		                    }
		                }
		                else
		                {
		                    if (documents[frameAssembly] != null)
		                    {
		                        return documents[frameAssembly];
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
		        for (int index = assemblies.Length - 1; index >= 0; index--)
		        {
		            Assembly candidate = assemblies[index];
		            if (!documents.ContainsKey(candidate))
		            {
		                document = this.LoadDocument(candidate);
		                documents[candidate] = document;
		                if (document != null)
		                {
		                    return document;
		                }

		            }
		            else
		            {
		                if (documents[candidate] != null)
		                {
		                    return documents[candidate];
		                }

		            }
		        }
		    }
		    catch (Exception)
		    {
		    }

			return null;
		}


	    private XmlDocument LoadDocument(Assembly assembly)
		{
			String[] names = assembly.GetManifestResourceNames();

			for (int index = 0; index < names.Length; index++)
			{
				String name = names[index];

                // Only resources whose name passes the Fch.w test against Fu.sp are read; the
                // first one with a stream is loaded and returned.
                if (!Fch.w<string, string>(FWW.J<string>(name, 1014, 898), FWW.J<string>(Fu.sp, 180, 192), 956, 1005))
                {
                    continue;
                }

                Stream stream = assembly.GetManifestResourceStream(name);
                if (stream == null)
                {
                    continue;
                }

                XmlDocument document = new XmlDocument();
                // With no resolver, external references in the XML are not fetched while loading.
                document.XmlResolver = null;
                document.Load(stream);
                return document;
			}

		    return null;

		}
		
		internal static class TKI 
		{
			internal static String f(LicenseContext context, Type type)
			{
			    String path = null;

			    if (context != null)
			    {
			        ITypeResolutionService resolver = (ITypeResolutionService) context.GetService(typeof (ITypeResolutionService));
			        if (resolver != null)
			        {
			            path = resolver.GetPathOfAssembly(type.Assembly.GetName());
			        }

			    }

				// Without a resolution service or a path from it, the location of the type's
				// module is used.
				if (path == null)
				{
					path = type.Module.FullyQualifiedName;
				}
				
				String directory = Path.GetDirectoryName(path);

				// The file named Fu.sv is preferred, and Fu.sp is tried when it is absent; any
				// load failure yields null.
				String file = directory + Path.DirectorySeparatorChar + Fu.sv;

				if (!File.Exists(file))
				{
					file = directory + Path.DirectorySeparatorChar + Fu.sp;
				}

				if (File.Exists(file))
				{
					try
					{
						return Q(file);
					}
					catch
					{
						return null;
					}
				}

				return null;
			}

			internal static String Q(String path)
			{
				try
				{
					XmlDocument document = new XmlDocument();
					document.XmlResolver = null;
					document.Load(path);
					return i(document);
				}
				catch (Exception)
				{
					return null;
				}
			}

			/// <summary>
			/// Flattens the root's leaf element children into name|value pairs joined by pipes,
			/// skipping elements that have child elements. Backslashes are doubled before pipes are
			/// escaped, so the added backslashes are not doubled again:
			/// &lt;a&gt;x|y&lt;/a&gt;&lt;b&gt;z&lt;/b&gt; gives a|x\|y|b|z. The final pipe is cut
			/// off. With no leaf elements the length passed is -1 and ToString throws, which Q
			/// turns into null.
			/// </summary>
			internal static String i(XmlDocument document)
			{
				StringBuilder builder = new StringBuilder(1024);

				foreach (XmlNode node in document.DocumentElement.ChildNodes)
				{
					if (node.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					if (node.SelectNodes("./*").Count != 0)
					{
						continue;
					}

					builder.Append(node.Name).Append('|');
					String value = node.InnerText.Replace("\\", "\\\\").Replace("|", "\\|");
					builder.Append(value).Append("|");
				}

				return builder.ToString(0, builder.Length - 1);
			}

		}
	}
}
