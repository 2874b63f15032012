/*
 * Finds the first offset of a byte pattern inside a byte array by comparing the pattern at each
 * possible start offset.
 */
namespace TELRARA.Framework.Util
{
    public static class ArrayHelper
    {
        /// <summary>
        /// Returns the position where <paramref name="pattern"/> first starts in <paramref name="src"/>, or -1.
        /// </summary>
        public static int GetByteArrayStartPos(byte[] src, byte[] pattern)
        {
            ValidationHelper.ValidateNotNullObject(src, "src");
            ValidationHelper.ValidateNotNullObject(pattern, "pattern");

            // The bound stops where the pattern would run past the end: a 5-byte src and a 2-byte
            // pattern try offsets 0 to 3, and a pattern longer than src tries none and gives -1.
            for (int i = 0; i <= src.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && src[i + j] == pattern[j])
                {
                    j++;
                }

                // An empty pattern matches at once, so it yields offset 0.
                if (j == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
