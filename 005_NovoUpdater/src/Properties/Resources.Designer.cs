namespace NovoUpdater.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Questa classe è stata generata automaticamente dalla classe StronglyTypedResourceBuilder
    // con uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file .ResX, quindi rieseguire ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NovoUpdater.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a _112_32.
        /// </summary>
        internal static byte[] _112_32 {
            get {
                object obj = ResourceManager.GetObject("_112_32", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a _112_48.
        /// </summary>
        internal static byte[] _112_48 {
            get {
                object obj = ResourceManager.GetObject("_112_48", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a blhost_linux_armv7l.
        /// </summary>
        internal static byte[] blhost_linux_armv7l {
            get {
                object obj = ResourceManager.GetObject("blhost_linux_armv7l", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a bootmode.
        /// </summary>
        internal static byte[] bootmode {
            get {
                object obj = ResourceManager.GetObject("bootmode", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a fwv.
        /// </summary>
        internal static byte[] fwv {
            get {
                object obj = ResourceManager.GetObject("fwv", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a hwrev.
        /// </summary>
        internal static byte[] hwrev {
            get {
                object obj = ResourceManager.GetObject("hwrev", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a j1fwupdate.
        /// </summary>
        internal static byte[] j1fwupdate {
            get {
                object obj = ResourceManager.GetObject("j1fwupdate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a missing_mnt_check.
        /// </summary>
        internal static byte[] missing_mnt_check {
            get {
                object obj = ResourceManager.GetObject("missing_mnt_check", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a missing_mnt_data_tar.
        /// </summary>
        internal static byte[] missing_mnt_data_tar {
            get {
                object obj = ResourceManager.GetObject("missing_mnt_data_tar", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a missing_mnt_fix.
        /// </summary>
        internal static byte[] missing_mnt_fix {
            get {
                object obj = ResourceManager.GetObject("missing_mnt_fix", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una risorsa di tipo System.Byte[] con un nome simile a u.
        /// </summary>
        internal static byte[] u {
            get {
                object obj = ResourceManager.GetObject("u", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
