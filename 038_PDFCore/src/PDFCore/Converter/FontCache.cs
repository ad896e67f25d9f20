/*
 * Keeps the fonts a PDF conversion needs in three separate stores, all built and released together
 * by FontCache: GDI+ font collections loaded from in-memory font bytes, FreeTypeWrapper objects,
 * and per-font tables of cached rendering snapshots. The two list-based stores map an integer id
 * to a position in the list through a Hashtable, so a lookup is HasFont followed by an index read.
 * The snapshot store has no id in its calls; it works on whichever font name was passed to
 * Register last, so Register must come before getSnaps or addSnaps.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using PDFCore.Rendering;
using PDFCore.Font;

namespace PDFCore.Converter
	{
		internal class FontCache
		{
			public InstalledFontCollection installedfonts = new InstalledFontCollection();
			public FreeTypeFontCache FreeTypeCache;
			public Type3FontCache Type3Cache;
			public DotNetFontCache DotNetCache;

			private bool disposed;

			public FontCache()
			{
				this.DotNetCache = new DotNetFontCache();
				this.FreeTypeCache = new FreeTypeFontCache();
				this.Type3Cache = new Type3FontCache();
			}

			/// <summary>
			/// Disposes each sub-cache and then nulls the fields, so any later use of FontCache
			/// fails with a NullReferenceException.
			/// </summary>
			public void Dispose()
			{
				if (!disposed)
				{
					this.DotNetCache.Dispose();
					this.installedfonts.Dispose();
					this.FreeTypeCache.Dispose();
					this.Type3Cache.Dispose();

					this.DotNetCache = null;
					this.installedfonts = null;
					this.FreeTypeCache = null;
					this.Type3Cache = null;
				}
				disposed = true;
			}
		}

		//a class that is just a wrapper ArrayList, with a method for searching to see if an id has been seen before and a get method 
		//to retrieve the FontFamily associated with the id
		//also does memory management of the PrivateFontCollection objects
		internal class DotNetFontCache : ArrayList
		{
			private bool disposed;

			/// <summary>
			/// Unmanaged buffers holding the font bytes; GDI+ requires memory given to
			/// AddMemoryFont to stay valid while the collection is in use, so they are kept until
			/// Dispose.
			/// </summary>
			private ArrayList mempointers = new ArrayList();

			/// <summary>
			/// Maps a font id to the index of its PrivateFontCollection in this list.
			/// </summary>
			private Hashtable lookup = new Hashtable();

			public DotNetFontCache() : base()
			{
			}

			public bool HasFont(int id)
			{
				return lookup.ContainsKey(id);
			}

			/// <summary>
			/// Returns the first family of the collection stored for the id, or null when the id is
			/// unknown or the collection holds no family.
			/// </summary>
			public FontFamily GetFont(int id)
			{
				if (!HasFont(id))
				{
					return null;
				}

				PrivateFontCollection pc = (PrivateFontCollection)this[(int)lookup[id]];
				if (pc.Families.Length > 0)
				{
					return pc.Families[0];
				}
				return null;
			}

			/// <summary>
			/// Collections are disposed before their buffers are freed, so GDI+ never holds a
			/// pointer into memory that has already been released.
			/// </summary>
			public void Dispose()
			{
				if (!disposed)
				{
					foreach (PrivateFontCollection pc in this)
					{
						pc.Dispose();
					}

					if (lookup != null)
					{
						lookup.Clear();
					}
					lookup = null;

					this.Clear();
					foreach (IntPtr ip in mempointers)
					{
						Marshal.FreeHGlobal(ip);
					}

					mempointers.Clear();
					mempointers = null;

				}
				disposed = true;
			}

			/// <summary>
			/// Copies the font bytes to unmanaged memory, because AddMemoryFont takes a pointer. If
			/// loading fails, the buffer and the collection are released and false is returned
			/// without registering the id. A duplicate id makes the Hashtable throw, so HasFont is
			/// the check to use before adding.
			/// </summary>
			public bool Add(int id, byte[] memfont)
			{

				PrivateFontCollection pc = new PrivateFontCollection();

				IntPtr data = Marshal.AllocHGlobal(memfont.Length);
				Marshal.Copy(memfont, 0, data, memfont.Length);
				try
				{
					pc.AddMemoryFont(data, memfont.Length);
				}
				catch
				{
					Marshal.FreeHGlobal(data);
					pc.Dispose();
					pc = null;
					return false;
				}

				mempointers.Add(data);
				// The index is read before Add, so it is the slot the new collection is about to
				// fill.
				lookup.Add(id, this.Count);
				Add(pc);
				return true;
			}
		}

		//a class that is just a wrapper ArrayList, with a method for searching to see if an id has been seen before and a get method 
		//to retrieve the FreeTypeWrapper associated with the id
		internal class FreeTypeFontCache : ArrayList
		{
			public Hashtable _lookup = new Hashtable();
			private bool disposed;


			public FreeTypeFontCache()
				: base()
			{

			}

			public int Add(int id, FreeTypeWrapper ftwrapper)
			{
				// Records the slot before appending, so the id maps to the position the wrapper
				// takes; a duplicate id makes the Hashtable throw.
				_lookup.Add(id, this.Count);
				return Add(ftwrapper);
			}

			public bool HasFont(int id)
			{
				return _lookup.ContainsKey(id);
			}

			public FreeTypeWrapper GetFont(int id)
			{
				if (!HasFont(id))
				{
					return null;
				}
				return (FreeTypeWrapper)this[(int)_lookup[id]];
			}

            public void Dispose()
            {
                if (!disposed)
                {
                    foreach (FreeTypeWrapper ftw in this)
                    {
                        ftw.Free();
                    }
                    if (_lookup != null)
                    {
                        _lookup.Clear();
                    }
                    _lookup = null;
                    this.Clear();
                }
            }
        }


		internal class Type3FontCache
		{
			/// <summary>
			/// One Hashtable per registered font, mapping an object id to its list of rendering
			/// snapshots.
			/// </summary>
			private ArrayList GlyphCaches = new ArrayList();
			/// <summary>
			/// Maps a font name to its index in GlyphCaches.
			/// </summary>
			private Hashtable FontNames = new Hashtable();

			private int listindex;

			/// <summary>
			/// Creates an empty snapshot table the first time a name is seen, then makes that font
			/// current for later getSnaps and addSnaps calls.
			/// </summary>
			public void Register(string name)
			{
				if (!FontNames.ContainsKey(name))
				{
					FontNames.Add(name, GlyphCaches.Count);
					GlyphCaches.Add(new Hashtable());
				}
				this.listindex = (int)(FontNames[name]);
			}

			/// <summary>
			/// Returns a new list with the same snapshots, so callers can change the list without
			/// changing the cache, or null when nothing is stored for the object id.
			/// </summary>
			public ArrayList getSnaps(int objid)
			{
				ArrayList t = (ArrayList)((Hashtable)GlyphCaches[listindex])[objid];
				if (t != null)
				{
					return new ArrayList((PDFRenderingSnapshot[])t.ToArray(typeof(PDFRenderingSnapshot)));
				}
				return null;
			}

			/// <summary>
			/// Stores a copy of the list for the current font; adding an object id already present
			/// makes the Hashtable throw.
			/// </summary>
			public void addSnaps(ArrayList snaps, int objid)
			{
				((Hashtable)GlyphCaches[listindex]).Add(objid, new ArrayList((PDFRenderingSnapshot[])(snaps.ToArray(typeof(PDFRenderingSnapshot)))));
			}

			public void Dispose()
			{
				if (FontNames != null)
				{
					FontNames.Clear();
				}
				FontNames = null;

				if (this.GlyphCaches != null)
				{
					GlyphCaches.Clear();
				}
				GlyphCaches = null;
			}
		}
    }
