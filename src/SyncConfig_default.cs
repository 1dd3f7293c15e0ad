/*
 * Applies the default sync behaviour to the main view model. SetConfig sets capability and include
 * flags on the sync, pair and gain group view models. SetConfigDefault then sizes each group from
 * the channel count and calls Setup. The pair group's branch depends on UseOutputTypeMatchPolicy,
 * which SetConfig sets to false, so running SetConfig first selects the channelCount / 2 branch.
 */
using ACME;
using ACME.Data;
using ACME.ViewModel;

namespace ACME
{
    public class SyncConfig_default : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 4;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.SupportEQ = true;
            mainVm.SyncGroupVM.SupportGain = true;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeEQ = true;
            // Filter, gain and EQ are carried along by the sync and pair groups, but delay is not.
            mainVm.SyncGroupVM.IncludeDelay = false;
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.SupportEQ = true;
            mainVm.SyncPairGroupVM.SupportGain = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeGain = true;
            mainVm.SyncPairGroupVM.IncludeEQ = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;
            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = false;
        }

        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            var syncGroup = mainVm.SyncGroupVM;
            // At 8 or more channels the default is {0,2} {1,3} {4,6} {5,7}, which covers channels
            // 0 to 7 whatever the count. Below 8 channels it is {0,2,4} {1,3,5}.
            if (channelCount >= 8)
            {
                syncGroup.GroupCount = 4;
                syncGroup.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }
            else
            {
                syncGroup.GroupCount = 2;
                syncGroup.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            syncGroup.Setup(true, true);
            var pairGroup = mainVm.SyncPairGroupVM;
            if (pairGroup.UseOutputTypeMatchPolicy)
            {
                // Under the output-type match policy, no pair groups are preset.
                pairGroup.GroupCount = 0;
                pairGroup.Setup(false, false);
            }
            else
            {
                // The division truncates, so 12 channels give 6 pair groups and 7 channels give 3.
                pairGroup.GroupCount = (int)channelCount / 2;
                pairGroup.Setup(true, false);
            }
            mainVm.SyncDelayGroupVM.Setup(false, true);
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.Setup(false, true);
        }
    }
}
