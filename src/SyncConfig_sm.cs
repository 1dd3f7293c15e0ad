/*
 * Configures a MainViewModel through ISyncConfig. SetConfig turns on gain, EQ and filter linkage,
 * but not delay, for both the main and pair sync groups, and switches off the gain group's auto
 * activation and relate flags. SetConfigDefault then builds default groups from the channel count.
 * SetConfigDefault reads UseOutputTypeMatchPolicy, which SetConfig sets to false, so calling
 * SetConfig first produces adjacent-channel pair groups.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ACME
{

	public class SyncConfig_sm : ACME.ViewModel.ISyncConfig
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetConfig(ACME.ViewModel.MainViewModel mainVm)
		{
			mainVm.SyncGroupVM.UIType = 1;
			mainVm.SyncGroupVM.SupportRelate = true;
			mainVm.SyncGroupVM.RelatePolicy = true;
			mainVm.SyncGroupVM.SupportUIConfig = true;
			mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
			mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeGain = mainVm.SyncGroupVM.IncludeFilter = true;
			mainVm.SyncGroupVM.IncludeDelay = false;

			mainVm.SyncPairGroupVM.SupportRelate = true;
			mainVm.SyncPairGroupVM.RelatePolicy = true;
			mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
			mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
			mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeGain = mainVm.SyncPairGroupVM.IncludeFilter = true;
			mainVm.SyncPairGroupVM.IncludeDelay = false;

			mainVm.SyncGainGroupVM.AutoActive = false;
			mainVm.SyncGainGroupVM.SupportRelate = false;
			mainVm.SyncGainGroupVM.RelatePolicy = false;
			mainVm.ShowSyncGroupSelectButton = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetConfigDefault(ACME.ViewModel.MainViewModel mainVm, uint channelCount)
		{
			ACME.ViewModel.AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
			allSyncGroupDefine.DefaultGroupSetting = new List<uint[]>();
			// Integer division drops an odd last channel: channelCount 7 gives 3 groups, {0,1},
			// {2,3} and {4,5}, and channel 6 stays ungrouped.
			allSyncGroupDefine.GroupCount = (int)channelCount / 2;
			for (uint groupIndex = 0u; groupIndex < allSyncGroupDefine.GroupCount; groupIndex++)
			{
				allSyncGroupDefine.DefaultGroupSetting.Add(new uint[2]
				{
					groupIndex * 2,
					groupIndex * 2 + 1
				});
			}
			allSyncGroupDefine.Setup(true, true);

			ACME.ViewModel.PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;
			// When the output-type policy is on, no pair groups are created up front.
			if (pairSyncGroupDefine.UseOutputTypeMatchPolicy)
			{
				pairSyncGroupDefine.GroupCount = 0;
				pairSyncGroupDefine.Setup(false, false);
			}
			else
			{
				pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
				pairSyncGroupDefine.Setup(true, false);
			}

			// More than 8 channels gives 6 delay groups, otherwise 4, so channelCount 8 gives 4
			// and channelCount 9 gives 6.
			mainVm.SyncDelayGroupVM.GroupCount = ((channelCount > 8) ? 6 : 4);
			mainVm.SyncDelayGroupVM.Setup(false, true);
		}
	}
}
