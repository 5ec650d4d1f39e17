/*
 * Core SevenZip coder contracts: stream-to-stream coding with progress reports, plus setting and
 * writing coder properties for encoders and decoders.
 */
using System.IO;

namespace SevenZip
{
    public enum CoderPropID
    {
        DefaultProp,
        DictionarySize,
        UsedMemorySize,
        Order,
        BlockSize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        MatchFinder,
        MatchFinderCycles,
        NumPasses,
        Algorithm,
        NumThreads,
        EndMarker
    }

    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }

    public interface ICoder
    {
        void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress);
    }

    public interface ISetCoderProperties
    {
        /// <summary>
        /// propIDs and properties are parallel arrays; each ID names the setting whose value sits
        /// at the same index.
        /// </summary>
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    }

    public interface ISetDecoderProperties
    {
        void SetDecoderProperties(byte[] properties);
    }

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(Stream outStream);
    }
}
