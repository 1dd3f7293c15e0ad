/*
 * A handle on a device: its model name, live connection state, connect point, and Close.
 */
namespace ACME.Interface
{
    public interface IAudioDevice
    {
        string Model { get; }

        bool ActualConnected { get; }

        object ConnectPoint { get; }

        void Close();
    }
}
