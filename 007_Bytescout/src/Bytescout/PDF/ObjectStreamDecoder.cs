/*
 * Feeds stream byte ranges into a DecryptionSettings instance, then writes the computed bytes as a
 * PdfString back into the same stream. The ranges array holds (offset, length) pairs.
 */
using System;

namespace Bytescout.PDF
{
	internal class ObjectStreamDecoder
	{
		private System.IO.Stream stream;
		private int[] ranges;
		private ProfileDocument document;
		
		public ObjectStreamDecoder(System.IO.Stream stream, int[] streams, ProfileDocument cos)
			: base()
		{
			this.stream=stream;
			ranges=streams;
			document=cos;
		}

		public void Decode()
		{
			DecryptionSettings cc = new DecryptionSettings(document.Profile, document.Tables, null, StringLookup.agku("ۤۯࠬअډ஽܈࠲ࡺख़ࠑॺऽठ", 61389), true);
			// The array needs an even length, or ranges[i+1] runs past its end.
			for (int i=0; i<ranges.Length; i+=2)
			{
				byte[] b = new byte[ranges[i+1]];
				System.IO.Stream fs = stream;

				fs.Position=ranges[i+0];
				stream.Read(b, 0, ranges[i+1]);

				cc.Update(b, 0, b.Length);
			}

            byte[] data = cc.Compute(null, System.DateTime.Now, null);
            
            PdfString pars = new PdfString(data, true);
			WriteContext bs = new WriteContext(stream);
			// The write position is taken from ranges[1], the length element of the first pair.
			bs.output.Position=ranges[1];
			pars.Subscribe(bs);
		}
	}
}
