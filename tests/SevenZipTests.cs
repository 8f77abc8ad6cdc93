using System.IO;
using SevenZip.Compression.RangeCoder;
using Xunit;

public class SevenZipTests
{
    // Five 3-bit symbols (5, 2, 7, 0, 5) coded most significant bit first, then 6 and 1 coded least
    // significant bit first with a second tree. The first bit by hand: Code = 0xAB318698 and the
    // bound is (0xFFFFFFFF >> 11) * 1024 = 0x7FFFFC00, so Code is above it and the bit is 1.
    static readonly byte[] Stream = { 0x00, 0xAB, 0x31, 0x86, 0x98, 0x67, 0x00 };

    [Fact]
    public void BitTreeDecoderReadsSymbolsFromARangeCodedStream()
    {
        var decoder = new Decoder();
        decoder.Init(new MemoryStream(Stream));
        var tree = new BitTreeDecoder(3);
        tree.Init();
        var reversed = new BitTreeDecoder(3);
        reversed.Init();

        var symbols = new uint[5];
        for (int i = 0; i < symbols.Length; i++) symbols[i] = tree.Decode(decoder);

        Assert.Equal(new uint[] { 5, 2, 7, 0, 5 }, symbols);
        Assert.Equal(6u, reversed.ReverseDecode(decoder));
        Assert.Equal(1u, reversed.ReverseDecode(decoder));
    }
}
