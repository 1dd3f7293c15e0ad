/*
 * Sets up the sync-group behaviour of a MainViewModel for one device profile, across three group
 * view models: normal, pair and delay. SetConfig turns on which sync features each group supports
 * and which parameters it carries. SetConfigDefault sizes the groups from the output channel
 * count. It rebuilds the normal groups only when their layout is stale, and rebuilds the pair and
 * delay groups on every call. If SetConfig runs first, AutoActive is already true, so that flag
 * alone does not force the normal groups to rebuild.
 */
using ACME.Data;
using ACME.Interface;
using ACME.ViewModel;
using System.Runtime.CompilerServices;

namespace ACME
{
    public class SyncConfig_default_12 : ISyncConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(MainViewModel mainVm)
        {
            mainVm.ShowSyncGroupSelectButton = true;

            //添加普通参数同步设置
            mainVm.SyncGroupVM.AutoActive = true;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportEQ
                = mainVm.SyncGroupVM.SupportFilter
                = mainVm.SyncGroupVM.SupportGain
                = mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.IncludeFilter
                = mainVm.SyncGroupVM.IncludeGain
                = mainVm.SyncGroupVM.IncludeEQ = true;
            // Delay is left out of the normal group because SyncDelayGroupVM below handles delay
            // sync on its own.
            mainVm.SyncGroupVM.IncludeDelay = false;

            //添加预制器参数同步设置
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportEQ
                = mainVm.SyncPairGroupVM.SupportFilter
                = mainVm.SyncPairGroupVM.SupportGain
                = mainVm.SyncPairGroupVM.SupportUIConfig = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeFilter
                = mainVm.SyncPairGroupVM.IncludeGain
                = mainVm.SyncPairGroupVM.IncludeEQ = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //加入Delay参数同步设置
            mainVm.SyncDelayGroupVM.AutoActive = false;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //需要根据机型定义重置默认参数分组方式
            var data = mainVm.SyncGroupVM;
            #region 设置默认配置
            // The old count is read before it is overwritten, so that needSetup can tell whether
            // the layout changed.
            int oldGroupCount = data.GroupCount;
            // For example, 6 channels give 2 groups, 8 give 4, and 12 give 6.
            if (channelCount < 8)
            {
                data.GroupCount = 2;
                data.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                data.GroupCount = 4;
                data.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }
            else
            {
                data.GroupCount = 6;
                data.DefaultGroupSetting = SyncConfigBase.g6_gt8;
            }

            // Existing normal groups are kept unless the group count changed, there are no
            // defines, auto-activation is off, or the channel count differs from the last setup.
            bool needSetup = oldGroupCount != data.GroupCount
                || data.Defines.Count == 0
                || !data.AutoActive
                || data.ChannelCount != channelCount;
            if (needSetup)
            {
                data.Setup(false, true);
                // ChannelCount is stored after Setup, so the next call compares against this
                // value.
                data.ChannelCount = (int)channelCount;

                //设置同步默认分组
                IOutputChannelData[] dataChannels = mainVm.Context.ActiveDeviceData.OutputChannelDatas;
                // Link flags are cleared on every output channel so none stays tied to a group
                // from the old layout. The cast throws if an element is not an OutputChannelData.
                for (int i = 0; i < dataChannels.Length; i++)
                {
                    //重置关联同步状态
                    OutputChannelData dataChannel = (OutputChannelData)dataChannels[i];
                    dataChannel.SyncLinkStatus.Affected = false;
                    dataChannel.SyncLinkStatus.Linking = false;
                    dataChannel.SyncLinkStatus.LinkingGroup = "";
                    dataChannel.GainLinkStatus.Affected = false;
                    dataChannel.GainLinkStatus.Linking = false;
                    dataChannel.GainLinkStatus.LinkingGroup = "";
                    dataChannel.DelayLinkStatus.Affected = false;
                    dataChannel.DelayLinkStatus.Linking = false;
                    dataChannel.DelayLinkStatus.LinkingGroup = "";
                }
            }

            var pairData = mainVm.SyncPairGroupVM;
            // Integer division gives one pair per two channels, so 7 channels give 3 pairs.
            pairData.GroupCount = (int)channelCount / 2;
            pairData.Setup(true, false);

            var delayData = mainVm.SyncDelayGroupVM;
            // Unlike the normal groups, exactly 8 channels and fewer both give 4 delay groups.
            delayData.GroupCount = (channelCount <= 8u) ? 4 : 6;
            delayData.Setup(false, true);
            #endregion
        }
    }
}
