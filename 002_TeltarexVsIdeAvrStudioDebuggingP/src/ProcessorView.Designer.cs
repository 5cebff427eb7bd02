#pragma warning disable 1591

namespace Teltarex.VsIde.AvrStudio.Debugging.ProcessorView {
    
    
    /// <summary>
    /// ProcessorView
    /// </summary>
    public partial class ProcessorView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {
        
        
        #line 18 "Controls\ProcessorView.xaml"
        internal ProcessorView ProcessorViewControl;
        
        #line default
        #line hidden
        
        
        #line 126 "Controls\ProcessorView.xaml"
        internal System.Windows.Controls.ListView processorList;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/ProcessorView;component/processorview.xaml", System.UriKind.Relative);
            
            #line 1 "Controls\ProcessorView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ProcessorViewControl = ((ProcessorView)(target));
            
            #line 12 "Controls\ProcessorView.xaml"
            this.ProcessorViewControl.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.ProcessorViewWindow_MouseRightButtonUp);
            
            #line default
            #line hidden
            return;
            case 2:
            this.processorList = ((System.Windows.Controls.ListView)(target));
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 3:
            
            #line 132 "Controls\ProcessorView.xaml"
            ((System.Windows.Controls.Expander)(target)).Loaded += new System.Windows.RoutedEventHandler(this.Expander_Loaded);
            
            #line default
            #line hidden
            break;
            case 4:
            
            #line 148 "Controls\ProcessorView.xaml"
            ((System.Windows.Controls.TextBox)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.TextBox_KeyDown);
            
            #line default
            #line hidden
            
            #line 149 "Controls\ProcessorView.xaml"
            ((System.Windows.Controls.TextBox)(target)).LostFocus += new System.Windows.RoutedEventHandler(this.Tb_LostFocus);
            
            #line default
            #line hidden
            break;
            case 5:
            
            #line 158 "Controls\ProcessorView.xaml"
            ((System.Windows.Controls.GridViewRowPresenter)(target)).GotFocus += new System.Windows.RoutedEventHandler(this.GridViewRowPresenter_GotFocus);
            
            #line default
            #line hidden
            break;
            }
        }
    }
}

#pragma warning restore 1591
