namespace BRATAZO.Dalie64PlugIn.Properties {
    
    
    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BRATAZO.Dalie64PlugIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap export_all {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("export_all", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap import_all {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("import_all", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap refresh {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("refresh", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap import {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("import", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap export {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("export", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap beschreibung_laden {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("beschreibung_laden", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Backup_01 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Backup_01", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap Restore_01 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Restore_01", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap PlugIn_Title {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PlugIn_Title", resourceCulture)));
            }
        }

        internal static global::System.Drawing.Bitmap DaliControl_e64 {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("DaliControl_e64", resourceCulture)));
            }
        }
    }
}
