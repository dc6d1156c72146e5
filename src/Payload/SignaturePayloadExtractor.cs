#nullable enable

namespace QuareFen.AppCenter.Payload
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Reads a stamp carried in an exe's Authenticode signature: an extra certificate in the
    /// PKCS#7 SignedData of the PE certificate table, whose extension holds the stamp bytes. The
    /// file is parsed directly, so no Windows API is needed.
    /// </summary>
    public static class SignaturePayloadExtractor
    {
        private const ushort WinCertTypePkcsSignedData = 0x0002;
        private const int CertificateTableDirectoryIndex = 4;
        private const int TrustENoSignature = unchecked((int)0x800B0100);
        private const int CryptENotFound = unchecked((int)0x80092004);

        /// <summary>
        /// Returns the raw value of the extension extensionOid of the signature's certificate whose
        /// subject is certSubjectName. A file without a signature, or a signature without that
        /// certificate, throws CertificateNotFoundException; a certificate without the extension
        /// throws KeyNotFoundException.
        /// </summary>
        public static byte[] ReadStampFromFile(string filePath, string certSubjectName, string extensionOid)
        {
            byte[] signedData = ReadSignedData(filePath)
                ?? throw new CertificateNotFoundException($"File '{filePath}' has no Authenticode signature.", TrustENoSignature);

            var signedCms = new SignedCms();
            signedCms.Decode(signedData);

            X509Certificate2 certificate = signedCms.Certificates
                .Cast<X509Certificate2>()
                .FirstOrDefault(x => string.Equals(x.Subject, certSubjectName, StringComparison.Ordinal))
                ?? throw new CertificateNotFoundException($"The signature of file '{filePath}' has no certificate '{certSubjectName}'.", CryptENotFound);

            X509Extension extension = certificate.Extensions[extensionOid]
                ?? throw new KeyNotFoundException($"Certificate '{certSubjectName}' has no extension '{extensionOid}'");

            return extension.RawData;
        }

        /// <summary>
        /// The PKCS#7 SignedData of the first WIN_CERTIFICATE entry of that type in the PE
        /// certificate table, or null when the file has no such entry. A file that is not a PE
        /// throws InvalidDataException.
        /// </summary>
        private static byte[]? ReadSignedData(string filePath)
        {
            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var reader = new BinaryReader(fileStream);

            // The DOS header starts with "MZ" and keeps the offset of the PE signature at 0x3C.
            if (fileStream.Length < 0x40 || reader.ReadUInt16() != 0x5A4D)
            {
                throw new InvalidDataException($"File '{filePath}' is not a PE file.");
            }

            fileStream.Seek(0x3C, SeekOrigin.Begin);
            long peHeaderOffset = reader.ReadUInt32();
            if (peHeaderOffset + 24 > fileStream.Length)
            {
                throw new InvalidDataException($"File '{filePath}' has no PE header.");
            }

            fileStream.Seek(peHeaderOffset, SeekOrigin.Begin);
            if (reader.ReadUInt32() != 0x00004550) // "PE\0\0"
            {
                throw new InvalidDataException($"File '{filePath}' has no PE signature.");
            }

            // The optional header follows the 20-byte COFF header. Its magic tells PE32 from PE32+,
            // which differ in where the data directories start.
            long optionalHeaderOffset = peHeaderOffset + 4 + 20;
            fileStream.Seek(optionalHeaderOffset, SeekOrigin.Begin);
            ushort magic = reader.ReadUInt16();
            int numberOfRvaAndSizesOffset = magic switch
            {
                0x10B => 92,
                0x20B => 108,
                _ => throw new InvalidDataException($"File '{filePath}' has an unknown optional header magic 0x{magic:X4}.")
            };

            fileStream.Seek(optionalHeaderOffset + numberOfRvaAndSizesOffset, SeekOrigin.Begin);
            uint numberOfRvaAndSizes = reader.ReadUInt32();
            if (numberOfRvaAndSizes <= CertificateTableDirectoryIndex)
            {
                return null;
            }

            // Data directories are 8 bytes each. The certificate table's address is a file
            // offset, not an RVA.
            fileStream.Seek(CertificateTableDirectoryIndex * 8, SeekOrigin.Current);
            long certificateTableOffset = reader.ReadUInt32();
            long certificateTableSize = reader.ReadUInt32();
            if (certificateTableOffset == 0 || certificateTableSize == 0)
            {
                return null;
            }

            long certificateTableEnd = Math.Min(certificateTableOffset + certificateTableSize, fileStream.Length);
            long position = certificateTableOffset;

            // Each WIN_CERTIFICATE is dwLength, wRevision, wCertificateType and the certificate
            // bytes; entries start on 8-byte boundaries.
            while (position + 8 <= certificateTableEnd)
            {
                fileStream.Seek(position, SeekOrigin.Begin);
                uint length = reader.ReadUInt32();
                reader.ReadUInt16(); // wRevision
                ushort certificateType = reader.ReadUInt16();

                if (length < 8 || position + length > certificateTableEnd)
                {
                    break;
                }

                if (certificateType == WinCertTypePkcsSignedData)
                {
                    return reader.ReadBytes((int)length - 8);
                }

                position += (length + 7) & ~7L;
            }

            return null;
        }
    }
}
