/*
 * Stand-in for the Windows Phone runtime and its vibration motor: what Vibra calls, and the
 * phone's inputs (a tap on a named button, the back key) and screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class FrameworkElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return names.GetValueOrDefault(name);
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Application
    {
        public static Application Current { get; } = new Application();

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        // Creates the named elements whose types are held here, with their attributes and events.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string file;
            XElement root = XElement.Load(Locate(resourceLocator, out file).GetManifestResourceStream(file));
            foreach (XElement element in root.DescendantsAndSelf())
            {
                string name = (string)element.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml"));
                Type type = typeof(Application).Assembly.GetType("System.Windows.Controls." + element.Name.LocalName);
                object target = element == root ? component : name != null && type != null ? ((FrameworkElement)component).names[name] = Activator.CreateInstance(type) : null;
                // Attributes whose value starts with a brace are skipped, so a binding or
                // StaticResource in the XAML has no effect in this stub, unlike Silverlight, which
                // resolves these markup extensions.
                foreach (XAttribute attribute in element.Attributes().Where(a => target != null && a.Name.Namespace == XNamespace.None && !a.Value.StartsWith("{")))
                {
                    EventInfo eventInfo = target.GetType().GetEvent(attribute.Name.LocalName);
                    PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                    if (eventInfo != null)
                    {
                        eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, attribute.Value));
                    }
                    else if (property != null)
                    {
                        property.SetValue(target, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, attribute.Value) : attribute.Value);
                    }
                }
            }
        }

        // Splits "/Assembly;component/File.xaml?query" into its assembly and file.
        internal static Assembly Locate(Uri uri, out string file)
        {
            string[] parts = uri.OriginalString.Split('?')[0].TrimStart('/').Split(";component/");
            file = parts[1];
            return Assembly.Load(parts[0]);
        }
    }
}

namespace System.Windows.Controls
{
    public class Button : FrameworkElement
    {
        public object Content { get; set; }

        public bool IsEnabled { get; set; } = true;

        public Visibility Visibility { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class Page : FrameworkElement
    {
        internal Uri Source;

        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; } = new NavigationContext();

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }
}

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back
    }

    /// <summary>
    /// These arguments carry nothing in this stub; the phone's NavigationEventArgs also give the
    /// Uri and the NavigationMode, so a page here cannot use them to tell a back arrival from a new
    /// one.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    /// <summary>
    /// There is no Cancel property here, so a page cannot stop a navigation in this stub, unlike
    /// the phone, whose NavigatingCancelEventArgs can be cancelled.
    /// </summary>
    public class NavigatingCancelEventArgs : EventArgs
    {
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    // Requests that the frame carries out once the handler returns; the last one wins. Null is back.
    public class NavigationService
    {
        internal readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        internal Uri pending;
        internal bool requested;

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            pending = source;
            requested = true;
            return true;
        }

        /// <summary>
        /// With an empty back stack this closes the app in this stub, unlike the phone, where
        /// GoBack throws InvalidOperationException when CanGoBack is false.
        /// </summary>
        public void GoBack()
        {
            pending = null;
            requested = true;
        }
    }
}

namespace Microsoft.Phone.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class PhoneApplicationPage : Page
    {
        protected internal virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }
    }

    // The phone's frame and its inputs. Content is null once the app has closed.
    public class PhoneApplicationFrame
    {
        private readonly NavigationService navigationService = new NavigationService();

        public PhoneApplicationPage Content { get; private set; }

        public void Navigate(Uri source)
        {
            navigationService.Navigate(source);
            CarryOut();
        }

        // A tap reaches the button's Click only while it is visible and enabled.
        public void Tap(string name)
        {
            Button button = Content?.FindName(name) as Button;
            if (button != null && button.Visibility == Visibility.Visible && button.IsEnabled)
            {
                button.RaiseClick();
            }
            CarryOut();
        }

        // The back key goes back unless the page cancels; on the first page the app closes.
        public void PressBackKey()
        {
            CancelEventArgs e = new CancelEventArgs();
            Content?.OnBackKeyPress(e);
            if (Content != null && !e.Cancel)
            {
                navigationService.GoBack();
            }
            CarryOut();
        }

        // The page with its query, then each button's state.
        public string Screen()
        {
            string screen = Content == null ? "(closed)" : Content.Source.OriginalString;
            foreach (KeyValuePair<string, object> named in Content?.names ?? new Dictionary<string, object>())
            {
                Button button = (Button)named.Value;
                screen += "\n  " + named.Key + ": " + button.Content + ", " + button.Visibility + (button.IsEnabled ? ", enabled" : ", disabled");
            }
            return screen;
        }

        private void CarryOut()
        {
            while (navigationService.requested)
            {
                Uri source = navigationService.pending;
                navigationService.requested = false;
                PhoneApplicationPage leaving = Content;
                leaving?.OnNavigatingFrom(new NavigatingCancelEventArgs { NavigationMode = source == null ? NavigationMode.Back : NavigationMode.New });
                if (source == null)
                {
                    Content = navigationService.backStack.Count > 0 ? navigationService.backStack.Pop() : null;
                }
                else
                {
                    if (leaving != null)
                    {
                        navigationService.backStack.Push(leaving);
                    }
                    Content = Open(source);
                }
                Content?.OnNavigatedTo(new NavigationEventArgs());
                Content?.RaiseLoaded();
            }
        }

        // Creates the page class named like the file, with the query in its context.
        private PhoneApplicationPage Open(Uri source)
        {
            string file;
            Type type = Application.Locate(source, out file).GetTypes().First(t => t.Name + ".xaml" == file);
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.Source = source;
            page.NavigationService = navigationService;
            foreach (string pair in source.OriginalString.Split('?').Skip(1).SelectMany(query => query.Split('&')))
            {
                string[] nameAndValue = pair.Split('=', 2);
                page.NavigationContext.QueryString[nameAndValue[0]] = nameAndValue[1];
            }
            return page;
        }
    }
}

namespace Microsoft.Devices
{
    // The motor runs until the last requested duration is over; a Start that finds it off prints.
    public class VibrateController
    {
        private DateTime offAt;

        public static VibrateController Default { get; } = new VibrateController();

        /// <summary>
        /// Any duration is accepted here; the phone's VibrateController throws
        /// ArgumentOutOfRangeException for a negative duration or one over five seconds.
        /// </summary>
        public void Start(TimeSpan duration)
        {
            lock (this)
            {
                if (DateTime.UtcNow >= offAt)
                {
                    Console.WriteLine("motor: vibrating");
                }
                offAt = DateTime.UtcNow + duration;
            }
        }
    }
}
