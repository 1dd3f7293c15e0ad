// Stands in for the DSP hardware: one in-memory device per model, with the memory a real unit keeps
// (current settings, scenes, manufacturer block with its noise level, flash). No hardware is reached.
using System;
using System.Collections.Generic;
using ACME.Communicate;
using ACME.Interface;

namespace ACME.Device
{
    /// <summary>
    /// The attached device of the stand-in: the model the environment variable SIMULATED_DEVICE names when the
    /// program starts, none for "none", M1212-12 when it is unset. Tests set Attached or AttachedModel.
    /// </summary>
    public static class SimulatedDevices
    {
        private static readonly string named = Environment.GetEnvironmentVariable("SIMULATED_DEVICE");

        public static bool Attached = named != "none";

        public static string AttachedModel = string.IsNullOrEmpty(named) ? "M1212-12" : named;

        private static readonly Dictionary<string, SimulatedDevice> devices = new Dictionary<string, SimulatedDevice>();

        internal static SimulatedDevice Get(string model, int productId, int manufacturerSize)
        {
            lock (devices)
            {
                if (!devices.TryGetValue(model, out var device))
                {
                    device = new SimulatedDevice(model, productId, manufacturerSize);
                    devices[model] = device;
                }
                return device;
            }
        }
    }

    /// <summary>
    /// The memory of one simulated unit.
    /// </summary>
    public class SimulatedDevice : IAudioDevice
    {
        public const int FlashSize = 0x80000;

        internal SimulatedDevice(string model, int productId, int manufacturerSize)
        {
            Model = model;
            ConnectPoint = new HIDConnectPoint { VendorID = 0x0483, ProductID = productId };
            Manufacturer = new byte[manufacturerSize];
        }

        public string Model { get; private set; }

        public bool ActualConnected { get; internal set; }

        public object ConnectPoint { get; private set; }

        internal byte[] Settings = new byte[0];

        internal readonly Dictionary<uint, byte[]> Scenes = new Dictionary<uint, byte[]>();

        internal byte[] Manufacturer;

        internal readonly byte[] Flash = new byte[FlashSize];

        public void Close()
        {
            ActualConnected = false;
        }
    }
}
