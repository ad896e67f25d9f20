using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Bytescout.Watermarking.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					ResourceManager resourceManager = (resourceMan = new ResourceManager(StringDecoder.DecodeString("爯瑧畜摮祷敲汔慥潬祴甮獥潯牵敃祳瑴浥瑓潯牴Ř题瑳湩獧中", 62149), typeof(Resources).Assembly));
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static Bitmap ImageResource01
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("愯灲癯摥", 61053), resourceCulture);
			}
		}

		internal static Bitmap ImageResource02
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("捯湥潳敲", 57939), resourceCulture);
			}
		}

		internal static Bitmap ImageResource03
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("捯晥獲晩摥", 57683), resourceCulture);
			}
		}

		internal static Bitmap ImageResource04
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("捯景摮敩瑮慩", 60165), resourceCulture);
			}
		}

		internal static Bitmap ImageResource05
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("捯灯", 63683), resourceCulture);
			}
		}

		internal static Bitmap ImageResource06
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("捯灯物杲瑩摥", 59863), resourceCulture);
			}
		}

		internal static Bitmap ImageResource07
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("摥浯", 58091), resourceCulture);
			}
		}

		internal static Bitmap ImageResource08
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("摯湯瑯灯", 57783), resourceCulture);
			}
		}

		internal static Bitmap ImageResource09
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("摲晡", 61245), resourceCulture);
			}
		}

		internal static Bitmap ImageResource10
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("敥条浡敬", 62678), resourceCulture);
			}
		}

		internal static Bitmap TextureFiberHard
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("晦汩开灯", 63312), resourceCulture);
			}
		}

		internal static Bitmap TextureFiberLight
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("晦湩污", 57603), resourceCulture);
			}
		}

		internal static Bitmap ImageResource13
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("潯物楧慮", 60256), resourceCulture);
			}
		}

		internal static Bitmap ImageResource14
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("灰敥楬湭湩祲", 62491), resourceCulture);
			}
		}

		internal static Bitmap TextureOilHard
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("灰敥癲敩", 59295), resourceCulture);
			}
		}

		internal static Bitmap TextureOilLight
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("灰楲慶整", 58662), resourceCulture);
			}
		}

		internal static Bitmap ImageResource17
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("灰潲是", 57382), resourceCulture);
			}
		}

		internal static Bitmap ImageResource18
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("灰潲整整摥", 59267), resourceCulture);
			}
		}

		internal static Bitmap ImageResource19
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("獳浡汰", 59317), resourceCulture);
			}
		}

		internal static Bitmap ImageResource20
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("瑴潯开散牥", 61780), resourceCulture);
			}
		}

		internal static Bitmap ImageResource21
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("瑴潯獳牥", 57424), resourceCulture);
			}
		}

		internal static Bitmap ImageResource22
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("浥灴役瑳浡", 58299), resourceCulture);
			}
		}

		internal static Bitmap ImageResource23
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("牯瑡汥汃捯祫捩", 59199), resourceCulture);
			}
		}

		internal static Bitmap ImageResource24
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("牯瑡慥潣瑵牥", 59234), resourceCulture);
			}
		}

		internal static Bitmap TextureWeaveHard
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("牯瑡略晆歳捩", 61510), resourceCulture);
			}
		}

		internal static Bitmap TextureWeaveLight
		{
			get
			{
				return (Bitmap)ResourceManager.GetObject(StringDecoder.DecodeString("牯瑡略楒瑧敨", 59590), resourceCulture);
			}
		}
	}
}
