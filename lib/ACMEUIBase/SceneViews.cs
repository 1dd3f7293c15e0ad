using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ACME.Base;
using ACME.Interface;

namespace ACME.UIBase
{
    /// <summary>
    /// Names scene SceneNo and saves the current settings into it.
    /// </summary>
    public class SaveSceneView : DialogViewBase
    {
        private readonly TextBox name = new TextBox { MinWidth = 160, Margin = new Thickness(4) };

        public SaveSceneView()
        {
            var save = new Button { Margin = new Thickness(4) };
            save.SetResourceReference(ContentControl.ContentProperty, "Scene_Save");
            save.Click += (s, e) =>
            {
                controller.SaveScene(SceneNo, name.Text);
                CloseMe();
            };
            Content = new StackPanel { Children = { name, save } };
        }

        public uint SceneNo { get; set; }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            name.Text = ctx.ActiveDeviceData.Auth.FirstOrDefault(s => s.No == SceneNo)?.Name;
        }
    }

    /// <summary>
    /// Asks the password of a locked scene and unlocks it.
    /// </summary>
    public class LockSceneView : DialogViewBase
    {
        private readonly PasswordBox password = new PasswordBox { MinWidth = 160, Margin = new Thickness(4) };
        private readonly TextBlock wrong = new TextBlock { Margin = new Thickness(4), Visibility = Visibility.Collapsed };

        public LockSceneView()
        {
            wrong.SetResourceReference(TextBlock.TextProperty, "Scene_WrongPassword");
            wrong.SetResourceReference(TextBlock.ForegroundProperty, "ErrorBrush");
            var unlock = new Button { Margin = new Thickness(4), IsDefault = true };
            unlock.SetResourceReference(ContentControl.ContentProperty, "Scene_Unlock");
            unlock.Click += (s, e) =>
            {
                if (password.Password == Scene.Password)
                {
                    Scene.IsUnLock = true;
                    CloseMe();
                }
                else
                {
                    wrong.Visibility = Visibility.Visible;
                }
            };
            Content = new StackPanel { Children = { password, wrong, unlock } };
        }

        public AuthSetting Scene { get; set; }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            password.Clear();
            wrong.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Pairs each scene with the input it starts with.
    /// </summary>
    public class SourcePairSceneView : DialogViewBase
    {
        private readonly StackPanel rows = new StackPanel();

        public SourcePairSceneView()
        {
            Content = rows;
        }

        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            rows.Children.Clear();
            var sources = ctx.ActiveDeviceData.AllowLineInSources.Select(s => s.SrcType).ToList();
            foreach (var scene in ctx.ActiveDeviceData.Auth)
            {
                var combo = new ComboBox { ItemsSource = sources, SelectedItem = scene.Source, MinWidth = 100 };
                combo.SelectionChanged += (s, e) =>
                {
                    if (controller.SetSceneSource(scene.No, (LineInSourceType)combo.SelectedItem).Reason != FailReason.Success)
                    {
                        combo.SelectedItem = scene.Source;
                    }
                };
                var row = new DockPanel { Margin = new Thickness(4) };
                row.Children.Add(new TextBlock { Text = scene.No + " " + scene.Name, MinWidth = 120 });
                row.Children.Add(combo);
                rows.Children.Add(row);
            }
        }
    }
}
