/*
 * Resolves a License for a component type through the .NET licensing system. In Designtime mode it
 * reads a key from an XML file next to the type's assembly, saves that key in the context and
 * returns it wrapped in YLN. In Runtime mode it asks for a saved key in this order: with no
 * assembly, then for each assembly on the call stack, then for each loaded assembly. If none of
 * those gives a key, it looks for an XML license document embedded as a resource, and the static
 * cache keeps each assembly's parsed document. LicenseFile flattens any XML document it finds into
 * one key string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
namespace r{
	public sealed class YLE:LicenseProvider{
		/// <summary>
		/// Shared by all provider instances. A null value means the assembly was already searched
		/// and has no matching resource, so it is not searched again.
		/// </summary>
		static readonly IDictionary<Assembly,XmlDocument>LicenseDocuments=new Dictionary<Assembly,XmlDocument>();
		/// <summary>
		/// The message is stored shifted and passed through Shift when the type is initialised. It
		/// is used for both the console warning and the LicenseException.
		/// </summary>
		static readonly string ErrorMessage=Shift("Mn khbdmrd ehkd entmc!");
		public override License GetLicense(LicenseContext context,Type type,object instance,bool allowExceptions)
		{
			if(context!=null){
				// Only Runtime skips this branch, so a designer session always gets a license
				// object here, even without a key.
				if(context.UsageMode!=LicenseUsageMode.Runtime){
					string key=LicenseFile.FindKey(context,type);
					YLN license=new YLN(key);
					license.a(context.UsageMode==LicenseUsageMode.Designtime);
					// The key is saved even when it is null, so later GetSavedLicenseKey calls on
					// this context see the same result.
					context.SetSavedLicenseKey(type,license.LicenseKey);
					if(key==null){
						Console.Error.WriteLine(GetType().Assembly+": "+ErrorMessage);
					}
					return license;
				}
				// The first lookup passes no resource assembly.
				string savedKey=context.GetSavedLicenseKey(type,null);
				if(savedKey!=null){
					return new YLN(savedKey);
				}
				try{
					// Frames are scanned from this method outward, and the first assembly with a
					// saved key wins. Any exception, such as a frame without a declaring type,
					// ends this stage and the search moves on to loaded assemblies.
					StackTrace trace=new StackTrace();
					StackFrame[]frames=trace.GetFrames();
					if(frames!=null){
						for(int i=0;i<frames.Length;i++){
							StackFrame frame=frames[i];
							Assembly caller=frame.GetMethod().DeclaringType.Assembly;
							savedKey=context.GetSavedLicenseKey(type,caller);
							if(savedKey!=null){
								return new YLN(savedKey);
							}
						}
					}
				}catch(Exception){
				}
				try{
					Assembly[]assemblies=AppDomain.CurrentDomain.GetAssemblies();
					for(int i=0;i<assemblies.Length;i++){
						savedKey=context.GetSavedLicenseKey(type,assemblies[i]);
						if(savedKey!=null){
							return new YLN(savedKey);
						}
					}
				}catch(Exception){
				}
				// This is the last fallback. The embedded document is flattened by ReadEntries, so
				// a document with no leaf elements makes ReadEntries throw.
				XmlDocument document=FindLicenseDocument(type);
				if(document!=null){
					return new YLN(LicenseFile.ReadEntries(document));
				}
			}
			// This is reached when the context is null or every runtime lookup failed.
			if(allowExceptions){
				throw new LicenseException(type,instance,ErrorMessage);
			}
			return null;
		}
		/// <summary>
		/// Rotates ASCII digits and letters forward by one and wraps at the end of each range.
		/// Other characters and null pass through unchanged. For example, "Az9!" becomes "Ba0!".
		/// </summary>
		static string Shift(string text)
		{
			if(text==null){
				return null;
			}
			StringBuilder builder=new StringBuilder(text.Length);
			for(int i=0;i<text.Length;i++){
				char c=text[i];
				if(c=='9'){
					builder.Append('0');
				}else if(c>='0'&&c<'9'){
					builder.Append((char)(c+1));
				}else if(c=='Z'){
					builder.Append('A');
				}else if(c=='z'){
					builder.Append('a');
				}else if(c>='A'&&c<'Z'){
					builder.Append((char)(c+1));
				}else if(c>='a'&&c<'z'){
					builder.Append((char)(c+1));
				}else{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}
		/// <summary>
		/// Search order is the type's own assembly, then the call stack from the outermost frame
		/// inward, then the loaded assemblies from last to first. An assembly cached as null is
		/// skipped. A newly loaded result is cached before it is tested, so a miss is remembered.
		/// An exception while loading ends only the current stage, and that assembly stays
		/// uncached.
		/// </summary>
		XmlDocument FindLicenseDocument(Type type)
		{
			Assembly assembly=type.Assembly;
			XmlDocument document=null;
			// If the cached value is null, document stays null and the search falls through to the
			// call stack.
			if(LicenseDocuments.ContainsKey(assembly)){
				if(LicenseDocuments[assembly]!=null){
					return LicenseDocuments[assembly];
				}
			}else{
				document=LoadLicenseDocument(assembly);
				LicenseDocuments[assembly]=document;
			}
			if(document!=null){
				return document;
			}
			try{
				StackTrace trace=new StackTrace();
				StackFrame[]frames=trace.GetFrames();
				if(frames!=null){
					for(int i=frames.Length-1;i>=0;i--){
						StackFrame frame=frames[i];
						Assembly caller=frame.GetMethod().DeclaringType.Assembly;
						if(LicenseDocuments.ContainsKey(caller)){
							if(LicenseDocuments[caller]!=null){
								return LicenseDocuments[caller];
							}
						}else{
							document=LoadLicenseDocument(caller);
							LicenseDocuments[caller]=document;
							if(document!=null){
								return document;
							}
						}
					}
				}
			}catch(Exception){
			}
			try{
				Assembly[]assemblies=AppDomain.CurrentDomain.GetAssemblies();
				for(int j=assemblies.Length-1;j>=0;j--){
					Assembly candidate=assemblies[j];
					if(!LicenseDocuments.ContainsKey(candidate)){
						document=LoadLicenseDocument(candidate);
						LicenseDocuments[candidate]=document;
						if(document!=null){
							return document;
						}
					}else if(LicenseDocuments[candidate]!=null){
						return LicenseDocuments[candidate];
					}
				}
			}catch(Exception){
			}
			return null;
		}
		XmlDocument LoadLicenseDocument(Assembly assembly)
		{
			// Returns the first resource whose name ends with Yt.LJ, ignoring case, or null if no
			// resource matches. The resolver is cleared so the XML load does not fetch external
			// resources.
			string[]names=assembly.GetManifestResourceNames();
			int i=0;
			while(i<names.Length){
				string name=names[i];
				if(name.ToLower().EndsWith(Yt.LJ.ToLower())){
					Stream stream=assembly.GetManifestResourceStream(name);
					if(stream!=null){
						XmlDocument document=new XmlDocument();
						document.XmlResolver=null;
						document.Load(stream);
						return document;
					}
				}
				i++;
			}
			return null;
		}
		internal static class LicenseFile{
			/// <summary>
			/// The assembly path comes from the designer's type resolution service when one is
			/// available, and otherwise from the module name. Yt.Ls is tried in that directory
			/// before Yt.LJ. Any read failure gives null.
			/// </summary>
			internal static string FindKey(LicenseContext context,Type type)
			{
				string path=null;
				if(context!=null){
					ITypeResolutionService resolver=(ITypeResolutionService)context.GetService(typeof(ITypeResolutionService));
					if(resolver!=null){
						path=resolver.GetPathOfAssembly(type.Assembly.GetName());
					}
				}
				if(path==null){
					path=type.Module.Name;
				}
				string directory=Path.GetDirectoryName(path);
				string file=string.Concat(directory,Path.DirectorySeparatorChar,Yt.Ls);
				if(!File.Exists(file)){
					file=string.Concat(directory,Path.DirectorySeparatorChar,Yt.LJ);
				}
				if(File.Exists(file)){
					try{
						return ReadKey(file);
					}catch{
						return null;
					}
				}
				return null;
			}
			internal static string ReadKey(string path)
			{
				try{
					XmlDocument document=new XmlDocument();
					document.XmlResolver=null;
					document.Load(path);
					return ReadEntries(document);
				}catch(Exception){
					return null;
				}
			}
			/// <summary>
			/// Only direct child elements without child elements are used. Backslashes are escaped
			/// before pipes, so the backslashes added for pipes are not doubled. For example, root
			/// children a="x|y", b="c\d" and g containing h give "a|x\|y|b|c\\d", with g skipped.
			/// </summary>
			internal static string ReadEntries(XmlDocument document)
			{
				StringBuilder builder=new StringBuilder(1024);
				foreach(XmlNode node in document.DocumentElement.ChildNodes){
					if(node.NodeType==XmlNodeType.Element){
						if(node.SelectNodes("./*").Count!=0){
							continue;
						}
						builder.Append(node.Name).Append('|');
						string value=(node.InnerText.Replace("\\","\\\\")).Replace("|","\\|");
						builder.Append(value).Append("|");
					}
				}
				// This drops the final pipe. With no leaf elements the length is -1 and ToString
				// throws, which ReadKey turns into null.
				return builder.ToString(0,builder.Length-1);
			}
		}
	}
}
