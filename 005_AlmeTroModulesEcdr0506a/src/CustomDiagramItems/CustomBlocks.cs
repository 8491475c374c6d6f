using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    public class InputsG : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        public InputsG()
        {
            this.InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/AlmeTro.Modules.Ecdr0506a001;component/customdiagramitems/inputsg.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }

    public class IOBlocks : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        public IOBlocks()
        {
            this.InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/AlmeTro.Modules.Ecdr0506a001;component/customdiagramitems/ioblocks.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }

    public class FourInputsG : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        public FourInputsG()
        {
            this.InitializeComponent();
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/AlmeTro.Modules.Ecdr0506a001;component/customdiagramitems/fourinputsg.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }

}
