/*
 * Builds an animated PNG from a sequence of complete PNG images held in memory. AddFrame checks
 * each image's signature. From the first image it takes the IHDR and keeps its IDAT chunks as the
 * default image. For every later image it rewraps the IDAT data as fdAT chunks, and each frame
 * also gets an fcTL. One counter, m_currSequence, numbers fcTL and fdAT chunks in the order they
 * are created. Save then writes the signature, IHDR, acTL, each frame's fcTL and data chunks, and
 * IEND, computing each CRC as it serializes.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace APNG
{
    public class Encoder
    {
        /// <summary>
        /// These are the eight bytes that open a PNG stream. AddFrame matches input against them
        /// and Save writes them first.
        /// </summary>
        private readonly byte[] PNG_SIGNATURE = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };

        #region Internal Classes

        /// <summary>
        /// Base for chunk serialization. Subclasses report their data size through Length and lay
        /// out length, type, fields and CRC in GetBytes. TryCreate parses a chunk at an offset and
        /// returns true only when the stored CRC matches.
        /// </summary>
        private abstract class Chunk //Not supporting Chunk Safe-to-copy property
        {
            /// <summary>
            /// Length in bytes of chunk
            /// </summary>
            public int ChunkSize { get { return 4 + 4 + (int)Length + 4; } } //Length bytes + Type bytes + Data bytes + CRC bytes
            /// <summary>
            /// Length in bytes of only data
            /// </summary>
            public virtual uint Length { get { return 0; } }

            public virtual byte[] GetBytes()
            {
                return null;
            }

            public virtual bool TryCreate(byte[] chunk, int offset)
            {
                return false;
            }

            /// <summary>
            /// Reads the 4-byte data length at offset and adds 12 for the length, type and CRC
            /// fields. AddFrame uses it to step from chunk to chunk.
            /// </summary>
            public static int GetChunkSize(byte[] chunk, int offset)
            {
                return (int)ByteConverter.ToUInt32(chunk, offset) + 12; //Length + Name + Data + CRC
            }
            /// <summary>
            /// Compares the 4-byte type that follows the length field against a type constant.
            /// </summary>
            public static bool IsChunkType(byte[] chunk, int offset, uint name)
            {
                return (ByteConverter.ToUInt32(chunk, offset + 4) == name);
            }
        }
        /// <summary>
        /// Image header: width, height and five format bytes, 13 data bytes in all. Its width and
        /// height feed every frame's fcTL.
        /// </summary>
        private class IHDR : Chunk
        {
            /// <summary>
            /// Unsigned integer (1229472850)
            /// </summary>
            public const uint Name = 0x49484452;

            /// <summary>
            /// Pixel columns
            /// </summary>
            public uint Width;
            /// <summary>
            /// Pixel rows
            /// </summary>
            public uint Height;

            /// <summary>
            /// Available : 1,2,4,8,16 Based on color type.
            /// </summary>
            public byte BitDepth;
            /// <summary>
            /// Available : 0,2,3,4,6
            /// </summary>
            public byte ColourType;
            /// <summary>
            /// Must be 0 for PNG Specification 1.2
            /// </summary>
            public byte CompressionMethod;
            /// <summary>
            /// Must be 0 for PNG Specification 1.2
            /// </summary>
            public byte FilterMethod;
            /// <summary>
            /// Available : 0=None 1=Adam7
            /// </summary>
            public byte InterlaceMethod;

            public override byte[] GetBytes()
            {
                // 13 data bytes plus 12 gives a 25-byte array. Fields start after the 8-byte
                // length-and-type prefix, so Width is at 8 and InterlaceMethod at 20.
                byte[] arr = new byte[ChunkSize];
                ByteConverter.GetBytes(Length).CopyTo(arr, 0);
                ByteConverter.GetBytes(Name).CopyTo(arr, 4);
                ByteConverter.GetBytes(Width).CopyTo(arr, 4 + 4);
                ByteConverter.GetBytes(Height).CopyTo(arr, 4 + 4 + 4);
                ByteConverter.GetBytes(BitDepth).CopyTo(arr, 4 + 4 + 4 + 4);
                ByteConverter.GetBytes(ColourType).CopyTo(arr, 4 + 4 + 4 + 4 + 1);
                ByteConverter.GetBytes(CompressionMethod).CopyTo(arr, 4 + 4 + 4 + 4 + 1 + 1);
                ByteConverter.GetBytes(FilterMethod).CopyTo(arr, 4 + 4 + 4 + 4 + 1 + 1 + 1);
                ByteConverter.GetBytes(InterlaceMethod).CopyTo(arr, 4 + 4 + 4 + 4 + 1 + 1 + 1 + 1);
                CRC.Make(ref arr);
                return arr;
            }

            /// <summary>
            /// Parses straight into this instance's fields, so they are overwritten even when the
            /// CRC check at the end then fails.
            /// </summary>
            public override bool TryCreate(byte[] chunk, int offset)
            {
                uint length = ByteConverter.ToUInt32(chunk, offset);
                // A length other than 13 rejects the chunk before any field is read.
                if (this.Length != length)
                    return false;
                if (!IsChunkType(chunk, offset, Name))
                    return false;
                Width = ByteConverter.ToUInt32(chunk, offset + 4 + 4);
                Height = ByteConverter.ToUInt32(chunk, offset + 4 + 4 + 4);
                BitDepth = chunk[offset + 4 + 4 + 4 + 4];
                ColourType = chunk[offset + 4 + 4 + 4 + 4 + 1];
                CompressionMethod = chunk[offset + 4 + 4 + 4 + 4 + 1 + 1];
                FilterMethod = chunk[offset + 4 + 4 + 4 + 4 + 1 + 1 + 1];
                InterlaceMethod = chunk[offset + 4 + 4 + 4 + 4 + 1 + 1 + 1 + 1];

                // ChunkSize - 8 is the type plus data, 17 bytes. The stored CRC follows the data
                // at offset + 21.
                var crc = CRC.Calculate(chunk, offset + 4, ChunkSize - 8);
                var crcVal = ByteConverter.ToUInt32(chunk, (int)(offset + 4 + 4 + Length));
                return crc == crcVal;
            }

            public override uint Length { get { return 13; } }
        }
        /// <summary>
        /// Animation control: frame count and play count, 8 data bytes. Save fills NumFrames from
        /// the frame list, and NumPlays is set through Repeat.
        /// </summary>
        private class acTL : Chunk
        {
            /// <summary>
            /// Unsigned integer (1633899596)
            /// </summary>
            public const uint Name = 0x6163544C;

            /// <summary>
            /// Desired total frames
            /// </summary>
            public uint NumFrames;
            /// <summary>
            /// Number of existing loops for encoding, 0=endless
            /// </summary>
            public uint NumPlays;

            public override byte[] GetBytes()
            {
                // 8 data bytes make a 20-byte chunk, with NumFrames at 8, NumPlays at 12 and the
                // CRC at 16.
                byte[] arr = new byte[ChunkSize];
                ByteConverter.GetBytes(Length).CopyTo(arr, 0);
                ByteConverter.GetBytes(Name).CopyTo(arr, 4);
                ByteConverter.GetBytes(NumFrames).CopyTo(arr, 4 + 4);
                ByteConverter.GetBytes(NumPlays).CopyTo(arr, 4 + 4 + 4);
                CRC.Make(ref arr);
                return arr;
            }

            public override bool TryCreate(byte[] chunk, int offset)
            {
                if (this.Length != ByteConverter.ToUInt32(chunk, offset))
                    return false;
                if (!IsChunkType(chunk, offset, Name))
                    return false;
                NumFrames = ByteConverter.ToUInt32(chunk, offset + 4 + 4);
                NumPlays = ByteConverter.ToUInt32(chunk, offset + 4 + 4 + 4);

                var crc = CRC.Calculate(chunk, offset + 4, ChunkSize - 8);
                var crcVal = ByteConverter.ToUInt32(chunk, (int)(offset + 4 + 4 + Length));
                return crc == crcVal;
            }

            public override uint Length { get { return 8; } }
        }
        /// <summary>
        /// Per-frame control, 26 data bytes (38 with framing). It holds a sequence number, size,
        /// offset, a delay fraction in seconds, and dispose and blend bytes.
        /// </summary>
        private class fcTL : Chunk
        {
            /// <summary>
            /// Unsigned integer (1717785676)
            /// </summary>
            public const uint Name = 0x6663544C;

            /// <summary>
            /// Sequence number
            /// </summary>
            public uint SequenceNum;
            /// <summary>
            /// Rendering dimensions : width
            /// </summary>
            public uint Width;
            /// <summary>
            /// Rendering dimensions : height
            /// </summary>
            public uint Height;
            /// <summary>
            /// In pixels (must be 0 for frame 0)
            /// </summary>
            public uint XOffset;
            /// <summary>
            /// In pixels (must be 0 for frame 0)
            /// </summary>
            public uint YOffset;
            /// <summary>
            /// Delay numerator (0 if xNum is 0)
            /// </summary>
            public ushort DelayNum;
            /// <summary>
            /// Delay denominator (0 means 100)
            /// </summary>
            public ushort DelayDen;
            /// <summary>
            /// Available : 
            /// 0_APNG_DISPOSE_OP_NONE (Keep frame)
            /// 1_APNG_DISPOSE_OP_BACKGROUND (No frame)
            /// 2_APNG_DISPOSE_OP_PREVIOUS (Keep only previous frame)
            /// </summary>
            public byte DisposeOp;
            /// <summary>
            /// 0_APNG_BLEND_OP_SOURCE, 1_APNG_BLEND_OP_OVER
            /// </summary>
            public byte BlendOp;

            public override byte[] GetBytes()
            {
                // SequenceNum lands at 8, DelayNum at 28, DelayDen at 30, DisposeOp at 32, BlendOp
                // at 33 and the CRC at 34.
                byte[] arr = new byte[ChunkSize];
                ByteConverter.GetBytes(Length).CopyTo(arr, 0);
                ByteConverter.GetBytes(Name).CopyTo(arr, 4);
                ByteConverter.GetBytes(SequenceNum).CopyTo(arr, 4 + 4);
                ByteConverter.GetBytes(Width).CopyTo(arr, 4 + 4 + 4);
                ByteConverter.GetBytes(Height).CopyTo(arr, 4 + 4 + 4 + 4);
                ByteConverter.GetBytes(XOffset).CopyTo(arr, 4 + 4 + 4 + 4 + 4);
                ByteConverter.GetBytes(YOffset).CopyTo(arr, 4 + 4 + 4 + 4 + 4 + 4);
                ByteConverter.GetBytes(DelayNum).CopyTo(arr, 4 + 4 + 4 + 4 + 4 + 4 + 4);
                ByteConverter.GetBytes(DelayDen).CopyTo(arr, 4 + 4 + 4 + 4 + 4 + 4 + 4 + 2);
                ByteConverter.GetBytes(DisposeOp).CopyTo(arr, 4 + 4 + 4 + 4 + 4 + 4 + 4 + 2 + 2);
                ByteConverter.GetBytes(BlendOp).CopyTo(arr, 4 + 4 + 4 + 4 + 4 + 4 + 4 + 2 + 2 + 1);
                CRC.Make(ref arr);
                return arr;
            }
            public override bool TryCreate(byte[] chunk, int offset)
            {
                if (this.Length != ByteConverter.ToUInt32(chunk, offset))
                    return false;
                if (!IsChunkType(chunk, offset, Name))
                    return false;
                SequenceNum = ByteConverter.ToUInt32(chunk, offset + 4 + 4);
                Width = ByteConverter.ToUInt32(chunk, offset + 4 + 4 + 4);
                Height = ByteConverter.ToUInt32(chunk, offset + 4 + 4 + 4 + 4);
                XOffset = ByteConverter.ToUInt32(chunk, offset + 4 + 4 + 4 + 4 + 4);
                YOffset = ByteConverter.ToUInt32(chunk, offset + 4 + 4 + 4 + 4 + 4 + 4);
                DelayNum = ByteConverter.ToUInt16(chunk, offset + 4 + 4 + 4 + 4 + 4 + 4 + 4);
                DelayDen = ByteConverter.ToUInt16(chunk, offset + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 2);
                DisposeOp = chunk[offset + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 2 + 2];
                BlendOp = chunk[offset + 4 + 4 + 4 + 4 + 4 + 4 + 4 + 2 + 2 + 1];

                var crc = CRC.Calculate(chunk, offset + 4, ChunkSize - 8);
                var crcVal = ByteConverter.ToUInt32(chunk, (int)(offset + 4 + 4 + Length));
                return crc == crcVal;
            }

            public override uint Length { get { return 26; } }
        }
        /// <summary>
        /// Compressed data of the default image. Length follows Data, so Data must be set before
        /// ChunkSize or GetBytes is used.
        /// </summary>
        private class IDAT : Chunk
        {
            /// <summary>
            /// Unsigned integer (1229209940)
            /// </summary>
            public const uint Name = 0x49444154;

            public byte[] Data; //Length = (Chunks Length - 12)

            public override byte[] GetBytes()
            {
                byte[] arr = new byte[ChunkSize];
                ByteConverter.GetBytes(Length).CopyTo(arr, 0);
                ByteConverter.GetBytes(Name).CopyTo(arr, 4);
                Data.CopyTo(arr, 4 + 4);
                CRC.Make(ref arr);
                return arr;
            }
            public override bool TryCreate(byte[] chunk, int offset)
            {
                // Unlike the fixed-size chunks, the length is taken from the input rather than
                // checked against a constant.
                uint length = ByteConverter.ToUInt32(chunk, offset);
                if (!IsChunkType(chunk, offset, Name))
                    return false;
                Data = new byte[length];
                System.Array.Copy(chunk, offset + 4 + 4, Data, 0, length);

                // Data is assigned by now, so ChunkSize - 8 equals length + 4, the type and data
                // bytes.
                var crc = CRC.Calculate(chunk, offset + 4, ChunkSize - 8);
                var crcVal = ByteConverter.ToUInt32(chunk, (int)(offset + 4 + 4 + length));
                return crc == crcVal;
            }

            public override uint Length { get { return (uint)Data.Length; } }
        }
        /// <summary>
        /// Frame data for frames after the first: a 4-byte sequence number followed by the
        /// compressed data, so Length is Data.Length + 4.
        /// </summary>
        private class fdAT : Chunk
        {
            /// <summary>
            /// Unsigned integer (1717846356)
            /// </summary>
            public const uint Name = 0x66644154;

            /// <summary>
            /// Sequence number
            /// </summary>
            public uint SequenceNum;
            /// <summary>
            /// Frame data
            /// </summary>
            public byte[] Data; //Length = (Chunks Length - 16)

            public override byte[] GetBytes()
            {
                byte[] arr = new byte[ChunkSize];
                ByteConverter.GetBytes(Length).CopyTo(arr, 0);
                ByteConverter.GetBytes(Name).CopyTo(arr, 4);
                ByteConverter.GetBytes(SequenceNum).CopyTo(arr, 4 + 4);
                // Data follows the sequence number at offset 12, and Make writes the CRC at 12 +
                // Data.Length.
                Data.CopyTo(arr, 4 + 4 + 4);
                CRC.Make(ref arr);
                return arr;
            }
            public override bool TryCreate(byte[] chunk, int offset)
            {
                var length = ByteConverter.ToUInt32(chunk, offset); //Getting from size since codec may overlap
                if (!IsChunkType(chunk, offset, Name))
                {
                    // An IDAT from a plain PNG is accepted here too and copied without a sequence
                    // number; AddFrame assigns one afterwards.
                    if (!IsChunkType(chunk, offset, Encoder.IDAT.Name)) //overlappable
                        return false;
                    Data = new byte[length];
                    System.Array.Copy(chunk, offset + 4 + 4, Data, 0, length);
                }
                else
                {
                    SequenceNum = ByteConverter.ToUInt32(chunk, offset + 4 + 4);
                    Data = new byte[length];
                    // An fdAT's data starts 4 bytes later, after its sequence number.
                    System.Array.Copy(chunk, offset + 4 + 4 + 4, Data, 0, length);
                }

                // The source chunk's length field places its CRC, for an IDAT as for an fdAT.
                var crc = CRC.Calculate(chunk, offset + 4, (int)length + 4);
                var crcVal = ByteConverter.ToUInt32(chunk, (int)(offset + 4 + 4 + length));
                return crc == crcVal;
            }

            public override uint Length { get { return (uint)(4 + Data.Length); } }
        }
        /// <summary>
        /// Trailer with no data, always 12 bytes. AddFrame also uses its ChunkSize to stop scanning
        /// before an input's trailing IEND.
        /// </summary>
        private class IEND : Chunk
        {
            /// <summary>
            /// Unsigned integer (1229278788)
            /// </summary>
            public const uint Name = 0x49454E44;

            public override byte[] GetBytes()
            {
                byte[] arr = new byte[ChunkSize];
                ByteConverter.GetBytes(Length).CopyTo(arr, 0);
                ByteConverter.GetBytes(Name).CopyTo(arr, 4);
                CRC.Make(ref arr);
                return arr;
            }
            public override bool TryCreate(byte[] chunk, int offset)
            {
                if (this.Length != ByteConverter.ToUInt32(chunk, offset))
                    return false;
                if (!IsChunkType(chunk, offset, Name))
                    return false;

                var crc = CRC.Calculate(chunk, offset + 4, ChunkSize - 8);
                var crcVal = ByteConverter.ToUInt32(chunk, (int)(offset + 4 + 4 + Length));
                return crc == crcVal;
            }

            public override uint Length { get { return 0; } }
        }

        /// <summary>
        /// One animation frame: its fcTL plus the IDAT or fdAT chunks that Save writes after it.
        /// </summary>
        private class Frame
        {
            public fcTL m_frameControl = new fcTL();
            public List<Chunk> m_chunks = new List<Chunk>();
        }

        #endregion

        #region Fields

        private IHDR m_header = new IHDR();
        private acTL m_animControl = new acTL();
        private List<Frame> m_frames = new List<Frame>();
        private IEND m_trailer = new IEND();

        /// <summary>
        /// Next sequence number, shared by fcTL and fdAT chunks. It starts at 0 and only grows,
        /// except when a first frame's header is rejected.
        /// </summary>
        private uint m_currSequence;

        #endregion

        #region Properties

        /// <summary>
        /// Maps to acTL NumPlays; 0 means endless, per that field's comment.
        /// </summary>
        public int Repeat
        {
            get { return (int)m_animControl.NumPlays; }
            set { m_animControl.NumPlays = (uint)value; }
        }
        public int FPS
        {
            get
            {
                if (m_frames.Count == 0)
                    return 100; //fcTL default value : 1/100 (01/ff)
                // The delay is DelayNum/DelayDen seconds, so DelayDen/DelayNum is frames per
                // second, read from the first frame only. With AddFrame's 1/1000 this returns
                // 1000.
                return m_frames[0].m_frameControl.DelayDen / m_frames[0].m_frameControl.DelayNum;
            }
            set
            {
                // Sets DelayNum so that DelayNum/1000 seconds is one frame. For example, FPS = 30
                // gives 33.3, truncated to 33, and the getter returns 1000/33 = 30. Only frames
                // already added change; each later AddFrame sets DelayNum to 1 for its own frame.
                m_frames.ForEach(x => x.m_frameControl.DelayNum = (ushort)(1000.0f / value));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes a whole PNG file as bytes. The first accepted image supplies the IHDR, whose width
        /// and height are reused for every later frame's fcTL. Later images' own headers are not
        /// read.
        /// </summary>
        public void AddFrame(byte[] pngData)
        {
            int offset = 0;
            for (offset = 0; offset < PNG_SIGNATURE.Length; offset++)
            {
                // A mismatch logs and returns before the sequence counter moves, so no frame is
                // added.
                if (pngData[offset] != PNG_SIGNATURE[offset]) {
                    UnityEngine.Debug.Log("APNG.Encoder : png signature not a match.");
                    return;
                }
            }
            Frame frame = new Frame();
            // The fcTL takes its number before any data chunk of the same frame, so the fdAT
            // numbers assigned below come after it.
            frame.m_frameControl.SequenceNum = m_currSequence++;
            if (m_frames.Count == 0)
            { //first frame, IHDR chunk should exist
                // On success m_header holds this image's size and format for the whole animation.
                if (!m_header.TryCreate(pngData, offset))
                {
                    UnityEngine.Debug.Log("APNG.Encoder : invalid header in png.");
                    m_currSequence--; // the dropped frame's number is taken back
                    return;
                }
                // The IHDR is taken as the first chunk after the signature, at offset 8, so
                // scanning resumes at 8 + 25 = 33.
                offset += m_header.ChunkSize;
                // Walks chunk by chunk using each stored length and stops 12 bytes before the end,
                // where the input's IEND is expected. Chunks other than IDAT are skipped.
                for (; offset < pngData.Length - m_trailer.ChunkSize; offset += Chunk.GetChunkSize(pngData, offset)) //Name length byte = 4, CRC = 4
                {   //fdAT chunk can't exist before fcTL
                    if (Chunk.IsChunkType(pngData, offset, IDAT.Name))
                    {
                        IDAT idat = new IDAT();
                        idat.TryCreate(pngData, offset);
                        // Multiple IDAT chunks from one image are kept in their original order as
                        // separate chunks.
                        frame.m_chunks.Add(idat);
                    }
                }
            }
            else
            {
                // Scanning starts right after the signature, so this image's IHDR is stepped over
                // like any other non-IDAT chunk.
                for (; offset < pngData.Length - m_trailer.ChunkSize; offset += Chunk.GetChunkSize(pngData, offset)) //Name length byte = 4
                {
                    if (Chunk.IsChunkType(pngData, offset, IDAT.Name))
                    {
                        fdAT fdat = new fdAT();//Added as fdAT with SequenceNum
                        fdat.TryCreate(pngData, offset);
                        // Each data chunk takes the next number after its frame's fcTL. The first
                        // frame's fcTL gets 0 and its IDATs none; a second frame's fcTL gets 1 and
                        // its fdATs 2, 3 and so on.
                        fdat.SequenceNum = m_currSequence++;
                        frame.m_chunks.Add(fdat);
                    }
                }
            }
            // Every frame covers the full header size at offset 0.
            frame.m_frameControl.Width = m_header.Width;
            frame.m_frameControl.Height = m_header.Height;
            frame.m_frameControl.XOffset = (frame.m_frameControl.YOffset = 0);
            frame.m_frameControl.DelayNum = 1; //the number of animClocks
            frame.m_frameControl.DelayDen = 1000; //animClock duration. though ms, not 1/100s
            // Dispose op 1 is the background option listed in the fcTL field comments.
            frame.m_frameControl.DisposeOp = 1;
            m_frames.Add(frame);
        }

        /// <summary>
        /// Writes the whole animation in one pass, and FileMode.Create replaces an existing file.
        /// Frames go out in the order AddFrame added them, so sequence numbers stay ascending in
        /// the file.
        /// </summary>
        public void Save(string filename)
        {
            // NumFrames counts fcTL frames, including the first, whose IDAT data is also the
            // default image.
            m_animControl.NumFrames = (uint)m_frames.Count;
            // NumPlays keeps Repeat; zero, the default, loops endlessly.
            using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fs.Write(PNG_SIGNATURE, 0, PNG_SIGNATURE.Length);

                //IHDR main image header
                fs.Write(m_header.GetBytes(), 0, m_header.ChunkSize);

                //acTL animation control
                fs.Write(m_animControl.GetBytes(), 0, m_animControl.ChunkSize);

                // Each frame's fcTL is written before its data chunks.
                foreach (var frame in m_frames)
                {
                    //fcTL frame control
                    fs.Write(frame.m_frameControl.GetBytes(), 0, frame.m_frameControl.ChunkSize);

                    foreach (var chunk in frame.m_chunks)
                    {
                        // GetBytes returns an array exactly ChunkSize long, so the whole chunk is
                        // written.
                        fs.Write(chunk.GetBytes(), 0, chunk.ChunkSize);
                    }
                }
                //IEND Trailer
                fs.Write(m_trailer.GetBytes(), 0, m_trailer.ChunkSize);

                fs.Flush();
                fs.Close();
            }
        }
        #endregion
    }
}
