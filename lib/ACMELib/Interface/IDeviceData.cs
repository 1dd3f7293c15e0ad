/*
 * The views of the device model that the UI and the controller share: output channels, the
 * description, scenes, and the allowed line-in sources. IInputTypeSetting holds one input's place
 * in the factory input layout.
 */
using System.Collections.Generic;
using ACME.Base;

namespace ACME.Interface
{
    public interface IDeviceData
    {
        IOutputChannelData[] OutputChannelDatas { get; }

        uint OutCount { get; }

        IAudioAttribute DataDescription { get; }

        byte BTDefaultVol { get; set; }

        AuthSetting[] Auth { get; }

        IList<ILineInSource> AllowLineInSources { get; }
    }

    public interface IOutputChannelData
    {
        uint OutputChannelNo { get; }

        OutputType OutputType { get; set; }
    }

    public interface ILineInSource
    {
        LineInSourceType SrcType { get; }
    }

    public interface IInputTypeSetting
    {
        InputType InputType { get; }

        bool Used { get; set; }

        /// <summary>
        /// Written as one byte in the manufacturer records when Used is true, and an unused input
        /// is written as 0xFF instead.
        /// </summary>
        sbyte Position { get; set; }
    }
}
