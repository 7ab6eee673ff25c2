/*
 * LZMA compression of strings to bytes and back. compress writes a blob of LZMA coder properties,
 * then the uncompressed byte count as 8 bytes, then the compressed data. decompress reads that
 * same layout, so it expects output of compress. Strings travel as raw UTF-16 code units, two
 * bytes per char.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using SevenZip;
using SevenZip.Compression.LZMA;

namespace Rs2
{
    public static class StringUtil
    {
        #region Func
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] compress(string input)
        {
            byte[] stringBytes = null;

            // Each char takes two bytes, so "abc" becomes 6 bytes. An empty string becomes 0 bytes
            // and still produces the full header.
            stringBytes = new byte[input.Length * 2];
            Buffer.BlockCopy(input.ToCharArray(), 0, stringBytes, 0, stringBytes.Length);

            using(MemoryStream stringStream = new MemoryStream(stringBytes)) {
                // Compress
                byte[] compressedData = null;
                SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
                using(MemoryStream compressedStream = new MemoryStream()) {
                    encoder.WriteCoderProperties(compressedStream);
                    // BitConverter turns the long length into exactly 8 bytes, which decompress
                    // reads back to know how many bytes to produce.
                    compressedStream.Write(BitConverter.GetBytes(stringStream.Length), 0, 8);  // 파일크기 따로 저장
                    // An output size of -1 leaves the compressed length unbounded.
                    encoder.Code(stringStream, compressedStream, stringStream.Length, -1, null);
                    
                    compressedData = compressedStream.ToArray();
                }

                // Return
                return compressedData;
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string decompress(byte[] inputBytes)
        {
            string returnString = null;

            using(MemoryStream outStream = new MemoryStream()) {
                // Decompress
                SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
                using(MemoryStream compressedStream = new MemoryStream()) {
                    using(BinaryWriter writer = new BinaryWriter(compressedStream)) {
                        writer.Write(inputBytes);
                        // The position must be rewound because writing left it at the end, and the
                        // reader would otherwise see no data.
                        compressedStream.Position = 0;
                        using(BinaryReader addinReader = new BinaryReader(compressedStream)) {
                            long decompressedDataLength = 0;
                            byte[] decodeData = new byte[5];
                            byte[] buffer = new byte[8];

                            // The first 5 bytes are the coder properties written by compress, and
                            // the next 8 are the original byte count.
                            addinReader.Read(decodeData, 0, 5);  // 5byte 읽기
                            addinReader.Read(buffer, 0, 8);  // 파일크기 따로 저장한것 읽기
                            decoder.SetDecoderProperties(decodeData);
                            decompressedDataLength = BitConverter.ToInt64(buffer, 0);
                            // After the 13 header bytes the stream sits on the compressed data,
                            // and decoding stops once the stored byte count has been produced.
                            decoder.Code(compressedStream, outStream, inputBytes.Length, decompressedDataLength, null);

                            var returnData = outStream.ToArray();
                            // Encoding.Unicode reads the bytes as UTF-16, matching the
                            // two-bytes-per-char copy in compress.
                            returnString = Encoding.Unicode.GetString(returnData);
                        }
                    }
                }
            }

            return returnString;
        }
        #endregion Func
}
}
