/*
 * Tests the four SyncGroupViewModel kinds reached through the kinds table. It checks moving a
 * channel between groups and back to UnDefines while the matching LinkStatus keeps step. It also
 * checks the default layout and neighbour pairing that Setup builds, and what StartLinking,
 * StopLinking and RelatePolicy do to channel data. Each test sets GroupCount and calls Setup
 * before assigning channels.
 */
using System;
using System.Linq;
using ACME.Data;
using ACME.ViewModel;
using Xunit;

namespace ElriFen.Tests
{
    public class SyncGroupTests
    {
        /// <summary>
        /// Indexed by the theory's kind argument; the main and pair kinds drive SyncLinkStatus,
        /// gain drives GainLinkStatus and delay drives DelayLinkStatus.
        /// </summary>
        private static readonly Func<MainViewModel, SyncGroupViewModel<uint>>[] kinds =
        {
            vm => vm.SyncGroupVM,
            vm => vm.SyncPairGroupVM,
            vm => vm.SyncGainGroupVM,
            vm => vm.SyncDelayGroupVM,
        };

        private static OutputChannelData Channel(MainViewModel vm, uint no)
        {
            return (OutputChannelData)vm.Context.ActiveDeviceData.OutputChannelDatas[no];
        }

        [Theory]
        [InlineData(0, nameof(OutputChannelData.SyncLinkStatus))]
        [InlineData(1, nameof(OutputChannelData.SyncLinkStatus))]
        [InlineData(2, nameof(OutputChannelData.GainLinkStatus))]
        [InlineData(3, nameof(OutputChannelData.DelayLinkStatus))]
        public void SetChToGroupKeepsListsAndLinkStatusInStep(int kind, string statusName)
        {
            var vm = Connection.ConnectAtFactorySettings("M1212-8");
            var define = kinds[kind](vm);
            define.GroupCount = 2;
            define.Setup(false, true);
            // The status property is fetched by name through reflection so one body serves all
            // four kinds; the other two statuses must stay unlinked.
            var status = (LinkStatus)typeof(OutputChannelData).GetProperty(statusName).GetValue(Channel(vm, 3));
            var others = new[] { Channel(vm, 3).SyncLinkStatus, Channel(vm, 3).GainLinkStatus, Channel(vm, 3).DelayLinkStatus }.Where(s => s != status);

            // Adding channel 3 to group 2 moves its item out of UnDefines and marks it as
            // belonging to group 2.
            define.SetChToGroup(3, "2");
            var item = define.Defines.Single(d => d.Key == "2").Items.Single();
            Assert.Equal(3u, item.ChNo);
            Assert.Equal("2", item.BelongGroup);
            Assert.DoesNotContain(define.UnDefines, i => i.ChNo == 3);
            Assert.True(status.Linking);
            Assert.Equal("2", status.LinkingGroup);
            Assert.All(others, s => Assert.False(s.Linking));

            // Moving channel 3 to group 1 empties group 2, and as group 1's only member it becomes
            // that group's main channel.
            define.SetChToGroup(3, "1");
            Assert.Empty(define.Defines.Single(d => d.Key == "2").Items);
            Assert.Equal(3u, define.Defines.Single(d => d.Key == "1").MainChNo);
            Assert.Equal("1", status.LinkingGroup);

            // An empty group name returns the same item object to UnDefines and clears the link,
            // so all 8 channels are ungrouped again.
            define.SetChToGroup(3, "");
            Assert.Same(item, define.UnDefines.Single(i => i.ChNo == 3));
            Assert.Equal("", item.BelongGroup);
            Assert.All(define.Defines, d => Assert.Empty(d.Items));
            Assert.False(status.Linking);
            Assert.Equal(8, define.UnDefines.Count);
        }

        [Fact]
        public void SetupTakesDefaultLayoutAndPairsNeighbours()
        {
            var vm = Connection.ConnectAtFactorySettings("M1212-6");
            vm.SyncGroupVM.GroupCount = 2;
            // The default lists 4, 2 and 9 for group 1. Channel 9 doesn't exist on a 6-output
            // model and is dropped, the order is kept, and the first listed, 4, becomes main.
            vm.SyncGroupVM.DefaultGroupSetting = new System.Collections.Generic.List<uint[]> { new uint[] { 4, 2, 9 } };
            vm.SyncGroupVM.Setup(true, true);
            Assert.Equal(new uint[] { 4, 2 }, vm.SyncGroupVM.Defines[0].Items.Select(i => i.ChNo));
            Assert.Equal(4u, vm.SyncGroupVM.Defines[0].MainChNo);
            Assert.Empty(vm.SyncGroupVM.Defines[1].Items);
            Assert.Equal(new uint[] { 0, 1, 3, 5 }, vm.SyncGroupVM.UnDefines.Select(i => i.ChNo));

            vm.SyncPairGroupVM.GroupCount = 3;
            // Pairs take neighbours: three groups on six outputs make the third pair 4 and 5 and
            // leave nothing ungrouped.
            vm.SyncPairGroupVM.Setup(true, false);
            Assert.Equal(new uint[] { 4, 5 }, vm.SyncPairGroupVM.Defines[2].Items.Select(i => i.ChNo));
            Assert.Empty(vm.SyncPairGroupVM.UnDefines);
        }

        [Fact]
        public void StartCopiesOnlyWhatTheDefineIncludes()
        {
            var vm = Connection.ConnectAtFactorySettings("M1212-8");
            var define = vm.SyncGroupVM;
            define.GroupCount = 1;
            define.Setup(false, true);
            define.IncludeEQ = true;
            // Only EQ is included, so starting copies main channel 2's EQ to channel 5 but leaves
            // its gain, high-pass and delay unchanged.
            define.IncludeGain = define.IncludeFilter = define.IncludeDelay = false;
            define.SetChToGroup(2, "1");
            define.SetChToGroup(5, "1");
            // Linking is stopped before the main channel is edited so the edits are not mirrored;
            // StartLinking must then do the copy.
            define.StopLinking();
            var main = Channel(vm, 2);
            var member = Channel(vm, 5);
            main.EQs[4].Gain = 6;
            main.Gain = -3;
            main.Hpf.Freq = 100;
            main.Delay = 2;

            define.StartLinking();

            Assert.Equal(6, member.EQs[4].Gain);
            Assert.Equal(0, member.Gain);
            Assert.NotEqual(100, member.Hpf.Freq);
            Assert.Equal(0, member.Delay);
            Assert.True(member.SyncLinkStatus.Linking);
            Assert.True(main.SyncLinkStatus.Linking);
            // Channel 0 is in no group and must not be linked.
            Assert.False(Channel(vm, 0).SyncLinkStatus.Linking);
        }

        [Fact]
        public void RelatePolicyLinksWithoutCopying()
        {
            var vm = Connection.ConnectAtFactorySettings("M1212-8");
            var define = vm.SyncGainGroupVM;
            define.GroupCount = 1;
            define.Setup(false, true);
            define.SetChToGroup(0, "1");
            define.SetChToGroup(1, "1");
            Channel(vm, 0).Gain = -4;
            // With RelatePolicy, starting copies nothing, so channel 1 keeps gain 0 while channel
            // 0 has -4. Later committed edits do carry over, but only the gain, since this is the
            // gain group.
            define.RelatePolicy = true;

            define.StartLinking();
            Assert.Equal(0, Channel(vm, 1).Gain);

            Channel(vm, 0).Gain = -5;
            Channel(vm, 0).Delay = 1.5;
            vm.CommitChannel(Channel(vm, 0));
            Assert.Equal(-5, Channel(vm, 1).Gain);
            Assert.Equal(0, Channel(vm, 1).Delay);
        }

        [Fact]
        public void StopEndsLinkingSoEditsStayOnTheirChannel()
        {
            var vm = Connection.ConnectAtFactorySettings("M1212-8");
            var define = vm.SyncDelayGroupVM;
            define.GroupCount = 1;
            define.Setup(false, true);
            define.SetChToGroup(6, "1");
            define.SetChToGroup(7, "1");
            define.StartLinking();
            // After StopLinking, a committed delay of 3 on channel 6 stays there, and channel 7
            // keeps 0.
            define.StopLinking();

            Channel(vm, 6).Delay = 3;
            vm.CommitChannel(Channel(vm, 6));
            Assert.Equal(0, Channel(vm, 7).Delay);
        }
    }
}
