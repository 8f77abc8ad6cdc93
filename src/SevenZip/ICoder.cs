namespace SevenZip
{
	using System;

	public interface ICodeProgress
	{
		/// <summary>
		/// Callback progress.
		/// </summary>
		/// <param name="inSize">
		/// Input size. -1 if unknown.
		/// </param>
		/// <param name="outSize">
		/// Output size. -1 if unknown.
		/// </param>
		void SetProgress(long inSize, long outSize);
	};

	public interface ICoder
	{
		/// <summary>
		/// Codes streams.
		/// </summary>
		/// <param name="inStream">
		/// input Stream.
		/// </param>
		/// <param name="outStream">
		/// output Stream.
		/// </param>
		/// <param name="inSize">
		/// input Size. -1 if unknown.
		/// </param>
		/// <param name="outSize">
		/// output Size. -1 if unknown.
		/// </param>
		/// <param name="progress">
		/// callback progress reference.
		/// </param>
		void Code(System.IO.Stream inStream, System.IO.Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress);
	};

	/// <summary>
	/// Provides the fields that represent properties idenitifiers for compressing.
	/// </summary>
	public interface ISetCoderProperties
	{
        /// <summary>
        /// Takes settings as two arrays: identifiers in propIDs and their values, typed only as
        /// object, in properties.
        /// </summary>
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	};
	
	
	/// <summary>
	/// Writes the coder's settings as bytes to outStream.
	/// </summary>
	public interface IWriteCoderProperties
	{    
		void WriteCoderProperties(System.IO.Stream outStream);
	}
    
	public interface ISetDecoderProperties
    {
        /// <summary>
        /// Receives settings as a byte array rather than by CoderPropID.
        /// </summary>
        void SetDecoderProperties(byte[] properties);
    }
}
