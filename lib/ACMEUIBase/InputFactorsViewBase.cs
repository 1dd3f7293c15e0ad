/*
 * Binds the view to the active device's input sources and subscribes to each source's property
 * changes. Any change on any source makes the controller write all settings. Watch detaches from
 * the old list before switching, and ClearContext detaches before the controller is cleared.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ACME.Data;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// Shows the device's input sources; a changed factor is written to the device.
    /// </summary>
    public class InputFactorsViewBase : DialogViewBase
    {
        /// <summary>
        /// Starts empty so the first Watch(false) has nothing to detach.
        /// </summary>
        private List<InputSource> sources = new List<InputSource>();

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            Watch(false);
            // The cast throws if the active device data is not a DeviceData.
            sources = ((DeviceData)ctx.ActiveDeviceData).InputSources;
            Watch(true);
            DataContext = sources;
        }

        public override void ClearContext()
        {
            // Must run before base.ClearContext: a change arriving after controller is nulled
            // would reach FactorChanged with no controller.
            Watch(false);
            base.ClearContext();
        }

        private void Watch(bool on)
        {
            // The foreach casts each source and throws InvalidCastException if one does not
            // implement INotifyPropertyChanged.
            foreach (INotifyPropertyChanged source in sources)
            {
                // Removing first makes Watch(true) idempotent: calling it twice still leaves one
                // handler per source.
                source.PropertyChanged -= FactorChanged;
                if (on)
                {
                    source.PropertyChanged += FactorChanged;
                }
            }
        }

        private void FactorChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires for any property of any source, not only factors, and writes every setting
            // each time.
            controller.WriteSettings();
        }
    }
}
