/*
 * Configures the sync-group view models held by a main view model. SetConfig sets the feature
 * flags of the all-channel, pair and gain groups. SetConfigDefault then sizes the groups from the
 * channel count and calls each group's Setup. Its branches read UIType and
 * UseOutputTypeMatchPolicy, which SetConfig sets to 0 and false.
 */
using System.Runtime.CompilerServices;
using ACME.ViewModel;

namespace ACME
{
    public class SyncConfig_pinyin : ISyncConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(MainViewModel mainVm)
        {
            AllSyncGroupDefine groupVM = mainVm.SyncGroupVM;
            groupVM.UIType = 0;
            // SetConfigDefault overwrites this count based on the channel count.
            groupVM.GroupCount = 2;
            groupVM.SupportRelate = false;
            groupVM.RelatePolicy = false;
            groupVM.SupportFilter = true;
            groupVM.SupportUIConfig = groupVM.SupportGain = groupVM.SupportEQ = true;
            groupVM.IncludeEQ = groupVM.IncludeGain = groupVM.IncludeFilter = true;
            groupVM.IncludeDelay = false;

            PairSyncGroupDefine pairGroupVM = mainVm.SyncPairGroupVM;
            pairGroupVM.AutoActive = false;
            pairGroupVM.SupportRelate = false;
            pairGroupVM.RelatePolicy = false;
            pairGroupVM.SupportUIConfig = pairGroupVM.SupportGain = pairGroupVM.SupportEQ = pairGroupVM.SupportFilter = true;
            pairGroupVM.UseOutputTypeMatchPolicy = false;
            pairGroupVM.IncludeEQ = pairGroupVM.IncludeGain = pairGroupVM.IncludeFilter = true;
            pairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = false;
            mainVm.SyncGainGroupVM.RelatePolicy = false;

            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.UIGroupCount = 4;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            AllSyncGroupDefine groupVM = mainVm.SyncGroupVM;
            // Group count and default layout must be set before the Setup call below.
            if (channelCount < 8)
            {
                // Fewer than 8 channels always get two groups with the under-eight layout.
                groupVM.GroupCount = 2;
                groupVM.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8 && groupVM.UIType == 0)
            {
                // Exactly 8 channels get two groups only when UIType is 0; any other UIType falls
                // through to four groups.
                groupVM.GroupCount = 2;
                groupVM.DefaultGroupSetting = SyncConfigBase.g2_eq8;
            }
            else
            {
                // Reached for more than 8 channels, or 8 with a nonzero UIType; 16 channels, for
                // example, give four groups.
                groupVM.GroupCount = 4;
                groupVM.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }
            groupVM.Setup(true, true);

            PairSyncGroupDefine pairGroupVM = mainVm.SyncPairGroupVM;
            if (pairGroupVM.UseOutputTypeMatchPolicy)
            {
                // With output-type matching, no fixed pairs are built.
                pairGroupVM.GroupCount = 0;
                pairGroupVM.Setup(false, false);
            }
            else
            {
                // Integer division drops an odd channel: 8 channels give 4 pairs, and 7 give 3.
                pairGroupVM.GroupCount = (int)channelCount / 2;
                pairGroupVM.Setup(true, false);
            }

            mainVm.SyncDelayGroupVM.Setup(false, true);
        }
    }
}
