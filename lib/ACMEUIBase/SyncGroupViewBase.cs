using System.Windows;
using ACME.ViewModel;

namespace ACME.UIBase
{
    /// <summary>
    /// Edits one sync-group define: which channels each group holds, and starts or stops their linking.
    /// </summary>
    public abstract class SyncGroupViewBase : DialogViewBase
    {
        private SyncGroupViewModel<uint> vmLocal;

        public SyncGroupViewModel<uint> VmLocal
        {
            get { return vmLocal; }
            set
            {
                vmLocal = value;
                DataContext = value;
            }
        }

        protected virtual void Start_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.StartLinking();
        }

        protected void Stop_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.StopLinking();
        }

        protected void Empty_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.ClearDefine();
        }

        protected void Default_Button_Click(object sender, RoutedEventArgs e)
        {
            VmLocal.StopLinking();
            VmLocal.Setup(true, true);
        }
    }
}
