/*
 * Base window for the web forms: it gives the scripting object a reference back to this window,
 * which its Close uses, and then assigns that object to External. The parameterless constructor
 * uses a plain BaseExternalObject.
 */
namespace Jalvivex.ClientTerminal.Part.WebForms
{
    using Jalvivex.ClientTerminal.Framework.Manager;
    using Jalvivex.ClientTerminal.Framework.Manager.Views;
    using System.Windows;

    /// <summary>
    /// Interaction logic for BaseWebFormView.xaml
    /// </summary>
    public partial class BaseWebFormView : IBaseWebFormView
    {
        protected BaseWebFormView() : this(new BaseExternalObject())
        {
        }

        protected BaseWebFormView(BaseExternalObject externalObject)
        {
            this.InitializeComponent();
            externalObject.Window = this;
            this.External = externalObject;
        }
    }
}
