#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Python implementation
    /// https://stackoverflow.com/questions/3053561/how-do-i-embed-binary-data-in-specific-sections-of-pe-executables?noredirect=1&lq=1
    /// </summary>
    public class ExePayloadExtractor
    {
        private const string PayloadMarker = "QuareFenPayload";
        private const int PayloadSizeLength = 8; // sizeof(UInt64) == 8 bytes
        private const int BufferSize = 8192; // Read the file in 8KB chunks

        /// <summary>
        /// Find data inside the win exe that is preceded by marker bytes.
        /// </summary>
        /// <remarks>
        /// Depending on the data, payload size can greatly vary.
        /// This method is not originally meant for reading strings,
        /// however, when save to a string wont affect the data,
        /// it is safe to do so.
        /// </remarks>
        public byte[] FindPayload(string exeFilePath)
        {
            // Expected layout, ending at the marker: [payload][8-byte size][marker]. The scan runs
            // backwards from the end of the file, so the marker nearest the end wins; null means
            // no usable marker was found.
            byte[] payload = null;

            if (!File.Exists(exeFilePath))
            {
                throw new FileNotFoundException("The specified file does not exist.", exeFilePath);
            }    

            using (var fileStream = new FileStream(exeFilePath, FileMode.Open, FileAccess.Read))
            {
                long originalFileSize = fileStream.Length;
                byte[] markerBytes = Encoding.UTF8.GetBytes(PayloadMarker);
                int markerLength = markerBytes.Length;
                byte[] buffer = new byte[BufferSize];

                long position = originalFileSize;

                // Without a readable certificate table offset, including on big-endian machines,
                // nothing is scanned and null is returned.
                if (TryGetCertificateTableOffset(fileStream, out long certTableOffset))
                {
                    // Scanning stops after the first window whose start lies before the
                    // certificate table offset.
                    while (position >= certTableOffset)
                    {
                        // Every window after the first is shifted up by the marker length so it
                        // overlaps the previous one, and a marker split across two chunks still
                        // appears whole. Example: a 20000-byte file reads 11808..19999, then
                        // 3631..11822.
                        if (position != originalFileSize)
                            position += markerLength;

                        position = Math.Max(0, position - BufferSize);
                        // A file shorter than one buffer is read in a single partial window from
                        // offset 0.
                        int bytesToRead = (int)Math.Min(BufferSize, originalFileSize - position);

                        fileStream.Seek(position, SeekOrigin.Begin);
                        fileStream.Read(buffer, 0, bytesToRead);

                        // Searching from the highest index down picks the marker closest to the
                        // end of the window.
                        for (int i = bytesToRead - markerLength; i >= 0; i--)
                        {
                            if (IsMarkerMatch(buffer, markerBytes, i))
                            {
                                long markerPosition = position + i;

                                // Read the 8-byte value (int64) before the marker to get the size of the stashed data
                                fileStream.Seek(markerPosition - PayloadSizeLength, SeekOrigin.Begin);
                                byte[] sizeBuffer = new byte[PayloadSizeLength];
                                fileStream.Read(sizeBuffer, 0, PayloadSizeLength);
                                // BitConverter uses machine byte order; big-endian machines were
                                // already turned away, so the size is read as little-endian.
                                long stashedDataSize = BitConverter.ToInt64(sizeBuffer, 0);

                                // Calculate the start of the stashed data, which precedes the size value
                                long payloadStartPosition = markerPosition - PayloadSizeLength - stashedDataSize;

                                // A size larger than the bytes before it gives a negative start.
                                // Such a marker is skipped, and the scan goes on with the earlier
                                // offsets of this window.
                                if (payloadStartPosition < 0)
                                    continue;

                                payload = new byte[stashedDataSize];

                                // Read the stashed data
                                fileStream.Seek(payloadStartPosition, SeekOrigin.Begin);
                                fileStream.Read(payload, 0, (int)stashedDataSize);

                                return payload;
                            }
                        }
                    }
                }
            }

            return null;
        }

        // Extract the certificate table offset from the PE header
        private bool TryGetCertificateTableOffset(FileStream fileStream, out long certTableOffset)
        {
            // Reads from the stream's current position, which is 0 for the fresh stream
            // FindPayload passes in. Returns false when a field can't be read or the offset is 0.
            certTableOffset = 0;

            if (!BitConverter.IsLittleEndian)
            {
                return false;
            }

            // Seek to the PE header
            // This is an approximate method. A PE header should be found, but this assumes that the first matching PE header found is the correct one. 
            // Isolating the correct PE header might be best done by going through the structure of the PE file.

            // Search for the PE signature either in the MZ DOS header
            bool peSignatureFound = false;
            while (true)
            {
                int byteRead = fileStream.ReadByte();
                if (byteRead == -1)
                {
                    return false; // End of file reached without finding the PE signature
                }

                // Check if the byte is 'P'
                if (byteRead == 'P')
                {
                    int nextByte = fileStream.ReadByte();
                    if (nextByte == 'E')
                    {
                        int nextByte2 = fileStream.ReadByte();
                        if (nextByte2 == 0)
                        {
                            int nextByte3 = fileStream.ReadByte();
                            if (nextByte3 == 0)
                            {
                                peSignatureFound = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (!peSignatureFound)
            {
                return false;
            }

            // The two bytes after "PE\0\0" are the COFF header's Machine field; the stream ends up
            // just past it.
            byte[] machineBytes = new byte[2];
            if (fileStream.Read(machineBytes, 0, 2) != 2)
            {
                return false;
            }

            ushort machine = BitConverter.ToUInt16(machineBytes, 0);

            int dataDirectoryOffset;
            // 0x8664 (x64) and 0xAA64 (ARM64) have a PE32+ optional header, 0x14C is x86 with PE32.
            // Any other machine throws rather than returning false.
            if (machine == 0x8664 || machine == 0xAA64)
            {
                // 20-byte COFF header + 112 bytes of PE32+ optional fields + 4 directory entries
                // of 8 bytes = 164 from the Machine field to the Certificate Table entry.
                dataDirectoryOffset = 164;
            }
            else if (machine == 0x14c)
            {
                // 20 + 96 bytes of PE32 optional fields + 4 × 8 = 148.
                dataDirectoryOffset = 148;
            }
            else
            {
                throw new InvalidDataException($"Unsupported machine type 0x{machine:X4} while parsing PE header. Expected 0x{0x14C:X4} or 0x{0x8664:X4}.");
            }

            // Minus 2 because the Machine field has already been consumed.
            fileStream.Seek(dataDirectoryOffset - 2, SeekOrigin.Current); // Move to the offset field of Certificate Table
            byte[] certOffsetBuffer = new byte[sizeof(int)];
            if (fileStream.Read(certOffsetBuffer, 0, certOffsetBuffer.Length) != certOffsetBuffer.Length)
            {
                return false;
            }

            // The Certificate Table entry holds a file offset, not an RVA, so it is compared with
            // stream positions directly.
            certTableOffset = BitConverter.ToUInt32(certOffsetBuffer, 0);
            return certTableOffset > 0;
        }

        private bool IsMarkerMatch(byte[] buffer, byte[] markerBytes, int position)
        {
            for (int j = 0; j < markerBytes.Length; j++)
            {
                if (buffer[position + j] != markerBytes[j])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
