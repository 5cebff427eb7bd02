/*
 * Backs the notifications window with the manager's notifications sorted for display, their count,
 * a flag for whether any exist, and commands to click, dismiss one or dismiss all. The constructor
 * wires the commands and subscribes to the manager's NotificationEvent. Any such event raises
 * change notifications for the three bound properties through UpdateNotificationWindow. Dismissing
 * marks a notification Dismissed and removes it through the manager's internal remove, and the
 * provider's OnDismiss is called only if that removal succeeds. A click calls the provider's
 * OnClick and removes the notification when that returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Teltarex.SolteLio.Annotations;
using ObvaFen.Services;
using ObvaFen.UI.Wizard;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Implementations;
using Teltarex.VsIde.AvrStudio.Services.NotificationService.Interfaces;
using System.Windows.Input;
using System.ComponentModel;
using Teltarex.VsIde.AvrStudio.Services.NotificationService;


namespace Teltarex.AVRStudio.Branding.SolteLio.ViewModel
{
    public class NotificationsWindowControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every displayed property reads from this manager on each get, so this class keeps no
        /// copy of the notifications.
        /// </summary>
        private readonly INotificationManagerPrivate _notificationManager;

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public ICommand ClickNotificationCommand { get; private set; }

        public ICommand DismissAllNotificationCommand { get; private set; }

        public ICommand DismissNotificationCommand { get; private set; } 

        /// <summary>
        /// Recomputed on every read, ordered by descending Severity value and, within one severity,
        /// by ascending CreationTime.
        /// </summary>
        public IEnumerable<INotification> NotificationsArray => SortedNotifications(_notificationManager.Notifications);

        public uint NotificationCount => _notificationManager.NotificationsCount;

        public NotificationsWindowControlViewModel(INotificationManagerPrivate notificationManager)
        {
            _notificationManager = notificationManager;
            SetupClickCommand();
            SetupEventListener();
        }

        /// <summary>
        /// Raised together with NotificationCount, so the UI sees both change at once.
        /// </summary>
        public bool NotificationPresent
        {
            get
            {
                return NotificationCount > 0;
            }
        }

        private void SetupClickCommand()
        {
            ClickNotificationCommand = new RelayCommand<object>(OnClickCommand);
            DismissAllNotificationCommand = new RelayCommand(OnDismissAllCommand);
            DismissNotificationCommand = new RelayCommand<object>(OnDismissCommand);
        }

        private void OnDismissCommand(object argument)
        {
            // A null parameter, or one of another type, is ignored silently.
            var notification = argument as INotification;

            if (notification == null)
                return;

            // The flag is OR-ed in, so state bits already set, such as Clicked, are kept.
            notification.State |= NotificationState.Dismissed;
            RemoveNotificationAndInvokeAction(notification);
        }

        private IEnumerable<INotification> SortedNotifications(IEnumerable<INotification> notifications)
        {
            // ToList snapshots the manager's sequence when the property is read, and the ordering
            // then runs over that list rather than the live collection.
            return notifications.ToList().OrderByDescending(x => x.Severity).ThenBy(x => x.CreationTime);
        }

        private void OnDismissAllCommand()
        {
            // Copying notification to avoid modifying NotificationList while enumerating via for each
            var notificationList = new List<INotification>(_notificationManager.Notifications);

            foreach (var n in notificationList)
            {
                n.State |= NotificationState.Dismissed;
                RemoveNotificationAndInvokeAction(n);
            }
        }

        private void RemoveNotificationAndInvokeAction(INotification notification)
        {
            // The provider is told only when the manager reports a successful removal, so a
            // notification that was already gone gets no OnDismiss.
            if (_notificationManager.RemoveNotificationInternal(notification, true))
            {
                var provider = _notificationManager.GetNotificationProvider(notification.Provider);
                // A missing provider is skipped without any message, unlike a click, which shows a
                // message box.
                provider?.OnDismiss(notification);
            }
        }

        private void SetupEventListener()
        {
            _notificationManager.NotificationEvent += UpdateNotificationWindowHandler;
        }

        private void OnClickCommand(object parameter)
        {
            var selectedNotificationItem = parameter as INotification;
            if (selectedNotificationItem != null)
            {
                InvokeNotificationAction(selectedNotificationItem);
            }
        }

        /// <summary>
        /// Every manager event triggers the same full refresh, whatever its arguments.
        /// </summary>
        private void UpdateNotificationWindowHandler(object sender, NotificationEventArgs notificationEventArgs)
        {
            UpdateNotificationWindow();
        }

        private void InvokeNotificationAction(INotification selectedNotificationItem)
        {
            if (selectedNotificationItem == null)
            {
                throw new ArgumentException("Notification");
            }
            var provider = _notificationManager.GetNotificationProvider(selectedNotificationItem.Provider);

            if (provider == null)
            {
                MessageBox.Show("Notification provider is not found !", "SolteLio", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            bool dismiss;
            // If OnClick throws, the exception is swallowed, Clicked is not set and the
            // notification stays in the list.
            try
            {
                dismiss = provider.OnClick(selectedNotificationItem);
                selectedNotificationItem.State |= NotificationState.Clicked;
            }
            catch (Exception)
            {
                dismiss = false;
            }

            if (dismiss)
            {
                // This removal goes through the public Remove, not RemoveNotificationInternal, and
                // OnDismiss is not called here.
                _notificationManager.Remove(selectedNotificationItem);
            }
        }

        /// <summary>
        /// Only raises PropertyChanged so bindings re-read the manager; it does not change any
        /// notification.
        /// </summary>
        public void UpdateNotificationWindow()
        {
            OnPropertyChanged(nameof(NotificationsArray));
            OnPropertyChanged(nameof(NotificationCount));
            OnPropertyChanged(nameof(NotificationPresent));
        }
    }
}
