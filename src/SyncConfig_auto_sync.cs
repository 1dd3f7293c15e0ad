/*
 * Sets up the main view model's sync options for automatic grouping. SetConfig turns on automatic,
 * related syncing of filter, gain and EQ, and turns off pair groups and delay in the main group.
 * SetConfigDefault then chooses the sync group count and default layout from the channel count. It
 * rebuilds the groups and clears every output's link status only when something has changed, and
 * it always rebuilds the delay groups.
 */
namespace ACME
{
    public  class SyncConfig_auto_sync : ViewModel.ISyncConfig
    {
        public void SetConfig(ACME.ViewModel.MainViewModel mainVm)
        {
            // Delay stays out of the main group; SyncDelayGroupVM handles it, and SetConfigDefault
            // sizes those groups separately.
            mainVm.SyncGroupVM.IncludeDelay = false;
            mainVm.SyncPairGroupVM.Disabled = true;
            mainVm.DisablePairSyncGroup = true;
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeEQ = true;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.AutoActive = true;
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.SupportEQ = true;
            mainVm.SyncGroupVM.SupportGain = true;
            mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncDelayGroupVM.AutoActive = false;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
        }


        /// <summary>
        /// 仅在初始化（连接）后会调用
        /// </summary>
        /// <param name="mainVm"></param>
        /// <param name="channelCount"></param>
        public void SetConfigDefault(ACME.ViewModel.MainViewModel mainVm,uint channelCount)
        {
            // The old count is read before GroupCount is overwritten below, so the check further
            // down can tell whether the size changed.
            int count = mainVm.SyncGroupVM.GroupCount;

            var group_vm = mainVm.SyncGroupVM;

            // For example, 8 channels give 4 groups, 12 give 6, and 4 or 0 give 2.
            if (channelCount == 8)
            {
                group_vm.GroupCount = 4;
                group_vm.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }
            else if (channelCount > 8)
            {
                group_vm.GroupCount = 6;
                group_vm.DefaultGroupSetting = SyncConfigBase.g6_gt8;
            }
            else
            {
                group_vm.GroupCount = 2;
                group_vm.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }

            // If none of these holds, the existing groups and channel link states are kept.
            if (count != group_vm.GroupCount || group_vm.Defines.Count == 0
                || !group_vm.AutoActive || group_vm.ChannelCount != channelCount)
            {
                group_vm.Setup(false, true);
                // Stored so that the next call can detect a change in channel count.
                group_vm.ChannelCount = (int)channelCount;
                var ouputs = mainVm.Context.ActiveDeviceData.OutputChannelDatas;
                // Clears the sync, gain and delay link flags and group names on each output, so no
                // channel keeps a link to a group from before the rebuild.
                for (int i = 0; i < ouputs.Length; i++)
                {
                    var outputChannel = (ACME.Data.OutputChannelData)ouputs[i];
                    outputChannel.SyncLinkStatus.Affected = false;
                    outputChannel.SyncLinkStatus.Linking = false;
                    outputChannel.SyncLinkStatus.LinkingGroup = "";
                    outputChannel.GainLinkStatus.Affected = false;
                    outputChannel.GainLinkStatus.Linking = false;
                    outputChannel.GainLinkStatus.LinkingGroup = "";
                    outputChannel.DelayLinkStatus.Affected = false;
                    outputChannel.DelayLinkStatus.Linking = false;
                    outputChannel.DelayLinkStatus.LinkingGroup = "";
                }
            }

            // Integer division: 8 channels give 4 delay groups and 7 give 3.
            mainVm.SyncDelayGroupVM.GroupCount = (int)(channelCount / 2);
            mainVm.SyncDelayGroupVM.Setup(false, true);
        }
    }
}
