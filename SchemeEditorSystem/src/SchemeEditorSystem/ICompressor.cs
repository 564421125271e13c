/*
 * Declares compression and decompression of byte arrays and streams, synchronously or via
 * Begin/End pairs, plus a compressor name.
 */
using System.IO;

namespace SchemeEditorSystem
{
    /// <summary>
    /// Интерфейс ресурсоёмких объектов поддерживающих сжатие.
    /// </summary>
    public interface ICompressor
    {
        byte[] Compress(byte[] bytes);
        byte[] Decompress(byte[] bytes);
        System.IAsyncResult BeginCompress(byte[] bytes, System.AsyncCallback callback);
        byte[] EndCompress(System.AsyncCallback callback);
        /// <summary>
        /// Unlike BeginCompress, asynchronous decompression takes a Stream, and its End call
        /// returns a Stream.
        /// </summary>
        System.IAsyncResult BeginDecompress(Stream bytes, System.AsyncCallback callback);
        Stream EndDecompress(System.AsyncCallback callback);
        Stream Compress(Stream stream);
        Stream Decompress(Stream stream);
        string CompressorName { get; }
    }
}
