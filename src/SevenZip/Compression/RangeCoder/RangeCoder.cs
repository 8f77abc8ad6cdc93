namespace SevenZip.Compression.RangeCoder
{
	/// <summary>
	/// The LZMA range decoder: Code is the value read so far from the stream and Range the width of
	/// the current interval. Both are 32-bit; once Range drops below 2^24 one more byte is shifted in.
	/// </summary>
	internal class Decoder
	{
		public const uint kTopValue = 1u << 24;

		public uint Range;

		public uint Code;

		private System.IO.Stream Stream;

		/// <summary>
		/// The stream starts with five bytes: the first is always 0 in LZMA data, the next four fill Code.
		/// </summary>
		public void Init(System.IO.Stream stream)
		{
			Stream = stream;
			Code = 0;
			Range = 0xFFFFFFFF;
			for (int i = 0; i < 5; i++)
			{
				Code = (Code << 8) | (byte)Stream.ReadByte();
			}
		}

		public void Normalize()
		{
			while (Range < kTopValue)
			{
				Code = (Code << 8) | (byte)Stream.ReadByte();
				Range <<= 8;
			}
		}
	}

	/// <summary>
	/// One adaptive bit: Prob is the 11-bit probability (out of 2048) that the next bit is 0, and moves
	/// 1/32 of the way towards the bit just seen.
	/// </summary>
	internal struct BitDecoder
	{
		public const int kNumBitModelTotalBits = 11;

		public const uint kBitModelTotal = 1u << kNumBitModelTotalBits;

		private const int kNumMoveBits = 5;

		private uint Prob;

		public void Init()
		{
			Prob = kBitModelTotal >> 1;
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint bound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
			uint bit;
			if (rangeDecoder.Code < bound)
			{
				rangeDecoder.Range = bound;
				Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
				bit = 0u;
			}
			else
			{
				rangeDecoder.Range -= bound;
				rangeDecoder.Code -= bound;
				Prob -= Prob >> kNumMoveBits;
				bit = 1u;
			}
			rangeDecoder.Normalize();
			return bit;
		}
	}
}
