using System;

namespace TELRARA.Framework.Util
{
    public class StreamWithProgress
    {
        /// <summary>
        /// Progress of a stream copy: bytes copied so far of the total.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Both values are set once here, and the private setters keep handlers from changing
            /// them.
            /// </summary>
            public ProgressChangedEventArgs(int copied, long total)
            {
                Copied = copied;
                Total = total;
            }

            public int Copied { get; private set; }

            public long Total { get; private set; }
        }
    }
}
