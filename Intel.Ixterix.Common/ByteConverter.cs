namespace Intel.Ixterix.Common
{
    using System;

    /// <summary>
    /// Stores the values for a certain quantity of storage.
    /// </summary>
    public static class ByteConverter
    {
        /// <summary>
        /// Simplifies a bytes value.
        /// </summary>
        /// <param name="bytes">A size in bytes.</param>
        /// <returns>A structure containing a double precision value with an Extension (B, KB, MB, etc.)</returns>
        public static SimplifiedByte SimplifyBytes(long bytes)
        {
            // Each BytesExtension value is used as the power of 1024 for its unit, in the order
            // Enum.GetValues returns them.
            Array extensions = Enum.GetValues(typeof(BytesExtension));
            SimplifiedByte result = new SimplifiedByte()
                {
                    Value = bytes,
                    Extension = BytesExtension.B
                };

            foreach (int extension in extensions)
            {
                // Example: 1536 bytes gives 1536 / 1024^1 = 1.5 at extension 1, so the result is
                // 1.5 in that unit.
                double value = bytes / Math.Pow(1024, extension);
                if (value >= 1 && value < 1024)
                {
                    result = new SimplifiedByte()
                    {
                        Value = value,
                        Extension = ((BytesExtension)extension)
                    };
                    break;
                }
            }

            // When no unit gives a value in [1, 1024), for example 0 or negative bytes, the raw
            // count is returned with B.
            return result;
        }

        /// <summary>
        /// Simplifies a Megabytes value.
        /// </summary>
        /// <param name="megabytes">A quantity of megabytes.</param>
        /// <returns>A structure containing a double precision value representing the simplified quantity with the appropriate metric extension.</returns>
        public static SimplifiedByte SimplifyMegabytes(double megabytes)
        {
            // Fractions of a byte are truncated; 0.5 megabytes becomes 524288 bytes before
            // simplifying.
            return SimplifyBytes((long)(megabytes * Math.Pow(1024, 2)));
        }
    }
}
