/*
 * Holds the font resources for one conversion: the installed system fonts, FreeType faces keyed by
 * integer id, and Type3 glyph snapshots grouped by font name. FontCache creates both sub-caches
 * when it is constructed. Its Dispose releases all three and nulls them, and a second call does
 * nothing. FreeTypeFontCache stores faces in list order and maps each id to a list index.
 * Type3FontCache keeps one table per registered name and sends every read and write to the name
 * Register selected last.
 */
using System;
using System.Drawing.Text;
using SharpFont;
using PDFCore.Converter;
using PDFCore.Rendering;
using System.Collections;


namespace PDFCore.Converter{
		
		internal class FontCache{
			
			public InstalledFontCollection installedfonts = new System.Drawing.Text.InstalledFontCollection();
			public FreeTypeFontCache FreeTypeCache = null;
			public Type3FontCache Type3Cache = null;

			bool disposed = false;
			
			public FontCache(){
				FreeTypeCache = new FreeTypeFontCache();
				Type3Cache = new Type3FontCache();
			}

			public void Dispose()
			{
				if (!disposed)
				{
					installedfonts.Dispose();
					FreeTypeCache.Dispose();
					Type3Cache.Dispose();
					installedfonts = null;
					FreeTypeCache = null;
					Type3Cache = null;
				}
				disposed = true;
			}
		}

		internal class FreeTypeFontCache:System.Collections.ArrayList{
		
			public Hashtable _lookup = new Hashtable();
			
			bool disposed = false;
			
			public FreeTypeFontCache():base(){
			}
			
			/// <summary>
			/// Count is read before base.Add, so the id maps to the index the face is about to
			/// take. A duplicate id throws from Hashtable.Add before the face is stored.
			/// </summary>
			public int Add(int id, SharpFont.Face ftwrapper){
				_lookup.Add(id, base.Count);
				return base.Add(ftwrapper);
			}
			
			public bool HasFont(int id){
				return _lookup.ContainsKey(id);
			}
			
			/// <summary>
			/// An unknown id returns null instead of throwing.
			/// </summary>
			public SharpFont.Face GetFont(int id){
				if(!HasFont(id))
					return null;
				return (SharpFont.Face)this[(int)_lookup[id]];
			}
			
			public void Dispose  (){
				if(!disposed){
				foreach(SharpFont.Face f in this){
					f.Dispose();
			}
				if(_lookup != null)
					_lookup.Clear();
				_lookup =null; 
				this.Clear();
				}
			}
		}
		
		internal class Type3FontCache
		{

			private ArrayList GlyphCaches = new ArrayList();
			private Hashtable FontNames = new Hashtable();
			private int listindex;

			/// <summary>
			/// Register must run before getSnaps and addSnaps, because it picks the table they use.
			/// A name's first appearance creates its table; a repeated name only reselects it.
			/// </summary>
			public void Register(string name)
			{
				if (!FontNames.ContainsKey(name))
				{
					FontNames.Add(name, GlyphCaches.Count);
					GlyphCaches.Add(new Hashtable());
				}
				listindex = (int)FontNames[name];
			}

			/// <summary>
			/// Returns a fresh copy of the stored list, so callers' edits do not reach the cache.
			/// Returns null when objid has no entry.
			/// </summary>
			public ArrayList getSnaps(int objid)
			{
				ArrayList ehh = (ArrayList)((Hashtable)GlyphCaches[listindex])[objid];
				if (ehh != null) {
					return new System.Collections.ArrayList((PDFRenderingSnapshot[])ehh.ToArray(typeof(PDFRenderingSnapshot)));
				}
				return null;
			}

			/// <summary>
			/// Stores a copy of snaps. ToArray throws if an element is not a PDFRenderingSnapshot,
			/// and Hashtable.Add throws for an objid already stored.
			/// </summary>
			public void addSnaps(ArrayList snaps, int objid)
			{
				((Hashtable)GlyphCaches[listindex]).Add(objid, new System.Collections.ArrayList((PDFRenderingSnapshot[])snaps.ToArray(typeof(PDFRenderingSnapshot))));
			}

			public void Dispose()
			{
				if (FontNames != null)
					FontNames.Clear();
				FontNames = null;
				if (GlyphCaches != null)
					GlyphCaches.Clear();
				GlyphCaches = null;
			}
		}
}
