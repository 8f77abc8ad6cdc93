/*
 * Decodes fixed-width symbols bit by bit through a binary tree of adaptive bit models, read from
 * the SevenZip range decoder.
 */
namespace SevenZip.Compression.RangeCoder
{
	internal struct BitTreeDecoder
	{
		private BitDecoder[] Models;

		private int NumBitLevels;

		public BitTreeDecoder(int numBitLevels)
		{
			NumBitLevels = numBitLevels;
			// Node 1 is the root and node i has children 2i and 2i+1, so 2^n entries hold every
			// node and slot 0 stays empty.
			Models = new BitDecoder[1 << numBitLevels];
		}

		public void Init()
		{
			for (uint index = 1u; index < 1 << NumBitLevels; index++)
			{
				Models[index].Init();
			}
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint index = 1u;
			for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
			{
				index = (index << 1) + Models[index].Decode(rangeDecoder);
			}
			// After n steps, index lies in [2^n, 2^(n+1)), and subtracting 2^n leaves the symbol.
			// For n = 3, bits 1, 0, 1 give index 13 and symbol 5.
			return index - (1u << NumBitLevels);
		}

		public uint ReverseDecode(Decoder rangeDecoder)
		{
			uint index = 1u;
			uint symbol = 0u;
			for (int i = 0; i < NumBitLevels; i++)
			{
				uint bit = Models[index].Decode(rangeDecoder);
				index <<= 1;
				index += bit;
				// The first decoded bit becomes bit 0, so bits 1, 1, 0 give symbol 3.
				symbol |= bit << i;
			}
			return symbol;
		}

		/// <summary>
		/// Same walk over a caller-supplied array, where node k of the tree sits at
		/// Models[startIndex + k].
		/// </summary>
		public static uint ReverseDecode(BitDecoder[] Models, uint startIndex, Decoder rangeDecoder, int NumBitLevels)
		{
			uint index = 1u;
			uint symbol = 0u;
			for (int i = 0; i < NumBitLevels; i++)
			{
				uint bit = Models[startIndex + index].Decode(rangeDecoder);
				index <<= 1;
				index += bit;
				symbol |= bit << i;
			}
			return symbol;
		}
	}
}
