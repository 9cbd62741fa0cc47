// Stand-in of Silverlight for Windows Phone, System.Windows: only the members that the app calls or its
// XAML sets. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Unlike Silverlight's class, these arguments have no Handled, so a handler cannot keep the
    /// app running.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex)
        {
            ExceptionObject = ex;
        }

        public Exception ExceptionObject { get; private set; }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler Exit;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void RaiseExit()
        {
            if (null != Exit)
            {
                Exit(this, EventArgs.Empty);
            }
        }

        internal void RaiseUnhandledException(Exception ex)
        {
            if (null != UnhandledException)
            {
                UnhandledException(this, new ApplicationUnhandledExceptionEventArgs(ex));
            }
        }
    }

    public class PropertyMetadata
    {
        internal readonly object m_defaultValue;

        public PropertyMetadata(object defaultValue)
        {
            m_defaultValue = defaultValue;
        }
    }

    public class DependencyProperty
    {
        internal readonly object m_defaultValue;

        private DependencyProperty(object defaultValue)
        {
            m_defaultValue = defaultValue;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(null == defaultMetadata ? null : defaultMetadata.m_defaultValue);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> m_values = new Dictionary<DependencyProperty, object>();

        // The component whose XAML made this object: its names are the ones this object can find.
        internal FrameworkElement m_nameScope;

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return m_values.TryGetValue(dp, out value) ? value : dp.m_defaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            m_values[dp] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public double Opacity { get; set; } = 1.0;
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class FrameworkElement : UIElement
    {
        // The x:Names of the XAML loaded onto this component.
        internal Dictionary<string, object> m_names;

        public string Name { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event RoutedEventHandler Loaded;

        /// <summary>
        /// Only names of XAML loaded onto this element itself are found; an element made by that
        /// XAML gives null here, while Silverlight searches its name scope.
        /// </summary>
        public object FindName(string name)
        {
            object found = null;
            if (null != m_names)
            {
                m_names.TryGetValue(name, out found);
            }
            return found;
        }

        internal void RaiseLoaded()
        {
            if (null != Loaded)
            {
                Loaded(this, new RoutedEventArgs());
            }
        }
    }

    public struct Duration
    {
        private readonly TimeSpan? m_timeSpan;

        public Duration(TimeSpan timeSpan)
        {
            m_timeSpan = timeSpan;
        }

        public bool HasTimeSpan
        {
            get { return m_timeSpan.HasValue; }
        }

        public TimeSpan TimeSpan
        {
            get { return m_timeSpan.Value; }
        }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }
}
