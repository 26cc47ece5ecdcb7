using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Controls.RangeSelector
{
    public partial class SegmentControl : ToggleButton
    {
        /// <summary>
        /// Identifies the <see cref="UnselectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UnselectedBrushProperty =
            DependencyProperty.Register("UnselectedBrush", typeof(Brush), typeof(SegmentControl),
                new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Identifies the <see cref="SelectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(SegmentControl),
                new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Identifies the <see cref="HighlightUnselectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightUnselectedBrushProperty =
            DependencyProperty.Register("HighlightUnselectedBrush", typeof(Brush), typeof(SegmentControl),
                new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Identifies the <see cref="HighlightSelectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightSelectedBrushProperty =
            DependencyProperty.Register("HighlightSelectedBrush", typeof(Brush), typeof(SegmentControl),
                new UIPropertyMetadata(Brushes.Transparent));


        /// <summary>
        /// Identifies the <see cref="FocusUnselectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusUnselectedBrushProperty =
            DependencyProperty.Register("FocusUnselectedBrush", typeof(Brush), typeof(SegmentControl),
                new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Identifies the <see cref="FocusSelectedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusSelectedBrushProperty =
            DependencyProperty.Register("FocusSelectedBrush", typeof(Brush), typeof(SegmentControl),
                new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Identifies the <see cref="IsHighlighted"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(SegmentControl),
                new UIPropertyMetadata(false));


        /// <summary>
        /// Points the default style key at this type so a theme style keyed on SegmentControl
        /// applies instead of the plain ToggleButton style.
        /// </summary>
        static SegmentControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SegmentControl),
                new FrameworkPropertyMetadata(typeof(SegmentControl)));
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentControl"/> class.
        /// </summary>
        public SegmentControl()
        {
            InitializeComponent();
            // Only checked and unchecked states are used; a click never cycles through the
            // indeterminate state.
            IsThreeState = false;
        }

        /// <summary>
        /// Gets or sets the UnselectedBrush.
        /// </summary>
        public Brush UnselectedBrush
        {
            get { return (Brush)GetValue(UnselectedBrushProperty); }
            set { SetValue(UnselectedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HighlightUnselectedBrush.
        /// </summary>
        public Brush HighlightUnselectedBrush
        {
            get { return (Brush)GetValue(HighlightUnselectedBrushProperty); }
            set { SetValue(HighlightUnselectedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the FocusUnselectedBrush.
        /// </summary>
        public Brush FocusUnselectedBrush
        {
            get { return (Brush)GetValue(FocusUnselectedBrushProperty); }
            set { SetValue(FocusUnselectedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SelectedBrush.
        /// </summary>
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HighlightSelectedBrush.
        /// </summary>
        public Brush HighlightSelectedBrush
        {
            get { return (Brush)GetValue(HighlightSelectedBrushProperty); }
            set { SetValue(HighlightSelectedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the FocusSelectedBrush.
        /// </summary>
        public Brush FocusSelectedBrush
        {
            get { return (Brush)GetValue(FocusSelectedBrushProperty); }
            set { SetValue(FocusSelectedBrushProperty, value); }
        }


        /// <summary>
        /// Gets or sets the IsHighlighted.
        /// </summary>
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }


        /// <summary>
        /// Raised before every toggle; a handler that sets Cancel to true keeps IsChecked
        /// unchanged.
        /// </summary>
        public event EventHandler<CancelEventArgs> Toggling;

        /// <summary>
        /// Copies the delegate first so a handler unsubscribing on another thread cannot null it
        /// between the check and the call.
        /// </summary>
        private void RaiseToggling(CancelEventArgs args) {
            var handler = Toggling;
            handler?.Invoke(this, args);
        }

        /// <summary>
        /// Every handler shares one CancelEventArgs, so any handler setting Cancel vetoes the
        /// toggle, and a later handler can clear it again. With no subscribers the toggle always
        /// proceeds.
        /// </summary>
        protected override void OnToggle() {
            var cancelArgs = new CancelEventArgs();
            RaiseToggling(cancelArgs);
            if (!cancelArgs.Cancel) {
                // Skipping the base call is what leaves the state as it was; the base call is what
                // flips IsChecked and raises Checked or Unchecked.
                base.OnToggle();
            }
        }
    }

}
