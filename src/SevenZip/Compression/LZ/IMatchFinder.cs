/*
 * Extends the window stream with sized setup, match retrieval into a caller-supplied distances
 * array, and skipping.
 */
using System;

namespace SevenZip.Compression.LZ
{
	internal interface IMatchFinder : IInWindowStream
	{
		void Create(UInt32 historySize, UInt32 keepAddBufferBefore, UInt32 matchMaxLen, UInt32 keepAddBufferAfter);
		UInt32 GetMatches(UInt32[] distances);
		void Skip(UInt32 num);
	}

}
