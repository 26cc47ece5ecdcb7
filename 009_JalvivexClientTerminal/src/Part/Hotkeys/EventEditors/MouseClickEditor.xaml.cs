using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Hotkeys.EventEditors
{
    /// <summary>
    /// Edits a MouseClickEvent through MouseClickEditorViewModel. The view model changes its own copy of the click,
    /// and each change gives MouseClick a new event, so the binding's event list gets a new item rather than one
    /// changed in place.
    /// </summary>
    public partial class MouseClickEditor : UserControl
    {
        public static readonly DependencyProperty MouseClickProperty = DependencyProperty.Register(
            "MouseClick", typeof(MouseClickEvent), typeof(MouseClickEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((MouseClickEditor)d).OnMouseClickChanged((MouseClickEvent)e.NewValue)));

        public MouseClickEditor()
        {
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<MouseClickEditorViewModel>();
            // A binding without a click yet starts from a plain one, which the view model's accessors need.
            ViewModel.MouseClickEvent = new MouseClickEvent();
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            InitializeComponent();
            ButtonsCombo.ItemsSource = Enum.GetValues(typeof(MyMouseButtons));
        }

        public MouseClickEditorViewModel ViewModel { get; private set; }

        public MouseClickEvent MouseClick
        {
            get { return (MouseClickEvent)GetValue(MouseClickProperty); }
            set { SetValue(MouseClickProperty, value); }
        }

        private static MouseClickEvent Copy(MouseClickEvent click)
        {
            return new MouseClickEvent(click.Buttons, click.DoubleClick, click.ModifierKeys);
        }

        private void OnMouseClickChanged(MouseClickEvent click)
        {
            if (click != null && !click.Equals(ViewModel.MouseClickEvent))
                ViewModel.MouseClickEvent = Copy(click);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MouseClickEditorViewModel.MouseClickEvent) && !ViewModel.MouseClickEvent.Equals(MouseClick))
                MouseClick = Copy(ViewModel.MouseClickEvent);
        }
    }
}
