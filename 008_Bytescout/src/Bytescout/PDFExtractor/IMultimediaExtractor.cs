/*
 * Declares access to the audio, video and 3D items of a PDF through the same set of members for
 * each kind. Each kind has a count, first and next calls, and type, extension, size and byte
 * queries. Current items can be saved to a file or a stream, so a change to one kind usually needs
 * matching changes in the other two.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    public interface IMultimediaExtractor
    {
        int GetDocumentAudioCount();
        int GetDocumentVideoCount();
        int GetDocument3DCount();

        bool GetFirstAudio();
        bool GetFirstVideo();
        bool GetFirst3D();

        bool GetNextAudio();
        bool GetNextVideo();
        bool GetNext3D();

        AudioType GetCurrentAudioType();
        VideoType GetCurrentVideoType();
                        Graphics3DType GetCurrent3DType();

        string GetCurrentAudioExtension();
        string GetCurrentVideoExtension();
                        string GetCurrent3DExtension();

        void SaveCurrentAudioToFile(string fileName);
        void SaveCurrentVideoToFile(string fileName);
                        void SaveCurrent3DToFile(string fileName);

        /// <summary>
        /// Stream saving is hidden from COM, which leaves COM clients with file, byte array and
        /// variant output.
        /// </summary>
        [ComVisible(false)]
        void SaveCurrentAudioToStream(Stream outputStream);
        [ComVisible(false)]
        void SaveCurrentVideoToStream(Stream outputStream);
        [ComVisible(false)]
        void SaveCurrent3DToStream(Stream outputStream);

        /// <summary>
        /// These sizes are int, while the image extractor reports its sizes as long.
        /// </summary>
        int GetCurrentAudioBytesSize();
        int GetCurrentVideoBytesSize();
                        int GetCurrent3DBytesSize();

        byte[] GetCurrentAudioAsArrayOfBytes();
        byte[] GetCurrentVideoAsArrayOfBytes();
                        byte[] GetCurrent3DAsArrayOfBytes();

        object GetCurrentAudioAsVariant();
        object GetCurrentVideoAsVariant();
                        object GetCurrent3DAsVariant();
    }
}
