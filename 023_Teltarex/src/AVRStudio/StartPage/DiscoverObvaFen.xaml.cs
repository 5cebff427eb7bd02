using System.Windows;
using System.Windows.Input;
using Teltarex.AVRStudio.StartPage;
using EnvDTE;
using ObvaFen.UI.Wizard;
using ObvaFen.UI.Wizard.ViewModels;
using ObvaFen.Utilities.Shell;
using RelayCommand = ObvaFen.UI.Wizard.RelayCommand;

namespace Teltarex.AVRStudio.StartPage
{
    /// <summary>
    ///     User control for Discover Teltarex Studio wizard page
    /// </summary>
    public partial class DiscoverObvaFen
    {
        #region Constructors

        /// <summary>
        ///     Constructor for User Control
        /// </summary>
        public DiscoverObvaFen()
        {
            InitializeComponent();
            // Each control gets its own view model; only the DTE is shared, through a static
            // field.
            DataContext = new DiscoverObvaFenViewModel();
        }
        #endregion

        #region Private Methods


        /// <summary>
        /// Key down event handler 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // The handler sits on the window, so F1 anywhere in it opens help by a fixed keyword.
            if (e.Key == Key.F1)
            {
                var help = ShellServices.Help();
                if (help != null)
                {
                    help.DisplayTopicFromF1Keyword("teltarex.studio.features.new");
                }
            }
        }

        /// <summary>
        /// Loaded event handler for discover Teltarex Studio page to attach events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooked at Loaded because the hosting window can only be found once the control is in
            // a visual tree.
            var window = System.Windows.Window.GetWindow(this);
            window.KeyDown += UserControl_KeyDown;
        }
        #endregion
    }

    /// <summary>
    /// ViewModel that provides functionalities for discover Teltarex Studio page.
    /// </summary>
    class DiscoverObvaFenViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        static DTE _dte;
        /// <summary>
        /// Event handler for propery change
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name when none is given.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Instance of DTE get property
        /// </summary>
        public static DTE dte
        {
            get
            {
                // The field is shared by all instances. A null result is not cached, so the lookup
                // is retried on the next access.
                if (_dte == null)
                {
                    _dte = ShellServices.DTE();
                }

                return _dte;
            }
        }

        /// <summary>
        /// URL to Getting started with Teltarex Studio Guide.
        /// </summary>
        public string GettingStartedUrl
        {
            get { return "http://help.example/keyword/gettingstarted/redirect"; }
        }

        /// <summary>
        ///URL to Avr Developer Resources.
        /// </summary>
        public string AvrDevelopmentUrl
        {
            get { return "https://www.youtube.com/playlist?list=PLAYLIST_ID"; }
        }

        /// <summary>
        /// URL to Teltarex Start.
        /// </summary>
        public string TeltarexStartUrl
        {
            get { return "http://start.example"; }
        }

        /// <summary>
        /// URL to C/C++ Compiler.
        /// </summary>
        public string XCCompilerUrl
        {
            get { return "https://compilers.example/?utm_source=StudioXC8&utm_medium=Install&utm_campaign=StudioCompiler"; }
        }

        /// <summary>
        /// URL to Production Center.
        /// </summary>
        public string ProductionCenterUrl
        {
            get { return "https://programming.example/"; }
        }

        /// <summary>
        /// Getting started command, attached to link to open in default browser.
        /// </summary>
        public ICommand GettingStartedCommand { get; set; }

        /// <summary>
        /// AVR development resource command, attached to link to open in default browser.
        /// </summary>
        public ICommand AvrDevelopmentCommand { get; set; }

        /// <summary>
        /// Open Gallery command, attached to link to open Gallery extension.
        /// </summary>
        public ICommand OpenGalleryCommand { get; set; }

        /// <summary>
        /// Teltarex Start command, attached to link to open in default browser.
        /// </summary>
        public ICommand TeltarexStartCommand { get; set; }

        /// <summary>
        /// XC  Compiler command, attached to link to open in default browser.
        /// </summary>
        public ICommand XCCompilerCommand { get; set; }

        /// <summary>
        /// Production Center command, attached to link to open in defaul browser.
        /// </summary>
        public ICommand ProductionCenterCommand { get; set; }

        /// <summary>
        /// Help manager command, attached to link to invoke help manager.
        /// </summary>
        public ICommand OpenHelpManagerCommand { get; set; }


        /// <summary>
        /// Constrictor for discover ObvaFen View Model Class  
        /// </summary>
        public DiscoverObvaFenViewModel()
        {
            // Commands are assigned only here. Their setters raise no PropertyChanged, so the view
            // sees the values present when DataContext is assigned.
            GettingStartedCommand = new RelayCommand(GettingStartedLink);
            AvrDevelopmentCommand = new RelayCommand(GettingStartedAvrLink);
            OpenGalleryCommand = new RelayCommand(OpenTeltarexGallery);
            TeltarexStartCommand = new RelayCommand(TeltarexStartLink);
            XCCompilerCommand = new RelayCommand(XCCompilerLink);
            ProductionCenterCommand = new RelayCommand(ProductionCenterLink);
            OpenHelpManagerCommand = new RelayCommand(OpenHelpManager);
        }

        #region openurl and execute commands methods

        private void OpenWebPageinBrowser(string url)
        {
            // On .NET Framework, Process.Start with a URL goes through shell execute and opens the
            // default browser.
            System.Diagnostics.Process.Start(url);
        }

        private void GettingStartedLink()
        {
            OpenWebPageinBrowser(GettingStartedUrl);
        }

        private void GettingStartedAvrLink()
        {
            OpenWebPageinBrowser(AvrDevelopmentUrl);
        }

        private void OpenTeltarexGallery()
        {
            // The command name must match the IDE command table exactly; an unknown or unavailable
            // command throws.
            dte.ExecuteCommand("Tools.ExtensionsandUpdates", "");
        }

        private void TeltarexStartLink()
        {
            OpenWebPageinBrowser(TeltarexStartUrl);
        }

        private void XCCompilerLink()
        {
            OpenWebPageinBrowser(XCCompilerUrl);
        }

        private void ProductionCenterLink()
        {
            OpenWebPageinBrowser(ProductionCenterUrl);
        }

        private void OpenHelpManager()
        {
            dte.ExecuteCommand("Help.AddAndRemoveHelpContent", "");
        }
        #endregion
    }
}
