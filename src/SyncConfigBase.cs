/*
 * Builds, once in the static constructor, the shared channel layouts that sync configurations can
 * assign as default group settings. Each layout is a list of channel-index arrays, one array per
 * group. Sides interleaves alternate channels into left and right groups, and Pairs joins
 * neighbouring channels. Subclasses supply SetConfig and SetConfigDefault.
 */
using System.Collections.Generic;
using System.Windows;
using ACME;
using ACME.Data;
using ACME.ViewModel;

namespace ACME
{
    public abstract class SyncConfigBase : ISyncConfig
    {
        public static List<uint[]> unset;

        public static List<uint[]> g2_lt8;

        public static List<uint[]> g2_eq8;

        public static List<uint[]> g3_eq8;

        public static List<uint[]> g4_eq8;

        public static List<uint[]> g4_eq8_lr;

        public static List<uint[]> g4_gt8;

        public static List<uint[]> g6_gt8_ac;

        public static List<uint[]> g2_eq10_ac;

        public static List<uint[]> g6_gt8;

        public static List<uint[]> g9_18;

        static SyncConfigBase()
        {
            // Sides(6, 2) gives {0,2,4} {1,3,5}, and Sides(12, 6) gives {0,2} {1,3} {4,6} {5,7}
            // {8,10} {9,11}.
            g2_lt8 = Sides(6, 2);
            g2_eq8 = Sides(8, 2);
            g4_eq8 = Sides(8, 4);
            g4_eq8_lr = Pairs(8);
            g6_gt8 = Sides(12, 6);
            g6_gt8_ac = Pairs(12);
            g2_eq10_ac = Sides(10, 2);
        }

        /// <summary>
        /// Same-side neighbours, a left group and a right group in turn: (8, 4) gives {0,2} {1,3} {4,6} {5,7}.
        /// </summary>
        private static List<uint[]> Sides(uint channels, uint groups)
        {
            var layout = new List<uint[]>();
            // Size rounds down, so when channels is not a multiple of groups the leftover channels
            // appear in no group.
            uint size = channels / groups;
            for (uint g = 0; g < groups; g++)
            {
                var group = new uint[size];
                for (uint i = 0; i < size; i++)
                {
                    // Each two groups share a block of 2*size channels, and odd g starts one
                    // channel later. For (12, 6), g = 4 starts at 4/2*2*2 = 8, giving {8,10}.
                    group[i] = g / 2 * size * 2 + g % 2 + i * 2;
                }
                layout.Add(group);
            }
            return layout;
        }

        /// <summary>
        /// Each left channel with its right neighbour: {0,1} {2,3} ...
        /// </summary>
        private static List<uint[]> Pairs(uint channels)
        {
            var layout = new List<uint[]>();
            // With an odd channel count, the last channel gets no pair.
            for (uint n = 0; n < channels / 2; n++)
            {
                layout.Add(new uint[] { n * 2, n * 2 + 1 });
            }
            return layout;
        }

        public abstract void SetConfig(MainViewModel mainVm);

        public abstract void SetConfigDefault(MainViewModel mainVm, uint channelCount);
    }
}
