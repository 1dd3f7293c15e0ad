/*
 * Implements ISyncConfig to configure the synchronisation group view models held by a
 * MainViewModel. SetConfig assigns fixed feature flags, and SetConfigDefault then picks group
 * counts and default layouts from the output channel count, sets up each group, and clears every
 * output channel's gain link status. SetConfigDefault branches on UIType and
 * UseOutputTypeMatchPolicy, so SetConfig's values steer it: with UIType 0 an 8-channel device gets
 * two groups, and with the match policy on no pair groups are created.
 */
using System;
using System.Runtime.CompilerServices;
using ACME.Interface;
using ACME.ViewModel;
using ACME.Data;

namespace ACME
{
    public class SyncConfig_de : ACME.ViewModel.ISyncConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfig(MainViewModel mainVm)
        {
            // The all-channel group carries EQ and filter but not gain or delay, and does not
            // activate automatically.
            mainVm.SyncGroupVM.AutoActive = false;
            mainVm.SyncGroupVM.UIType = 0;
            mainVm.SyncGroupVM.SupportRelate = false;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.SupportGain = false;
            mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.SupportEQ = true;
            mainVm.SyncGroupVM.IncludeEQ = true;
            mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = false;
            mainVm.SyncGroupVM.IncludeDelay = false;

            // Pair groups share that feature set, and the output-type match policy decides in
            // SetConfigDefault whether any pair groups are created.
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = false;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = true;
            mainVm.SyncPairGroupVM.SupportGain = false;
            mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.SupportEQ = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = true;
            mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeGain = false;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            // Gain and delay groups each start as a single group that activates automatically and
            // relates its members.
            mainVm.SyncGainGroupVM.AutoActive = true;
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelateKeepDiff = false;
            mainVm.SyncGainGroupVM.RelatePolicy = true;
            mainVm.SyncGainGroupVM.IncludeDelay = true;
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 1;

            mainVm.SyncDelayGroupVM.AutoActive = true;
            mainVm.SyncDelayGroupVM.GroupCount = 1;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
            mainVm.SyncDelayGroupVM.RelateKeepDiff = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConfigDefault(MainViewModel mainVm, UInt32 channelCount)
        {
            AllSyncGroupDefine syncG=mainVm.SyncGroupVM;
            
            PairSyncGroupDefine syncPG=mainVm.SyncPairGroupVM;
            // Example: 6 channels give 2 groups with g2_lt8; 8 give 2 or 4 by UIType; 10 give 2;
            // 9, 12 or more give 3 with g6_gt8_ac.
            if (channelCount < 8)
            {
                syncG.GroupCount = 2;
                syncG.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                if (syncG.UIType == 0)
                {
                    syncG.GroupCount = 2;
                    syncG.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    syncG.GroupCount = 4;
                    syncG.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else if (channelCount == 10)
            {
                syncG.GroupCount = 2;
                syncG.DefaultGroupSetting = SyncConfigBase.g2_eq10_ac;
            }
            else
            {
                syncG.GroupCount = 3;
                syncG.DefaultGroupSetting = SyncConfigBase.g6_gt8_ac;
            }
            // Every branch assigns both GroupCount and DefaultGroupSetting before this call.
            syncG.Setup(true, true);

            IOutputChannelData[] channelDatas=mainVm.Context.ActiveDeviceData.OutputChannelDatas;

            for (int i = 0; i < channelDatas.Length; i++)
            {
                // The cast throws InvalidCastException if an entry is another IOutputChannelData
                // type.
                ACME.Data.OutputChannelData channel = (ACME.Data.OutputChannelData)channelDatas[i];
                // Resetting these flags leaves no channel marked as linked to a gain group.
                channel.GainLinkStatus.Affected = false;
                channel.GainLinkStatus.Linking = false;
                channel.GainLinkStatus.LinkingGroup = "";
            }

            if(syncPG.UseOutputTypeMatchPolicy)
            {
                syncPG.GroupCount = 0;
                syncPG.Setup(false, false);
            }
            else
            {
                // Integer division drops an odd channel: 9 channels give 4 pairs.
                syncPG.GroupCount = (int)channelCount/2;
                syncPG.Setup(true, false);
            }

            mainVm.SyncDelayGroupVM.Setup(false,true);

            // The gain group count is reset to one before setup, as in SetConfig.
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.Setup(false, true);
        }

    }
}
