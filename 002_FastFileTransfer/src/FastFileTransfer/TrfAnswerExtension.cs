using System;

namespace FastFileTransfer
{
    internal static class TrfAnswerExtension
    {
        /// <summary>
        /// Mathematically compares two TrfAnswer bytes and returns the one with the higher value.
        /// </summary>
        /// <param name="trfAns1">First TrfAnswer</param>
        /// <param name="TrfAns2">Second TrfAnswer</param>
        /// <returns>TrfAnswer with higher value.</returns>
        public static TrfAnswer getTrfAnswerResult(TrfAnswer trfAns1, TrfAnswer TrfAns2)
        {
            // The maximum is symmetric, so both sides get the same result from swapped answers.
            // Which answer wins depends on the order of the TrfAnswer byte values.
            return (TrfAnswer)Math.Max((byte)trfAns1, (byte)TrfAns2);
        }
    }
}
