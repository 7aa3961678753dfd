// Stands in for the SevenZipSharp library (not served here): the progress event data its
// extractor reports, with only the member the launcher reads.
using System;

namespace SevenZip
{
    public class PercentDoneEventArgs : EventArgs
    {
        public PercentDoneEventArgs(byte percentDone)
        {
            PercentDone = percentDone;
        }

        /// <summary>Work done so far, 0 to 100.</summary>
        public byte PercentDone { get; }
    }
}
