// Stand-in for the ToastNotifications library (not served by NuGet here): a small working
// replacement with only the members this program calls. Each message is shown as a small window
// near a corner of the parent window, for the configured lifetime, at most the configured count.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using ToastNotifications.Core;
using ToastNotifications.Lifetime;
using ToastNotifications.Position;

namespace ToastNotifications
{
    public class DisplayOptions
    {
        public bool TopMost { get; set; }
        public double Width { get; set; } = 250;
    }

    public class NotifierConfiguration
    {
        public WindowPositionProvider PositionProvider { get; set; }
        public TimeAndCountBasedLifetimeSupervisor LifetimeSupervisor { get; set; }
        public Dispatcher Dispatcher { get; set; }
        public DisplayOptions DisplayOptions { get; } = new DisplayOptions();
    }

    public class Notifier : IDisposable
    {
        readonly NotifierConfiguration cfg = new NotifierConfiguration();
        readonly List<Window> shown = new List<Window>();

        public Notifier(Action<NotifierConfiguration> configure)
        {
            configure(cfg);
        }

        internal void Show(string message, Brush background, MessageOptions options)
        {
            cfg.Dispatcher.Invoke(() =>
            {
                while (shown.Count >= cfg.LifetimeSupervisor.MaximumCount)
                    Close(shown[0]);
                var toast = new Window
                {
                    WindowStyle = WindowStyle.None, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false,
                    ShowActivated = false, Topmost = cfg.DisplayOptions.TopMost, Width = cfg.DisplayOptions.Width,
                    SizeToContent = SizeToContent.Height, Background = background, Tag = message,
                    Content = new TextBlock { Text = message, Foreground = Brushes.White, Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap }
                };
                var timer = new DispatcherTimer(cfg.LifetimeSupervisor.Lifetime, DispatcherPriority.Normal, (s, e) => Close(toast), cfg.Dispatcher);
                if (options.FreezeOnMouseEnter) toast.MouseEnter += (s, e) => timer.Stop();
                if (options.UnfreezeOnMouseLeave) toast.MouseLeave += (s, e) => timer.Start();
                toast.Closed += (s, e) => timer.Stop();
                shown.Add(toast);
                toast.Show();
                Arrange();
            });
        }

        void Arrange()
        {
            double bottom = 0;
            foreach (var toast in Enumerable.Reverse(shown))
            {
                Point corner = cfg.PositionProvider.GetCorner(toast.ActualWidth);
                toast.Left = corner.X;
                toast.Top = corner.Y - bottom - toast.ActualHeight;
                bottom += toast.ActualHeight + 5;
            }
        }

        void Close(Window toast)
        {
            shown.Remove(toast);
            toast.Close();
            Arrange();
        }

        public void ClearMessages()
        {
            cfg.Dispatcher.Invoke(() => { foreach (var toast in shown.ToList()) Close(toast); });
        }

        public void ClearMessages(string message)
        {
            cfg.Dispatcher.Invoke(() => { foreach (var toast in shown.Where(t => (string)t.Tag == message).ToList()) Close(toast); });
        }

        public void Dispose()
        {
            ClearMessages();
        }
    }
}

namespace ToastNotifications.Core
{
    public class MessageOptions
    {
        public bool FreezeOnMouseEnter { get; set; }
        public bool UnfreezeOnMouseLeave { get; set; }
    }
}

namespace ToastNotifications.Lifetime
{
    public class MaximumNotificationCount
    {
        internal int Count;
        public static MaximumNotificationCount FromCount(int count) => new MaximumNotificationCount { Count = count };
    }

    public class TimeAndCountBasedLifetimeSupervisor
    {
        internal TimeSpan Lifetime;
        internal int MaximumCount;

        public TimeAndCountBasedLifetimeSupervisor(TimeSpan notificationLifetime, MaximumNotificationCount maximumNotificationCount)
        {
            Lifetime = notificationLifetime;
            MaximumCount = maximumNotificationCount.Count;
        }
    }
}

namespace ToastNotifications.Position
{
    public enum Corner { BottomRight }

    public class WindowPositionProvider
    {
        readonly Window parentWindow;
        readonly double offsetX, offsetY;

        /// <summary>
        /// The corner argument is ignored here and toasts always stack from the parent's
        /// bottom-right, whereas the ToastNotifications library places them at the corner it is
        /// given.
        /// </summary>
        public WindowPositionProvider(Window parentWindow, Corner corner, double offsetX, double offsetY)
        {
            this.parentWindow = parentWindow;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        /// <summary>
        /// Where the newest toast's bottom-left point goes: the bottom-right corner of the parent
        /// window, or of the work area while the parent is not shown, less the offsets.
        /// </summary>
        internal Point GetCorner(double toastWidth)
        {
            Rect area = parentWindow != null && parentWindow.IsVisible
                ? new Rect(parentWindow.Left, parentWindow.Top, parentWindow.ActualWidth, parentWindow.ActualHeight)
                : SystemParameters.WorkArea;
            return new Point(area.Right - offsetX - toastWidth, area.Bottom - offsetY);
        }
    }
}

namespace ToastNotifications.Messages
{
    public static class NotifierExtensions
    {
        public static void ShowInformation(this Notifier notifier, string message, MessageOptions options) => notifier.Show(message, Brushes.SteelBlue, options);
        public static void ShowSuccess(this Notifier notifier, string message, MessageOptions options) => notifier.Show(message, Brushes.SeaGreen, options);
        public static void ShowWarning(this Notifier notifier, string message, MessageOptions options) => notifier.Show(message, Brushes.DarkOrange, options);
        public static void ShowError(this Notifier notifier, string message, MessageOptions options) => notifier.Show(message, Brushes.Firebrick, options);
    }
}
