namespace ACME.Communicate
{
    /// <summary>
    /// The USB HID address a device is connected through.
    /// </summary>
    public class HIDConnectPoint
    {
        public int VendorID { get; set; }

        public int ProductID { get; set; }
    }
}
