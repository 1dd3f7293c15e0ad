/*
 * Applies one fixed sync-group setup to a main view model, then sizes those groups for a channel
 * count. SetConfig writes feature flags onto the all-channel, pair and gain group view models.
 * SetConfigDefault then reads two of those flags, UIType and UseOutputTypeMatchPolicy, to pick
 * group counts and default settings before calling Setup on each group. It sees SetConfig's values
 * only if SetConfig ran first.
 */
using ACME.Data;
using ACME.ViewModel;

namespace ACME
{
    public class SyncConfig_lf : ISyncConfig
    {
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 4;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain =
                mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeEQ = 
                mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeDelay = false;
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain =
                mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeEQ =
                mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;
            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = false;
            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.UIGroupCount = 4;
        }

        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            AllSyncGroupDefine all = mainVm.SyncGroupVM;
            PairSyncGroupDefine pair = null;

            // With exactly 8 channels the count hinges on UIType: 0 gives 2 groups, any other
            // value gives 4. After SetConfig, UIType is 1, so this path picks 4 groups.
            if (channelCount ==  8)
            {
                if (all.UIType == 0)
                {
                    all.GroupCount = 2;
                    all.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {

                    all.GroupCount = 4;
                    all.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else if (channelCount >= 8)
            {
                all.GroupCount = 4;
                all.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }
            else
            {
                all.GroupCount = 2;
                all.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            all.Setup(true, true);

            pair = mainVm.SyncPairGroupVM;

            // SetConfig turns this flag on, so after it no pair groups are built.
            if (pair.UseOutputTypeMatchPolicy)
            {
                pair.GroupCount = 0;
                pair.Setup(false, false);
            }
            else
            {
                // Integer division pairs up channels: 8 gives 4 groups, 7 gives 3.
                pair.GroupCount = (int)channelCount / 2;
                pair.Setup(true, false);
            }

            // The delay group is set up the same way whatever the channel count.
            mainVm.SyncDelayGroupVM.Setup(false, true);
        }
    }
}
