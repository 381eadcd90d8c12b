// Stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Shell, Tasks, Info, Net.NetworkInformation):
// the application bar, the application's lifetime events, the store task and the device's state.
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public double Opacity { get; set; }

        public ApplicationBar()
        {
            Buttons = new ArrayList();
            MenuItems = new ArrayList();
            IsVisible = true;
            IsMenuEnabled = true;
            Opacity = 1;
        }
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        public ApplicationBarMenuItem() { IsEnabled = true; }
        public ApplicationBarMenuItem(string text) : this() { Text = text; }

        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        public ApplicationBarIconButton() { IsEnabled = true; }
        public ApplicationBarIconButton(Uri iconUri) : this() { IconUri = iconUri; }

        internal void RaiseClick() { if (Click != null) Click(this, EventArgs.Empty); }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
    }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    /// <summary>The application's lifetime object: the phone raises its events.</summary>
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService() { Current = this; }

        /// <summary>
        /// The SDK offers no public way to raise these events, since only the phone raises them.
        /// Here the host or a test calls these methods, and with no handler attached they do
        /// nothing.
        /// </summary>
        public void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        public void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs()); }
        public void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications, Music }

    /// <summary>There is no store here: Show only reports that the store page would open.</summary>
    public class MarketplaceDetailTask
    {
        public static event Action<MarketplaceDetailTask> Opened;
        public MarketplaceContentType ContentType { get; set; }
        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Action<MarketplaceDetailTask> opened = Opened;
            if (opened != null) opened(this);
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        /// <summary>DeviceUniqueId: a stable id of this machine.</summary>
        public static object GetValue(string propertyName)
        {
            // Only DeviceUniqueId is answered, and any other name throws here, though the SDK also
            // answers names such as DeviceName. The id is the 20-byte SHA-1 hash of the machine
            // name, so it is the same on every run on one machine.
            if (propertyName == "DeviceUniqueId")
            {
                using (SHA1 sha = SHA1.Create())
                {
                    return sha.ComputeHash(Encoding.UTF8.GetBytes("phone:" + Environment.MachineName));
                }
            }
            throw new ArgumentOutOfRangeException("propertyName");
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        private static volatile bool available = true;

        /// <summary>The device's network state; the host or a test can switch it off.</summary>
        public static bool IsNetworkAvailable { get { return available; } set { available = value; } }
    }
}
