/*
 * Shows toast notifications in the bottom-right corner of the application's main window and copies
 * each shown or cleared message into the shared serial view model's ErrorMessage. Two notifiers
 * share the same position, width and five-message cap. Information and success messages go to the
 * one that keeps them for 6 seconds, and warnings and errors go to the one that keeps them for 12
 * seconds. Every Show method makes a message pause while the mouse is over it. Construction reads
 * Application.Current's main window and dispatcher, so it needs a running WPF application.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using ToastNotifications;
using ToastNotifications.Core;
using ToastNotifications.Lifetime;
using ToastNotifications.Messages;
using ToastNotifications.Position;

namespace Visio
{
    public class ToastViewModel : INotifyPropertyChanged
    {
        private readonly Notifier _errorsNotifier;

        private readonly Notifier _notifier;

        public ToastViewModel()
        {
            _notifier = new Notifier(cfg =>
            {
                // Anchored 25 pixels in from the bottom-right corner of the main window as it is
                // when this instance is built.
                cfg.PositionProvider = new WindowPositionProvider(
                    parentWindow: Application.Current.MainWindow,
                    corner: Corner.BottomRight,
                    offsetX: 25,
                    offsetY: 25);

                // At most five messages from this notifier are kept at once, each for six seconds.
                cfg.LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(
                    notificationLifetime: TimeSpan.FromSeconds(6),
                    maximumNotificationCount: MaximumNotificationCount.FromCount(5));

                // Displays run on the application's UI dispatcher, whichever thread calls a Show
                // method.
                cfg.Dispatcher = Application.Current.Dispatcher;
                cfg.DisplayOptions.TopMost = false;
                cfg.DisplayOptions.Width = 250;
            });

            // Warnings and errors get their own notifier so they can stay on screen twice as long.
            _errorsNotifier = new Notifier(cfg =>
            {
                cfg.PositionProvider = new WindowPositionProvider(
                    parentWindow: Application.Current.MainWindow,
                    corner: Corner.BottomRight,
                    offsetX: 25,
                    offsetY: 25);

                cfg.LifetimeSupervisor = new TimeAndCountBasedLifetimeSupervisor(
                    notificationLifetime: TimeSpan.FromSeconds(12),
                    maximumNotificationCount: MaximumNotificationCount.FromCount(5));

                cfg.Dispatcher = Application.Current.Dispatcher;
                cfg.DisplayOptions.TopMost = false;
                cfg.DisplayOptions.Width = 250;
            });

            _notifier.ClearMessages();
        }
        /// <summary>
        /// Disposes both notifiers. The fields are readonly, so this instance cannot create new
        /// ones afterwards.
        /// </summary>
        public void OnUnloaded()
        {
            _notifier.Dispose();
            _errorsNotifier.Dispose();
        }
        public void ShowInformation(String message)
        {
            _notifier.ShowInformation(message, new MessageOptions { FreezeOnMouseEnter = true, UnfreezeOnMouseLeave = true });
            // ErrorMessage receives every message, information and success included, but only when
            // the serial singleton exists.
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }
        public void ShowInformation(String message, MessageOptions opts)
        {
            // Whatever freeze settings the caller put in opts, both are set to true before the
            // message is shown.
            opts.FreezeOnMouseEnter = true;
            opts.UnfreezeOnMouseLeave = true;
            _notifier.ShowInformation(message, opts);
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }
        public void ShowSuccess(String message)
        {
            _notifier.ShowSuccess(message, new MessageOptions { FreezeOnMouseEnter = true, UnfreezeOnMouseLeave = true });
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }
        public void ShowSuccess(String message, MessageOptions opts)
        {
            opts.FreezeOnMouseEnter = true;
            opts.UnfreezeOnMouseLeave = true;
            _notifier.ShowSuccess(message, opts);
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }
        /// <summary>
        /// Clears messages only on the information and success notifier, passing msg to its
        /// ClearMessages, and sets ErrorMessage to an empty string.
        /// </summary>
        internal void ClearMessages(String msg) {
            _notifier.ClearMessages(msg);
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = "";
        }

        public void ShowWarning(String message)
        {
            _errorsNotifier.ShowWarning(message, new MessageOptions { FreezeOnMouseEnter = true, UnfreezeOnMouseLeave = true });
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }
        public void ShowWarning(String message, MessageOptions opts)
        {
            opts.FreezeOnMouseEnter = true;
            opts.UnfreezeOnMouseLeave = true;
            _errorsNotifier.ShowWarning(message, opts);
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }

        public void ShowError(String message)
        {
            _errorsNotifier.ShowError(message, new MessageOptions { FreezeOnMouseEnter = true, UnfreezeOnMouseLeave = true });
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }
        public void ShowError(String message, MessageOptions opts)
        {
            opts.FreezeOnMouseEnter = true;
            opts.UnfreezeOnMouseLeave = true;
            _errorsNotifier.ShowError(message, opts);
            if (ViewModelSerial.ViewModelSerialInstance != null) ViewModelSerial.ViewModelSerialInstance.ErrorMessage = message; //mostra l'errore
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName fills propertyName with the name of the calling
        /// member.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
