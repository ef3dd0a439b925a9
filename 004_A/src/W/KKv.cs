/*
 * Supplies System.ComponentModel licenses by looking up a license key from several sources in
 * turn. Outside runtime mode, GetLicense reads the key from an XML file beside the type's assembly
 * through OfI.h and hands it to the context. At runtime it asks the context for a saved key under
 * no assembly, then under each call-stack assembly, then under each loaded assembly. As a last
 * resort it converts an embedded XML resource with OfI.w. LoadDocument and ReadDocument find that
 * resource and cache the result per assembly. If every source fails, it throws or returns null
 * depending on allowExceptions.
 */
namespace W {
    public sealed class KKv : System.ComponentModel.LicenseProvider {
        /// <summary>
        /// Shared by all instances. A null value records that the assembly was already searched and
        /// had no matching resource, so ReadDocument is not run for it again.
        /// </summary>
        private static readonly System.Collections.Generic.IDictionary<System.Reflection.Assembly, System.Xml.XmlDocument> documents = new System.Collections.Generic.Dictionary<System.Reflection.Assembly, System.Xml.XmlDocument>();
        /// <summary>
        /// Built once through Shift and used both for the design-time message and for the
        /// LicenseException.
        /// </summary>
        private static readonly string errorMessage = Shift("Mn khbdmrd ehkd entmc!");
        /// <summary>
        /// See <see cref="System.ComponentModel.LicenseProvider.GetLicense(LicenseContext, Type, Object, bool)"/>.
        /// </summary>
        public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
            // A null context skips every lookup and goes straight to the throw-or-null decision.
            if (context != null) {
                // Any mode other than Runtime takes the file-based path. The license's design-time
                // flag is set only when the mode is exactly Designtime.
                if (Ke.Of.U<System.ComponentModel.LicenseContext>(context, 146, 'õ') != System.ComponentModel.LicenseUsageMode.Runtime) {
                    string fileKey = OfI.h(context, type);
                    KKg license = new KKg(fileKey);
                    license.a(Ke.Of.U<System.ComponentModel.LicenseContext>(context, 163, 'Ä') == System.ComponentModel.LicenseUsageMode.Designtime);
                    // The license is passed to Ke.B with the context and type before the null
                    // check, and it is returned even when fileKey is null. In that case the only
                    // other effect is the message written through Kfr.k.
                    Ke.B<System.ComponentModel.LicenseContext, string, System.Type>(context, type, ez.XS.r<System.ComponentModel.License>(license, 949, 933), 812, 'ͬ');
                    if (fileKey == null) {
                        Kfr.k<string, System.IO.TextWriter>(KHc.I(449, 511), Hz.Xf.a<object, object, object>(KeY.A<System.Type>(JH.K<object>(this, 131, '°'), '͕', 895), ": ", errorMessage, 118, '\n'), 890, '̦');
                    }
                    return license;
                }
                // Each runtime source is tried only if the ones before it found nothing, and the
                // first non-null key wins.
                string savedKey = fp.j<System.Type, System.Reflection.Assembly, System.ComponentModel.LicenseContext>(context, type, null, 445, 'Ɠ');
                if (savedKey != null) {
                    return new KKg(savedKey);
                }
                try {
                    // Frame 0 is the innermost frame, so the nearest caller's assembly is asked
                    // first. Any exception silently ends this scan and falls through to the
                    // loaded-assembly search.
                    System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
                    System.Diagnostics.StackFrame[] frames = Xr.C<System.Diagnostics.StackTrace>(trace, 338, 'Ľ');
                    if (frames != null) {
                        for (int i = 0; i < frames.Length; i++) {
                            System.Diagnostics.StackFrame frame = frames[i];
                            System.Reflection.Assembly caller = KeY.A<System.Type>(Hw.s<System.Reflection.MemberInfo>(KHz.c<System.Diagnostics.StackFrame>(frame, 'à', 237), 670, 719), 'Ñ', 251);
                            string callerKey = fp.j<System.Type, System.Reflection.Assembly, System.ComponentModel.LicenseContext>(context, type, caller, 581, 'ɫ');
                            if (callerKey != null) {
                                return new KKg(callerKey);
                            }
                        }
                    }
                } catch (System.Exception) {
                }
                try {
                    // Every assembly loaded in the current AppDomain is passed to
                    // GetSavedLicenseKey in array order.
                    System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
                    for (int i = 0; i < assemblies.Length; i++) {
                        System.Reflection.Assembly assembly = assemblies[i];
                        string assemblyKey = context.GetSavedLicenseKey(type, assembly);
                        if (assemblyKey != null) {
                            return new KKg(assemblyKey);
                        }
                    }
                } catch (System.Exception) {
                }
                // This resource-based step is outside any try block, so a failure inside OfI.w
                // propagates to the caller.
                System.Xml.XmlDocument document = LoadDocument(type);
                if (document != null) {
                    return new KKg(OfI.w(document));
                }
            }
            // Reached with a null context, or when no source produced a key.
            if (allowExceptions) {
                throw new System.ComponentModel.LicenseException(type, instance, errorMessage);
            }
            return null;
        }
        /// <summary>
        /// A very simple encypted method that increments all characters of a string.
        /// a->b, b->c ... 9->0, 0->1.
        /// </summary>
        private static string Shift(string text) {
            // Shifts digits and ASCII letters up by one with wraparound ('9' to '0', 'z' to 'a',
            // 'Z' to 'A') and copies every other character unchanged, so "Az9!" becomes "Ba0!".
            if (text == null) {
                return null;
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                if (c == '9') {
                    result.Append('0');
                } else if (c >= '0' && c < '9') {
                    result.Append((char)(c + 1));
                } else if (c == 'Z') {
                    result.Append('A');
                } else if (c == 'z') {
                    result.Append('a');
                } else if (c >= 'A' && c < 'Z') {
                    result.Append((char)(c + 1));
                } else if (c >= 'a' && c < 'z') {
                    result.Append((char)(c + 1));
                } else {
                    result.Append(c);
                }
            }
            return result.ToString();
        }
        private System.Xml.XmlDocument LoadDocument(System.Type type) {
            System.Reflection.Assembly assembly = KeY.A<System.Type>(type, 'ǉ', 483);
            System.Xml.XmlDocument document = null;
            // A cached null does not return here. It falls through to the stack and assembly
            // searches below, because document is still null.
            if (documents.ContainsKey(assembly)) {
                if (documents[assembly] != null) {
                    return documents[assembly];
                }
            } else {
                document = ReadDocument(assembly);
                documents[assembly] = document;
            }
            if (document != null) {
                return document;
            }
            try {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
                System.Diagnostics.StackFrame[] frames = Xr.C<System.Diagnostics.StackTrace>(trace, 126, '\u0011');
                if (frames != null) {
                    // This walk goes from the outermost frame inward, the opposite order to
                    // GetLicense. It reads and caches each caller assembly not seen before.
                    for (int i = frames.Length - 1; i >= 0; i--) {
                        System.Diagnostics.StackFrame frame = frames[i];
                        System.Reflection.Assembly caller = KeY.A<System.Type>(Hw.s<System.Reflection.MemberInfo>(KHz.c<System.Diagnostics.StackFrame>(frame, 'ņ', 331), 694, 743), 'A', 107);
                        if (documents.ContainsKey(caller)) {
                            if (documents[caller] != null) {
                                return documents[caller];
                            }
                        } else {
                            document = ReadDocument(caller);
                            documents[caller] = document;
                            if (document != null) {
                                return document;
                            }
                        }
                    }
                }
            } catch (System.Exception) {
            }
            try {
                // Assemblies are checked from the end of the array back to the start. The first
                // cached non-null document, or the first newly read one, is returned.
                System.Reflection.Assembly[] assemblies = KYl.V<System.AppDomain>(Yi.c(409, 386), 'Y', 80);
                for (int i = assemblies.Length - 1; i >= 0; i--) {
                    System.Reflection.Assembly candidate = assemblies[i];
                    if (!documents.ContainsKey(candidate)) {
                        document = ReadDocument(candidate);
                        documents[candidate] = document;
                        if (document != null) {
                            return document;
                        }
                    } else if (documents[candidate] != null) {
                        return documents[candidate];
                    }
                }
            } catch (System.Exception) {
            }
            return null;
        }
        private System.Xml.XmlDocument ReadDocument(System.Reflection.Assembly assembly) {
            // The name comparison runs both strings through Knu.x before uH.O compares them. The
            // first matching name with a non-null stream is loaded; a match whose stream is null
            // lets the search go on.
            string[] names = Hz.Xf.i<System.Reflection.Assembly>(assembly, 156, '\u0087');
            for (int i = 0; i < names.Length; i++) {
                string name = names[i];
                if (uH.O<string, string>(Knu.x<string>(name, 1010, 983), Knu.x<string>(Ks.kx, 367, 330), 504, 'ǌ')) {
                    System.IO.Stream stream = assembly.GetManifestResourceStream(name);
                    if (stream != null) {
                        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                        // With no resolver, the document does not fetch external DTDs or entities
                        // referenced by the resource.
                        document.XmlResolver = null;
                        YK.W<System.IO.Stream, System.Xml.XmlDocument>(document, stream, 'Š', 270);
                        return document;
                    }
                }
            }
            return null;
        }
        internal static class OfI {
            /// <summary>
            /// The assembly path comes from the context's ITypeResolutionService when one is
            /// available, and otherwise from the type's module. The key file is looked for under
            /// Ks.ky first, then under Ks.kx, in that path's directory.
            /// </summary>
            internal static string h(System.ComponentModel.LicenseContext context, System.Type type) {
                string assemblyPath = null;
                if (context != null) {
                    System.ComponentModel.Design.ITypeResolutionService resolver = (System.ComponentModel.Design.ITypeResolutionService)MJ.n<System.ComponentModel.LicenseContext, System.Type>(context, typeof(System.ComponentModel.Design.ITypeResolutionService), 'ͮ', 820);
                    if (resolver != null) {
                        assemblyPath = resolver.GetPathOfAssembly(cJ.fK.t<System.Reflection.Assembly>(KeY.A<System.Type>(type, 'ƣ', 393), 369, 'ş'));
                    }
                }
                if (assemblyPath == null) {
                    assemblyPath = Kcu.k<System.Reflection.Module>(KK.Oq.q<System.Type>(type, 507, 434), 400, 385);
                }
                string directory = System.IO.Path.GetDirectoryName(assemblyPath);
                string file = string.Concat(directory, System.IO.Path.DirectorySeparatorChar, Ks.ky);
                if (!System.IO.File.Exists(file)) {
                    file = Hz.Xf.a<object, object, object>(directory, System.IO.Path.DirectorySeparatorChar, Ks.kx, 324, 'ĸ');
                }
                // Any failure while reading gives null instead of an exception.
                if (KXl.I<string>(file, 24, '=')) {
                    try {
                        return A(file);
                    } catch {
                        return null;
                    }
                }
                return null;
            }
            internal static string A(string path) {
                try {
                    System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                    document.XmlResolver = null;
                    Yg.k<System.Xml.XmlDocument, string>(document, path, 'Þ', 213);
                    return w(document);
                } catch (System.Exception) {
                    return null;
                }
            }
            /// <summary>
            /// Each element node with no element children adds two '|'-terminated fields: one taken
            /// from the node itself, then its value. In the value, backslashes are doubled before
            /// pipes are escaped, so a\b|c becomes a\\b\|c, and an escaped pipe cannot be confused
            /// with a separator.
            /// </summary>
            internal static string w(System.Xml.XmlDocument document) {
                System.Text.StringBuilder result = new System.Text.StringBuilder(1024);
                System.Collections.IEnumerator children = Kci.E<System.Xml.XmlNodeList>(iH.pM.I<System.Xml.XmlNode>(Qf.aX.D<System.Xml.XmlDocument>(document, 513, 600), 'Ĥ', 366), 947, 902);
                try {
                    while (children.MoveNext()) {
                        System.Xml.XmlNode child = (System.Xml.XmlNode)children.Current;
                        if (vM.g<System.Xml.XmlNode>(child, 992, 'σ') != System.Xml.XmlNodeType.Element) {
                            continue;
                        }
                        if (KHr.OVa.K<System.Xml.XmlNodeList>(ez.A<System.Xml.XmlNode, string>(child, "./*", 391, 'Ƕ'), 29, '\t') != 0) {
                            continue;
                        }
                        KlK.Oww.V<System.Text.StringBuilder>(Ku.J<System.Text.StringBuilder, string>(result, Tr.eY.r<System.Xml.XmlNode>(child, 'Ϋ', 'Ϸ'), 801, 785), '|', 115, 11);
                        string value = Bu.f<string, string, string>(Keo.w<System.Xml.XmlNode>(child, 898, 960), "\\", "\\\\", 'Ƕ', 499).Replace("|", "\\|");
                        result.Append(value).Append("|");
                    }
                } finally {
                    System.IDisposable disposable = children as System.IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
                // Removes the final '|'. This needs at least one leaf element: an empty builder
                // makes ToString(0, -1) throw, which A turns into null.
                return result.ToString(0, result.Length - 1);
            }
        }
    }
}
