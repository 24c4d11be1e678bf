/*
 * Provides a log console control. When its XAML loads, it binds a list to a collection that gains
 * an entry for each Unity log message, and it shows that list inside a popup. IsOpen is mirrored
 * onto the popup, and the Container element is kept the size of the Root element by following
 * Root's SizeChanged events. Both property callbacks can fire before the XAML elements are found,
 * so they check for that, and OnInitialized copies the current values afterwards.
 */
using Noesis;

using System.Collections.ObjectModel;



using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    public class Console : UserControl
    {
        /// <summary>
        /// One captured log message, with the stack trace and severity that Unity passes to the log
        /// callback.
        /// </summary>
        public class Log
        {
            public string Message { get; set; }
            public string StackTrace { get; set; }
            public LogType Type { get; set; }
        }

        public static DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen),
            typeof(bool),
            typeof(Console),
            new PropertyMetadata(false, isOpenChanged));

       
        public static DependencyProperty RootProperty = DependencyProperty.Register(
            nameof(Root),
            typeof(FrameworkElement),
            typeof(Console),
            new PropertyMetadata(null, onRootChanged));

        private ListBox _logList;
        private Popup _popup;
        private ObservableCollection<Log> _logs;
        private FrameworkElement _container;

        public bool IsOpen 
        {
            get { return (bool)GetValue(IsOpenProperty); } 
            set { SetValue(IsOpenProperty, value); }
        }

        public FrameworkElement Root
        {
            get { return (FrameworkElement)GetValue(RootProperty); }
            set { SetValue(RootProperty, value); }
        }

        public Console()
        {
            // The collection is created before InitializeComponent, because loading the XAML
            // raises Initialized, and OnInitialized binds _logs as the list's ItemsSource.
            _logs = new ObservableCollection<Log>();
            Initialized += OnInitialized;
            InitializeComponent();
        }

        void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/GALLANIX/UserControls/Console/Console.xaml");
        }

        /// <summary>
        /// Each named element is looked up and cast without checks, so the XAML must contain
        /// LogList, Popup, CloseButton and Container of those types.
        /// </summary>
        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            _logList = FindName("LogList") as ListBox;
            _logList.ItemsSource = _logs;

            _popup = FindName("Popup") as Popup;
            (FindName("CloseButton") as Button).Click += closeConsole;
            _container = FindName("Container") as FrameworkElement;

            UnityEngine.Application.logMessageReceived += handleLog;
            if(Root != null)
            {
                _container.Width = Root.ActualWidth;
                _container.Height = Root.ActualHeight;
            }
            // isOpenChanged returns early while _popup is null, so a value set before loading only
            // reaches the popup here.
            _popup.IsOpen = IsOpen;
        }

        private void handleLog(string message, string stackTrace, LogType type)
        {
            Log log = new Log();
            log.Message = message;
            log.StackTrace = stackTrace;
            log.Type = type;
            _logs.Add(log);
        }

        private void closeConsole(object sender, RoutedEventArgs args)
        {
            // Setting the dependency property rather than the popup keeps IsOpen and the popup in
            // step through isOpenChanged.
            IsOpen = false;
        }

        private static void isOpenChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            Console console = sender as Console;

            if(console._popup == null)
            {
                return;
            }
            console._popup.IsOpen = System.Convert.ToBoolean(args.NewValue);
        }

        void rootSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _container.Width = e.NewSize.Width;
            _container.Height = e.NewSize.Height;
        }

        /// <summary>
        /// Moves the SizeChanged subscription from the old root to the new one; a null new root
        /// leaves the container size as it was.
        /// </summary>
        private static void onRootChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            Console console = sender as Console;
            FrameworkElement newRoot = args.NewValue as FrameworkElement;
            FrameworkElement oldRoot = args.OldValue as FrameworkElement;

            if(newRoot != null)
            {
                // Before OnInitialized there is no container yet; OnInitialized sizes it from Root
                // at that point.
                if(console._container != null)
                {
                    console._container.Width = newRoot.ActualWidth;
                    console._container.Height = newRoot.ActualHeight;
                }
                newRoot.SizeChanged += console.rootSizeChanged;
            }
            if(oldRoot != null)
            {
                oldRoot.SizeChanged -= console.rootSizeChanged;
            }
        }
    }
}
