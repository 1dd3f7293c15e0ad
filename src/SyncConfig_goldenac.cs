/*
 * Configures the sync-group view models on a MainViewModel for one device profile. SetConfig
 * writes fixed capability and inclusion flags to the all-channel, pair, gain and delay group
 * models, plus two UI settings on the main model. SetConfigDefault then sizes and builds those
 * groups for a given channel count. It reads flags that SetConfig writes
 * (UseOutputTypeMatchPolicy, AutoActive, GroupCount), so SetConfig must run first for its branches
 * to behave as set here. Whenever gain or delay groups are rebuilt, the matching link status on
 * each output channel of the active device is reset as well.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;


namespace ACME
{
    public class SyncConfig_goldenac : ViewModel.ISyncConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(ViewModel.MainViewModel mainVm)
        {
            // The all-channel groups carry EQ and filter settings but exclude gain and delay.
            mainVm.SyncGroupVM.AutoActive = false;
            mainVm.SyncGroupVM.UIType = 0;
            mainVm.SyncGroupVM.SupportRelate = false;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.SupportGain = false;
            // The chained assignment sets SupportFilter to true and then gives SupportEQ the same
            // value.
            mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = true;
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = false;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = false;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = true;
            mainVm.SyncPairGroupVM.SupportGain = false;
            mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            // With this flag true, SetConfigDefault takes the branch that creates zero pair groups
            // instead of one per channel pair.
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = true;
            mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeGain = false;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            // AutoActive true and GroupCount 1 are the same values SetConfigDefault compares
            // against, so a later call with an unchanged channel count can skip rebuilding the
            // gain groups.
            mainVm.SyncGainGroupVM.AutoActive = true;
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;
            mainVm.SyncGainGroupVM.IncludeDelay = true;

            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 1;

            mainVm.SyncDelayGroupVM.AutoActive = true;
            mainVm.SyncDelayGroupVM.GroupCount = 1;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfigDefault(ViewModel.MainViewModel mainVm, uint channelCount)
        {
            ViewModel.AllSyncGroupDefine allGroupDef;
            ViewModel.PairSyncGroupDefine pairGroupDef;
            ViewModel.GainSyncGroupDefine gainGroupDef;
            ViewModel.DelaySyncGroupDefine delayGroupDef;
            Interface.IOutputChannelData[] outputChannels;
            int outputIndex;

            allGroupDef = mainVm.SyncGroupVM;
            // The channel count picks both the group count and the default layout. For example, 6
            // gives 2 groups with g2_lt8, and only exactly 10 gives g2_eq10_ac. Any other count
            // above 8, such as 9 or 12, falls to 3 groups with g6_gt8_ac.
            if (channelCount < 8)
            {
                allGroupDef.GroupCount = 2;
                allGroupDef.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                allGroupDef.GroupCount = 2;
                allGroupDef.DefaultGroupSetting = SyncConfigBase.g2_eq8;
            }
            else if (channelCount == 10)
            {
                allGroupDef.GroupCount = 2;
                allGroupDef.DefaultGroupSetting = SyncConfigBase.g2_eq10_ac;
            }
            else
            {
                allGroupDef.GroupCount = 3;
                allGroupDef.DefaultGroupSetting = SyncConfigBase.g6_gt8_ac;
            }

            allGroupDef.Setup(true, true);
            pairGroupDef = mainVm.SyncPairGroupVM;
            if (pairGroupDef.UseOutputTypeMatchPolicy)
            {
                pairGroupDef.GroupCount = 0;
                pairGroupDef.Setup(false, false);
            }
            else
            {
                // Integer division drops an odd last channel. For example, 7 channels give 3 pair
                // groups.
                pairGroupDef.GroupCount = (int)channelCount / 2;
                pairGroupDef.Setup(true, false);
            }

            gainGroupDef = mainVm.SyncGainGroupVM;
            // The old count is captured before it is overwritten with 1. A change from, say, 2
            // groups to 1 therefore forces a rebuild.
            int previousGainGroupCount = gainGroupDef.GroupCount;
            gainGroupDef.GroupCount = 1;
            // The rebuild is skipped only when the count was already 1, definitions exist,
            // auto-activation is on and the stored channel count equals channelCount.
            if (previousGainGroupCount != gainGroupDef.GroupCount
                || gainGroupDef.Defines.Count == 0
                || !(gainGroupDef.AutoActive && gainGroupDef.ChannelCount == channelCount))
            {
                gainGroupDef.Setup(false, true);
                gainGroupDef.ChannelCount = (int)channelCount;
                outputChannels = mainVm.Context.ActiveDeviceData.OutputChannelDatas;
                for (outputIndex = 0; outputIndex < outputChannels.Length; outputIndex++)
                {
                    // The direct cast throws InvalidCastException if an element is not an
                    // OutputChannelData.
                    Data.OutputChannelData outputChannel = (Data.OutputChannelData)outputChannels[outputIndex];
                    outputChannel.GainLinkStatus.Affected = false;
                    outputChannel.GainLinkStatus.Linking = false;
                    outputChannel.GainLinkStatus.LinkingGroup = "";
                }
            }

            delayGroupDef = mainVm.SyncDelayGroupVM;
            if (delayGroupDef.GroupCount != delayGroupDef.Defines.Count
                || delayGroupDef.Defines.Count == 0
                || !delayGroupDef.AutoActive
                || delayGroupDef.ChannelCount != channelCount)
            {
                // Delay groups are rebuilt when none exist, auto-activation is off, or the group
                // or channel count changed since the last build.
                delayGroupDef.Setup(false, true);
                // ChannelCount is stored after Setup so that the next call's comparison sees the
                // count this build used.
                delayGroupDef.ChannelCount = (int)channelCount;
                outputChannels = mainVm.Context.ActiveDeviceData.OutputChannelDatas;
                for (outputIndex = 0; outputIndex < outputChannels.Length; outputIndex++)
                {
                    Data.OutputChannelData outputChannel = (Data.OutputChannelData)outputChannels[outputIndex];
                    outputChannel.DelayLinkStatus.Affected = false;
                    outputChannel.DelayLinkStatus.Linking = false;
                    outputChannel.DelayLinkStatus.LinkingGroup = "";
                }
            }
        }
    }
}
