/*
 * Fills in the sync-group settings of a MainViewModel for one device profile through ISyncConfig.
 * SetConfig sets fixed capability flags on the all-channel, pair and gain group view models.
 * SetConfigDefault then sizes the groups from the channel count and calls Setup on each.
 * SetConfigDefault reads UIType and UseOutputTypeMatchPolicy, so its result depends on whether
 * SetConfig ran first on the same view model.
 */
using ACME;
using ACME.ViewModel;
using System.Windows;
using ACMEUIBase;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using NLog;

namespace ACME
{
    public class SyncConfig_pinyin_12 : ISyncConfig
    {
        
        /// <summary>
        /// Fixes six all-channel groups with UIType 1; for both all-channel and pair groups, EQ,
        /// gain and filter are included and delay is excluded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 6;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;

            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.UIGroupCount = 6;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            AllSyncGroupDefine syncConfigGroupVM;
            PairSyncGroupDefine syncPairGroupVM;

            syncConfigGroupVM = mainVm.SyncGroupVM;
            // With UIType 1, as SetConfig leaves it, 8 channels give 4 groups with g4_eq8 and 12
            // channels give 6 with g6_gt8; under 8 channels always gives 2 regardless of UIType.
            if (channelCount < 8U)
            {
                syncConfigGroupVM.GroupCount = 2;
                syncConfigGroupVM.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8U)
            {
                if (syncConfigGroupVM.UIType == 0)
                {
                    syncConfigGroupVM.GroupCount = 2;
                    syncConfigGroupVM.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    syncConfigGroupVM.GroupCount = 4;
                    syncConfigGroupVM.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else
            {
                if (syncConfigGroupVM.UIType == 0)
                {
                    syncConfigGroupVM.GroupCount = 4;
                    syncConfigGroupVM.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
                else
                {
                    syncConfigGroupVM.GroupCount = 6;
                    syncConfigGroupVM.DefaultGroupSetting = SyncConfigBase.g6_gt8;
                }
            }
            // Setup runs only after GroupCount and DefaultGroupSetting are assigned, so it sees
            // the values chosen above.
            syncConfigGroupVM.Setup(true, true);

            syncPairGroupVM = mainVm.SyncPairGroupVM;
            // Under the output-type match policy no pair groups are made; SetConfig turns this
            // policy off, so after it the else branch runs.
            if (syncPairGroupVM.UseOutputTypeMatchPolicy)
            {
                syncPairGroupVM.GroupCount = 0;
                syncPairGroupVM.Setup(false, false);
            }
            else
            {
                // Integer division gives one pair per two channels, so 7 channels give 3 pairs and
                // the last channel stays unpaired.
                syncPairGroupVM.GroupCount = (int)channelCount / 2;
                syncPairGroupVM.Setup(true, false);
            }

            // 8 channels or fewer give 4 delay groups; more than 8 give 6.
            mainVm.SyncDelayGroupVM.GroupCount = channelCount <= 8U ? 4 : 6;
            mainVm.SyncDelayGroupVM.Setup(false, true);
        }
    }
}
