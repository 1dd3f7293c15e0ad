using System;
using System.Windows.Controls;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// A view the main window shows as a dialog, one at a time: InitShow fills it from the context, CloseMe asks
    /// the main window to hide it.
    /// </summary>
    public class DialogViewBase : UserControl
    {
        public DialogViewBase()
        {
            TitleKey = GetType().Name;
        }

        public IContext Context { get; protected set; }

        protected IContext context
        {
            get { return Context; }
        }

        public IController controller { get; protected set; }

        /// <summary>Resource key of the dialog title.</summary>
        public string TitleKey { get; set; }

        public event EventHandler CloseRequested;

        public virtual void InitShow(IContext ctx)
        {
            Context = ctx;
            controller = ctx.Controller;
        }

        public virtual void ClearContext()
        {
            Context = null;
            controller = null;
        }

        public void CloseMe()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
