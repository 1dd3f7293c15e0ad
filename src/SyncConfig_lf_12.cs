/*
 * Applies one device variant's channel sync settings to a MainViewModel. SetConfig sets fixed
 * flags on the group, pair and gain sync view models. SetConfigDefault sizes the group, pair and
 * delay groups from the channel count and then calls Setup on each. SetConfigDefault reads UIType
 * and UseOutputTypeMatchPolicy, so its branches depend on what SetConfig, or other code, last set
 * there.
 */
using ACME.ViewModel;

namespace ACME
{
    public class SyncConfig_lf_12 : ISyncConfig
    {
        //配置通道同步設定
        public void SetConfig(MainViewModel mainVm)
        {
            //========Group設定========
            mainVm.SyncGroupVM.UIType = 1;

            //設定GroupCount為6
            mainVm.SyncGroupVM.GroupCount = 6;

            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;

            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;

            //Filter和EQ合併
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
            // Delay is left out of the main group here, and SetConfigDefault gives delay its own
            // group in SyncDelayGroupVM.
            mainVm.SyncGroupVM.IncludeDelay = false;

            //Pair群組設定
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = true;
            // SetConfigDefault checks this flag; while it is true, the pair group is set up with a
            // count of zero.
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //==================================++++輸出增益同步群組的設定++++========================================
            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;


            mainVm.ShowSyncGroupSelectButton = false;
            //==================================++++++++++++++++++========================================
            mainVm.UIGroupCount = 6;
        }


        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //=========Gain及Group設定=========
            AllSyncGroupDefine allGroup = mainVm.SyncGroupVM;
            // UIType chooses between the two presets for 8 or more channels: with 12 channels,
            // UIType 1 gives 6 groups (g6_gt8), and UIType 0 gives 4 groups that reuse the g4_eq8
            // table.
            if (channelCount < 8)
            {
                allGroup.GroupCount = 2;
                allGroup.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {
                // Once SetConfig has set UIType to 1, exactly 8 channels take this branch and get
                // 4 groups.
                if (allGroup.UIType != 0)
                {
                    allGroup.GroupCount = 4;
                    allGroup.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
                else
                {
                    allGroup.GroupCount = 2;
                    allGroup.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
            }
            else
            {
                if (allGroup.UIType != 0)
                {
                    allGroup.GroupCount = 6;
                    allGroup.DefaultGroupSetting = SyncConfigBase.g6_gt8;
                }
                else
                {
                    allGroup.GroupCount = 4;
                    allGroup.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            // Setup runs only after GroupCount and DefaultGroupSetting are both assigned above.
            allGroup.Setup(true, true);

            //=========Pair設定========
            PairSyncGroupDefine pairGroup = mainVm.SyncPairGroupVM;
            if (pairGroup.UseOutputTypeMatchPolicy)
            {
                pairGroup.GroupCount = 0;
                pairGroup.Setup(false, false);
            }
            else
            {
                // Integer division drops an odd channel, so 7 channels give 3 pairs.
                pairGroup.GroupCount = (int)channelCount / 2;
                pairGroup.Setup(true, false);
            }

            //==========Delay設定=========
            DelaySyncGroupDefine delayGroup = mainVm.SyncDelayGroupVM;
            // Up to 8 channels give 4 delay groups, and 9 or more give 6.
            delayGroup.GroupCount = channelCount <= 8 ? 4 : 6;
            delayGroup.Setup(false, true);
        }
    }
}
