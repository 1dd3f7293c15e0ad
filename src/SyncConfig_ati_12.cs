/*
 * Sets up the main view model's sync groups for one device layout. SetConfig turns on the sync
 * group's features, the gain group's relate options and disables the pair group. SetConfigDefault
 * sizes the sync and delay groups from the output channel count. It rebuilds the sync group and
 * clears each output channel's link status only when the layout or channel count changed, no
 * definitions exist, or auto activation is off; the delay group is rebuilt on every call.
 */
using System.Windows;
using System.Windows.Controls;
using ACME.Device;
using ACME.Data;
using NLog;
using ACME.Interface;

namespace ACME
{
    public class SyncConfig_ati_12 : ACME.ViewModel.ISyncConfig
    {
        public void SetConfig(ViewModel.MainViewModel mainVm)
        {
            mainVm.DisablePairSyncGroup = true;
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.SyncGroupVM.AutoActive = true;

            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.SupportEQ = true;
            mainVm.SyncGroupVM.SupportGain = true;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeEQ = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.Disabled = true;

            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;

            // This overrides the earlier true, so the select button ends up hidden once SetConfig
            // returns.
            mainVm.ShowSyncGroupSelectButton = false;
        }

        public void SetConfigDefault(ViewModel.MainViewModel mainVm, uint channelCount)
        {

            var groupVm = mainVm.SyncGroupVM;
            // Read before GroupCount is overwritten so the check below can tell whether the layout
            // changed.
            int oldGroupCount = groupVm.GroupCount;
            // For example, 6 channels give 2 groups, 8 give 4 and 12 give 6.
            if (channelCount < 8)
            {
                groupVm.GroupCount = 2;
                groupVm.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                groupVm.GroupCount = 4;
                groupVm.DefaultGroupSetting = SyncConfigBase.g4_eq8_lr;
            }
            else
            {
                groupVm.GroupCount = 6;
                groupVm.DefaultGroupSetting = SyncConfigBase.g6_gt8;
            }

            // When none of these hold, the existing sync groups and channel link states are kept
            // untouched.
            if (oldGroupCount != groupVm.GroupCount || groupVm.Defines.Count == 0 || !groupVm.AutoActive || groupVm.ChannelCount != channelCount)
            {
                groupVm.Setup(false, true);
                groupVm.ChannelCount = (int)channelCount;

                var outputDataArray = mainVm.Context.ActiveDeviceData.OutputChannelDatas;

                for (int i = 0; i < outputDataArray.Length; i++)
                {
                    // The cast throws InvalidCastException if an element is not an
                    // OutputChannelData.
                    var outputData = (OutputChannelData)outputDataArray[i];
                    outputData.SyncLinkStatus.Affected = false;
                    outputData.SyncLinkStatus.Linking = false;
                    outputData.SyncLinkStatus.LinkingGroup = "";

                    outputData.GainLinkStatus.Affected = false;
                    outputData.GainLinkStatus.Linking = false;
                    outputData.GainLinkStatus.LinkingGroup = "";

                    outputData.DelayLinkStatus.Affected = false;
                    outputData.DelayLinkStatus.Linking = false;
                    outputData.DelayLinkStatus.LinkingGroup = "";
                }
            }

            var delayGroupVm = mainVm.SyncDelayGroupVM;
            // Uses its own thresholds: 5 channels give 2 sync groups but 4 delay groups.
            delayGroupVm.GroupCount = channelCount <= 8 ? 4 : 6;
            delayGroupVm.Setup(false, true);
        }
    }
}
