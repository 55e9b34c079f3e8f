using System;
using Newtonsoft.Json;

namespace garvoVo.BaseLogic.Tools
{
    /// <summary>
    /// Seeded pseudo-random generator that gives the same sequence for the same seed on every
    /// machine and runtime, so a game rebuilt from its seed deals the same boards, bags and path.
    /// It is the subtractive (lagged Fibonacci) generator in the form Knuth describes: a table of
    /// 55 numbers where each new number is the difference of two earlier ones modulo 2^31 - 1.
    /// Its state is serialized with the game, so a sent or stored game draws on from where it was.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CoreClrRandom
    {
        const int Modulus = int.MaxValue;
        const int SeedBase = 161803398;

        [JsonProperty] int[] table = new int[56];
        [JsonProperty] int next;
        [JsonProperty] int nextLagged;

        [JsonConstructor]
        CoreClrRandom()
        {
        }

        public CoreClrRandom(int seed)
        {
            int value = SeedBase - (seed == int.MinValue ? int.MaxValue : Math.Abs(seed));
            table[55] = value;
            int previous = 1;
            // Spread the seed over the table in the order 21, 42, 8, ... (21 * i modulo 55).
            for (int i = 1; i < 55; i++)
            {
                int index = (21 * i) % 55;
                table[index] = previous;
                previous = value - previous;
                if (previous < 0)
                {
                    previous += Modulus;
                }
                value = table[index];
            }
            // Warm the table up so nearby seeds give unrelated sequences.
            for (int round = 0; round < 4; round++)
            {
                for (int i = 1; i < 56; i++)
                {
                    table[i] -= table[1 + (i + 30) % 55];
                    if (table[i] < 0)
                    {
                        table[i] += Modulus;
                    }
                }
            }
            next = 0;
            nextLagged = 31;
        }

        /// <summary>
        /// A number from 0 up to, not including, int.MaxValue.
        /// </summary>
        public int Next()
        {
            if (++next >= 56)
            {
                next = 1;
            }
            if (++nextLagged >= 56)
            {
                nextLagged = 1;
            }
            int value = table[next] - table[nextLagged];
            if (value < 0)
            {
                value += Modulus;
            }
            table[next] = value;
            return value;
        }

        /// <summary>
        /// A number from 0 up to, not including, maxValue.
        /// </summary>
        public int Next(int maxValue)
        {
            return (int)(NextDouble() * maxValue);
        }

        /// <summary>
        /// A number from 0.0 up to, not including, 1.0.
        /// </summary>
        public double NextDouble()
        {
            return Next() * (1.0 / Modulus);
        }

        public void NextBytes(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = (byte)(Next() >> 23);
            }
        }
    }
}
