using System.Collections.Generic;
using System.Windows;
using ACME;
using ACME.Data;
using ACME.ViewModel;

namespace ACME
{
    /// <summary>
    /// Holds shared default grouping tables as lists of uint arrays; subclasses supply the
    /// view-model settings through SetConfig and SetConfigDefault.
    /// </summary>
    public abstract class SyncConfigBase : ISyncConfig
    {
        /// <summary>
        /// These statics start null here, so any reader gets null until something assigns them.
        /// </summary>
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

        public abstract void SetConfig(MainViewModel mainVm);

        public abstract void SetConfigDefault(MainViewModel mainVm, uint channelCount);
    }
}
