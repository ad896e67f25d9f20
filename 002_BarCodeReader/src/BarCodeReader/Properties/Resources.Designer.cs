namespace BarCodeReader.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // инструментом, например, ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и перезапустите ResGen
    // с параметром /str, или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager _resMgr;
        
        private static global::System.Globalization.CultureInfo _resCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager CachedResourceManager {
            get {
                if (object.ReferenceEquals(_resMgr, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringTable.agf(28956), typeof(Resources).Assembly);
                    _resMgr = temp;
                }
                return _resMgr;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return _resCulture;
            }
            set {
                _resCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource01 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(29049), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NextButtonImage {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(29038), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource03 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(29008), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource04 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28996), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource05 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(29007), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource06 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28855), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource07 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28860), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource08 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28832), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource09 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28821), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource10 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28825), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource11 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28814), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource12 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28914), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource13 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28921), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource14 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28911), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource15 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28884), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource16 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28889), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource17 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28879), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource18 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28724), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource19 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28730), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource20 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28704), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource21 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28693), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource22 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28699), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource23 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28672), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource24 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28786), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource25 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28770), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource26 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28754), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource27 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28767), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource28 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28762), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource29 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28742), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource30 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28736), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource31 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(28745), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource32 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(4028), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource33 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(4000), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource34 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(4011), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource35 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(3987), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource36 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(3972), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource37 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(4081), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BitmapResource38 {
            get {
                object obj = CachedResourceManager.GetObject(StringTable.agf(4090), _resCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
