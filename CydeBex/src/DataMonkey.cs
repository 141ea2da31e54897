/*
 * Scrambles text one character at a time with a fixed XOR key, and holds two random-value helpers
 * that share no state.
 */
using System;
using System.Linq;

namespace CydeBex
{
    public class DataMonkey
    {
        public DataMonkey()
        {
        }

        private static bool RandomBool(Random rnd)
        {
            return rnd.NextDouble() >= 0.5;
        }


        /// <summary>
        /// Scales NextDouble's [0, 1) onto [minimum, maximum); with 2 and 5, a draw of 0.5 gives
        /// 3.5.
        /// </summary>
        private static double RandomDbl(Random rnd, double minimum, double maximum)
            => (rnd.NextDouble() * (maximum - minimum)) + minimum;

        private static readonly int[] dataPoints = new int[] { 1, 3, 9, 2 };

        public static string ConvertData(string data)
        {
            // The key is the table's sum, 15. XOR undoes itself, so 'A' (65) maps to 'N' (78), and
            // 'N' maps back to 'A'.
            var magic = dataPoints.Sum();

            string convertedData = "converted:";
            foreach (var c in data)
            {
                int val = Convert.ToInt32(c);
                val ^= magic;
                convertedData += char.ConvertFromUtf32(val);
            }

            // Drops the 10-character prefix so only the converted characters remain.
            return convertedData.Substring(10);
        }
    }
}
