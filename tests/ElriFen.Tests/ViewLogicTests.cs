using System.Linq;
using ACME.Base;
using ACME.Data;
using Xunit;

namespace ElriFen.Tests
{
    public class ViewLogicTests
    {
        [Fact]
        public void SceneStartsWithTheSourcePairedToIt()
        {
            var context = Connection.Connect("M1212-8");
            var controller = context.Controller;
            controller.SaveScene(4, "Night");

            Assert.Equal(FailReason.Success, controller.SetSceneSource(4, LineInSourceType.BT).Reason);
            Assert.Equal(LineInSourceType.BT, controller.DeviceData.Auth.Single(s => s.No == 4).Source);

            var again = Connection.Connect("M1212-8");
            Assert.Equal(LineInSourceType.BT, again.ActiveDeviceData.Auth.Single(s => s.No == 4).Source);
            again.Controller.LoadScene(4);
            Assert.Equal(LineInSourceType.BT, ((DeviceData)again.ActiveDeviceData).DefaultLineIn);
        }

        [Fact]
        public void SceneNeverSavedKeepsItsSource()
        {
            var context = Connection.Connect("M1212-10");
            context.Controller.EnterResetFactoryMode();

            Assert.Equal(FailReason.InvalidData, context.Controller.SetSceneSource(6, LineInSourceType.USB).Reason);
            Assert.Equal(LineInSourceType.LineInput1, context.ActiveDeviceData.Auth.Single(s => s.No == 6).Source);
        }
    }
}
