/*
 * Builds small one-colour PNGs in memory, feeds them to APNG.Encoder, and parses the saved file
 * back into chunks. ReadChunks checks each chunk's CRC as it walks, so any test that reads chunks
 * also checks the checksums. The assertions fix the chunk order, frame count, sequence numbers and
 * frame timing.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

public class ApngTests
{
    // A plain PNG of one colour: signature, IHDR, one IDAT, IEND.
    static byte[] MakePng(int width, int height, byte shade)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            // Every scanline opens with a filter-type byte, and 0 leaves the row unfiltered, so
            // the shade bytes that follow are the stored pixels, three per pixel.
            raw.WriteByte(0);
            for (int x = 0; x < width * 3; x++) raw.WriteByte(shade);
        }
        var packed = new MemoryStream();
        // leaveOpen is true so packed stays usable after the using block, whose disposal flushes
        // the compressed tail into it before ToArray reads it.
        using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        var ihdr = new List<byte>(APNG.ByteConverter.GetBytes((uint)width));
        ihdr.AddRange(APNG.ByteConverter.GetBytes((uint)height));
        ihdr.AddRange(new byte[] { 8, 2, 0, 0, 0 });
        WriteChunk(png, "IHDR", ihdr.ToArray());
        WriteChunk(png, "IDAT", packed.ToArray());
        WriteChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void WriteChunk(Stream s, string type, byte[] data)
    {
        // The twelve extra bytes are the four-byte length, the four-byte type and a trailing
        // four-byte CRC slot, which ReadChunks later checks.
        var chunk = new byte[data.Length + 12];
        APNG.ByteConverter.GetBytes((uint)data.Length).CopyTo(chunk, 0);
        Encoding.ASCII.GetBytes(type).CopyTo(chunk, 4);
        data.CopyTo(chunk, 8);
        APNG.CRC.Make(ref chunk);
        s.Write(chunk);
    }

    static List<(string type, byte[] data)> ReadChunks(byte[] file)
    {
        var chunks = new List<(string, byte[])>();
        for (int offset = 8; offset < file.Length;)
        {
            int length = (int)APNG.ByteConverter.ToUInt32(file, offset);
            var data = file[(offset + 8)..(offset + 8 + length)];
            // The CRC covers the type and the data, that is length + 4 bytes from offset + 4, and
            // not the length field.
            Assert.Equal(APNG.CRC.Calculate(file, offset + 4, length + 4), APNG.ByteConverter.ToUInt32(file, offset + 8 + length));
            chunks.Add((Encoding.ASCII.GetString(file, offset + 4, 4), data));
            offset += length + 12;
        }
        return chunks;
    }

    [Fact]
    public void ThreeFramesAndABadFileMakeANumberedAnimation()
    {
        var encoder = new APNG.Encoder();
        encoder.AddFrame(MakePng(4, 3, 10));
        encoder.AddFrame(Encoding.ASCII.GetBytes("not a png at all"));
        encoder.AddFrame(MakePng(4, 3, 120));
        encoder.AddFrame(MakePng(4, 3, 250));
        encoder.FPS = 10;
        encoder.Repeat = 2;
        Assert.Equal(10, encoder.FPS);
        string path = Path.GetTempFileName();
        encoder.Save(path);

        var file = File.ReadAllBytes(path);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, file[..8]);
        var chunks = ReadChunks(file);
        // The non-PNG input is absent, leaving three frames. The first is carried as IDAT and the
        // other two as fdAT, each after its own fcTL.
        Assert.Equal(new[] { "IHDR", "acTL", "fcTL", "IDAT", "fcTL", "fdAT", "fcTL", "fdAT", "IEND" }, chunks.ConvertAll(c => c.type));
        Assert.Equal(3u, APNG.ByteConverter.ToUInt32(chunks[1].data, 0));
        Assert.Equal(2u, APNG.ByteConverter.ToUInt32(chunks[1].data, 4));
        var numbers = new List<uint>();
        foreach (var (type, data) in chunks)
            if (type == "fcTL" || type == "fdAT") numbers.Add(APNG.ByteConverter.ToUInt32(data, 0));
        // fcTL and fdAT share one running sequence number from 0, and IDAT takes none, so five
        // chunks give 0 to 4.
        Assert.Equal(new uint[] { 0, 1, 2, 3, 4 }, numbers);
        // fcTL: 100/1000 s per frame for 10 FPS.
        Assert.Equal(100, APNG.ByteConverter.ToUInt16(chunks[2].data, 20));
        // Offset 20 lies past the sequence number, width, height and x and y offsets, each four
        // bytes. The two-byte denominator follows at 22.
        Assert.Equal(1000, APNG.ByteConverter.ToUInt16(chunks[2].data, 22));
        // The last frame's data is the third PNG's IDAT behind its sequence number.
        var decoded = new MemoryStream();
        using (var z = new ZLibStream(new MemoryStream(chunks[7].data[4..]), CompressionMode.Decompress)) z.CopyTo(decoded);
        // Index 0 is the row's filter byte, so index 1 is the first pixel byte, and 250 shows the
        // third valid PNG's data is there.
        Assert.Equal(250, decoded.ToArray()[1]);
    }

    [Fact]
    public void ChunkRules()
    {
        // The CRC of a data-less IEND is the one every PNG ends with.
        Assert.Equal(0xAE426082u, APNG.CRC.Calculate(Encoding.ASCII.GetBytes("IEND"), 0, 4));
        // With no frames FPS is the fcTL default; a first frame with a bad header adds nothing.
        var encoder = new APNG.Encoder();
        var badHeader = MakePng(2, 2, 0);
        // Offset 12 is the first letter of the IHDR type (8 signature bytes plus the 4-byte
        // length), so the chunk now reads XHDR.
        badHeader[12] = (byte)'X';
        encoder.AddFrame(badHeader);
        Assert.Equal(100, encoder.FPS);
    }
}
