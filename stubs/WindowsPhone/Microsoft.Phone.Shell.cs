// Stand-in of Microsoft.Phone.Shell: the application service whose lifetime events the phone host raises,
// its page state and idle detection, and the application bar's menu.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// Kept in memory for the run only: the phone saves State when it tombstones the app and
        /// hands it back on reactivation, which never happens here.
        /// </summary>
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching()
        {
            if (null != Launching)
            {
                Launching(this, new LaunchingEventArgs());
            }
        }

        internal void RaiseClosing()
        {
            if (null != Closing)
            {
                Closing(this, new ClosingEventArgs());
            }
        }

        internal void RaiseActivated()
        {
            if (null != Activated)
            {
                Activated(this, new ActivatedEventArgs());
            }
        }

        internal void RaiseDeactivated()
        {
            if (null != Deactivated)
            {
                Deactivated(this, new DeactivatedEventArgs());
            }
        }
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;

        public bool IsMenuEnabled { get; set; } = true;

        public double Opacity { get; set; } = 1.0;

        /// <summary>
        /// Only the menu is modelled: the phone's ApplicationBar also has icon Buttons, which this
        /// stub lacks.
        /// </summary>
        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (null != Click)
            {
                Click(this, EventArgs.Empty);
            }
        }
    }
}
