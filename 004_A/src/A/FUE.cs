namespace A {

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Diagnostics;

public sealed class FUE : LicenseProvider {

  private static readonly IDictionary<Assembly, XmlDocument> documentCache = new Dictionary<Assembly, XmlDocument>();

  /// <summary>
  /// The message text is stored shifted and is only readable after Unscramble runs over it.
  /// </summary>
  private static readonly string NoLicenseMessage = Unscramble("Mn khbdmrd ehkd entmc!");

  /// <summary>
  /// At runtime the key is looked up in a fixed order: saved key without an assembly, then saved
  /// keys per stack-frame assembly, then per loaded assembly, and last an embedded licence
  /// resource. The first key found wins.
  /// </summary>
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    if (context == null) {
      if (allowExceptions) {
        throw new LicenseException(type, instance, NoLicenseMessage);
      }

      return null;
    }

    // Any mode other than Runtime reads the licence file beside the assembly and saves the key
    // into the context, so it can be found later at runtime.
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      String key = context.GetSavedLicenseKey(type, null);
      if (key != null) {
        return new TXE(key);
      }

      // Failures while walking the stack are swallowed so that the later lookups still run.
      try {
        var trace = new StackTrace();
        StackFrame[] frames = trace.GetFrames();
        if (frames != null) {
          foreach (StackFrame frame in frames) {
            Assembly asm = frame.GetMethod().DeclaringType.Assembly;
            key = context.GetSavedLicenseKey(type, asm);
            if (key != null) {
              return new TXE(key);
            }
          }
        }
      } catch (Exception) {
      }

      try {
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var assembly in assemblies) {
          key = context.GetSavedLicenseKey(type, assembly);
          if (key != null) {
            return new TXE(key);
          }
        }
      } catch (Exception) {
      }
      
      // Only this last lookup can raise or return null; each earlier lookup falls through when it
      // finds no key.
      XmlDocument lexml = FindLicenseDocument(type);
      if (lexml == null) {
        if (allowExceptions) {
          throw new LicenseException(type, instance, NoLicenseMessage);
        }

        return null;
      }
      return new TXE(KUE.S(lexml));
    } else {
      string key = KUE.S(context, type);
      TXE return_value = new TXE(key);
      return_value.S(context.UsageMode == LicenseUsageMode.Designtime);
      // The key is saved even when it is null, and a null key still yields a licence object.
      context.SetSavedLicenseKey(type, return_value.LicenseKey);
      if (key == null) {
        System.Console.Error.WriteLine(GetType().Assembly + ": " + NoLicenseMessage);
      }
      return return_value;
    }
  }

  /// <summary>
  /// Shifts each letter and digit one step forward within its own range and wraps at the end, so
  /// 'z' becomes 'a', '9' becomes '0' and 'Z' becomes 'A'. Every other character is copied
  /// unchanged. For example, "Az9" becomes "Ba0".
  /// </summary>
  private static string Unscramble(String text) {
    if (text == null) {
      return null;
    }

    System.Text.StringBuilder result = new System.Text.StringBuilder(text.Length);
    foreach (char c in text) {
      if (c >= 'a' && c < 'z') {
        result.Append((char)(c + 1));
      } else if (c == 'z') {
        result.Append('a');
      } else if (c >= '0' && c < '9') {
        result.Append((char)(c + 1));
      } else if (c == '9') {
        result.Append('0');
      } else if (c >= 'A' && c < 'Z') {
        result.Append((char)(c + 1));
      } else if (c == 'Z') {
        result.Append('A');
      } else {
        result.Append(c);
      }
    }
    return result.ToString();
  }
  private XmlDocument FindLicenseDocument(Type type) {
    Assembly typeAssembly = type.Assembly;
    XmlDocument document = null;
    // A cached null means the assembly was already searched without success. That is not a hit, so
    // the search goes on to the other assemblies instead of loading again.
    if (documentCache.ContainsKey(typeAssembly)) {
      if (documentCache[typeAssembly] != null) {
        return documentCache[typeAssembly];
      }
    } else {
      document = LoadLicenseDocument(typeAssembly);
      documentCache[typeAssembly] = document;
      if (document != null) {
        return document;
      }
    }
    try {
      var trace = new StackTrace();
      StackFrame[] frames = trace.GetFrames();
      if (frames != null) {
        // Frames are walked from the outermost caller inward, so the assembly nearest the entry
        // point is tried first.
        for (int i = frames.Length - 1; i >= 0; i--) {
          StackFrame frame = frames[i];
          Assembly asm = frame.GetMethod().DeclaringType.Assembly;
          if (!documentCache.ContainsKey(asm)) {
            document = LoadLicenseDocument(asm);
            // Every result, null included, is cached so that each assembly's resources are scanned
            // at most once.
            documentCache[asm] = document;
            if (document != null) {
              return document;
            }
          } else {
            if (documentCache[asm] != null) {
              return documentCache[asm];
            }
          }
        }
      }
    } catch (Exception) {
    }
    try {
      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      // Loaded assemblies are tried from last to first.
      for (int i = assemblies.Length - 1; i >= 0; i--) {
        Assembly candidate = assemblies[i];
        if (!documentCache.ContainsKey(candidate)) {
          document = LoadLicenseDocument(candidate);
          documentCache[candidate] = document;
          if (document != null) {
            return document;
          }
        } else {
          if (documentCache[candidate] != null) {
            return documentCache[candidate];
          }
        }
      }
    } catch (Exception) {
    }
    return null;
  }
  private XmlDocument LoadLicenseDocument(Assembly assembly) {
    string[] resourceNames = assembly.GetManifestResourceNames();
    for (int i = 0; i < resourceNames.Length; i++) {
      string resourceName = resourceNames[i];
      // Resource names are matched case-insensitively on the suffix only, and the first matching
      // resource that opens is parsed. A malformed document throws out of this method.
      if (!resourceName.ToLower().EndsWith(LXE.LS.ToLower())) {
        continue;
      }
      Stream stream = assembly.GetManifestResourceStream(resourceName);
      if (stream != null) {
        XmlDocument document = new XmlDocument();
        document.Load(stream);
        return document;
      }
    }
    return null;
  }

  internal static class KUE {

    internal static string S(LicenseContext context, Type type) {
      String assemblyPath = null;
      if (context != null) {
        System.ComponentModel.Design.ITypeResolutionService resolver =
          (System.ComponentModel.Design.ITypeResolutionService)
          context.GetService(typeof(System.ComponentModel.Design.ITypeResolutionService));
        if (resolver != null) {
          // A design-time resolver can place the assembly somewhere other than the loaded module,
          // so its path is preferred.
          assemblyPath = resolver.GetPathOfAssembly(type.Assembly.GetName());
        }
      }
      if (assemblyPath == null) {
        assemblyPath = type.Module.FullyQualifiedName;
      }
      String directory = Path.GetDirectoryName(assemblyPath);
      // The PS file name is tried before LS; with neither file present the result is null.
      String file = directory + Path.DirectorySeparatorChar + LXE.PS;
      if (!File.Exists(file)) {
        file = directory + Path.DirectorySeparatorChar + LXE.LS;
        if (!File.Exists(file)) {
          return null;
        }
      }
      try {
        return S(file);
      } catch {
        return null;
      }
    }
    internal static string S(string path) {
      try {
        XmlDocument document = new XmlDocument();
        document.Load(path);
        return S(document);
      } catch (System.Exception) {
        return null;
      }
    }
    /// <summary>
    /// Builds "name|value|name|value" from the leaf child elements of the root only; elements that
    /// have child elements are skipped. A backslash in a value is escaped before any pipe, so an
    /// escaped pipe stays unambiguous. For example, a value of a|b becomes a\|b.
    /// </summary>
    internal static string S(XmlDocument document) {
      System.Text.StringBuilder builder = new System.Text.StringBuilder(1024);
      foreach (XmlNode node in document.DocumentElement.ChildNodes) {
        if (node.NodeType != XmlNodeType.Element) {
          continue;
        }
        if (node.SelectNodes("./*").Count != 0) {
          continue;
        }
        builder.Append(node.LocalName).Append('|');

        string text = node.InnerText.Replace("\\", "\\\\").Replace("|", "\\|");

        builder.Append(text).Append("|");
      }

      // Drops the trailing separator. With no leaf children the builder is empty and this call
      // throws.
      return builder.ToString(0, builder.Length - 1);
    }
  }
}
}
