/*
 * Compresses and decompresses data in the GZip format using System.IO.Compression, working
 * entirely in memory. The stream overloads read the whole input from position 0 into an array,
 * pass it to the array methods, and return the result in a new MemoryStream. CompressorName
 * reports "GZIP".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace SchemeEditorSystem
{
    public sealed class ZIPCompressor : ICompressor
    {
        private const string M_COMPRESSOR_NAME = "GZIP";

        #region ICompressor Members

        public byte[] Compress(byte[] bytes)
        {
            MemoryStream memory = new MemoryStream();
            // Passing true for leaveOpen keeps the MemoryStream open after the GZipStream is
            // closed, so the compressed bytes can still be read.
            GZipStream gz = new GZipStream(memory, CompressionMode.Compress, true);
            gz.Write(bytes, 0, bytes.Length);
            // Closing the GZipStream writes the final block and trailer, and it has to happen
            // before memory is read. Empty input still produces a valid GZip header and trailer.
            gz.Close();

            // Copies the entire buffer from its start into an array of exactly memory.Length
            // bytes.
            byte[] data = new byte[memory.Length];
            memory.Seek(0, System.IO.SeekOrigin.Begin);
            memory.Read(data, 0, (int)memory.Length);
            memory.Close();

            return data;
        }

        public byte[] Decompress(byte[] bytes)
        {
            MemoryStream memory = new MemoryStream(bytes);

            // Decompresses from the in-memory copy of the input. Compressed data of an empty
            // payload gives an empty array.
            Stream stream = new GZipStream(memory, CompressionMode.Decompress);
            List<byte> byteList = new List<byte>();
            int k = -1;
            int len = 0;
            // A read error is passed on to the caller, so corrupt input raises an exception.
            while ((k = stream.ReadByte()) != -1)
            {
                // The output is gathered one byte at a time into a list and turned into an array
                // at the end.
                byteList.Add((byte)k);
                len++;
            }
            memory.Close();
            stream.Close();
            return byteList.ToArray();            
        }

        public IAsyncResult BeginCompress(byte[] bytes, AsyncCallback callback)
        {
            return null;
        }

        public byte[] EndCompress(AsyncCallback callback)
        {
            return null;
        }

        public IAsyncResult BeginDecompress(Stream bytes, AsyncCallback callback)
        {
            return null;
        }

        public Stream EndDecompress(AsyncCallback callback)
        {
            return null;
        }

        public Stream Compress(Stream stream)
        {
            // Reads the whole stream from its start, repeating Read until the buffer is full or
            // the stream ends.
            byte[] data = ReadAll(stream);
            // The compressed result is returned in a new MemoryStream positioned at its start.
            return new MemoryStream(Compress(data));
        }

        public Stream Decompress(Stream stream)
        {
            byte[] data = ReadAll(stream);
            return new MemoryStream(Decompress(data));
        }

        public string CompressorName
        {
            get { return M_COMPRESSOR_NAME; }
        }

        #endregion

        private static byte[] ReadAll(Stream stream)
        {
            // The stream must support Length and Seek. The buffer size is fixed at Length, and
            // reading always starts at 0 whatever the current position.
            byte[] data = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            int offset = 0;
            int read;
            // Read may return fewer bytes than requested. The loop advances offset by each amount
            // and stops when the buffer is full or Read returns 0.
            while (offset < data.Length && (read = stream.Read(data, offset, data.Length - offset)) > 0)
            {
                offset += read;
            }
            return data;
        }
    }
}
