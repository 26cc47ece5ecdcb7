/*
 * A SciChart chart modifier that lets the user draw one annotation at a time with the mouse. A
 * press creates an annotation of AnnotationType through AnnotationCreator and places it at the
 * press point. Moves then reshape it, and the release either commits it by selecting it and
 * raising AnnotationCreated, or removes it again when a two-point annotation was dragged 2 pixels
 * or less. The mouse handlers share state in _newAnnotation, _draggingStartPoint and
 * _isSinglePointAnnotation. BindableAnnotationType forwards its value into AnnotationType, which
 * is validated to implement IAnnotation.
 */
using System;
using System.Windows;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Core.Utility.Mouse;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Creation
{
    public class CustomCollectionAnnotationCreationModifier : ChartModifierBase
    {
        /// <summary>
        /// This is the press position in modifier-surface coordinates. It anchors the fixed end of
        /// two-point annotations, and the release distance is measured from it.
        /// </summary>
        private Point _draggingStartPoint;

        #region Dependency properties

        public static readonly DependencyProperty AnnotationCreatorProperty = DependencyProperty.Register(
            "AnnotationCreator", typeof(IAnnotationCreator), typeof(CustomCollectionAnnotationCreationModifier), new PropertyMetadata(null));

        /// <summary>
        /// A change is copied into AnnotationType by OnBindableAnnotationTypeChanged, so a binding
        /// can drive the type while AnnotationType's validation still applies.
        /// </summary>
        public static readonly DependencyProperty BindableAnnotationTypeProperty = DependencyProperty.Register(
            "BindableAnnotationType", typeof(Type), typeof(CustomCollectionAnnotationCreationModifier), new PropertyMetadata(null, OnBindableAnnotationTypeChanged));

        public static readonly DependencyProperty YAxisIdProperty = DependencyProperty.Register(
            "YAxisId", typeof(string), typeof(CustomCollectionAnnotationCreationModifier), new PropertyMetadata("DefaultAxisId"));

        public static readonly DependencyProperty XAxisIdProperty = DependencyProperty.Register(
            "XAxisId", typeof(string), typeof(CustomCollectionAnnotationCreationModifier), new PropertyMetadata("DefaultAxisId"));
        
        /// <summary>
        /// Registered with null metadata and a validation callback, so assigning a Type that does
        /// not implement IAnnotation throws.
        /// </summary>
        public static readonly DependencyProperty AnnotationTypeProperty = DependencyProperty.Register(
            "AnnotationType", typeof(Type), typeof(CustomCollectionAnnotationCreationModifier), null, ValidateAnnotationTypeValueCallback);

        #endregion Dependency properties

        private static void OnBindableAnnotationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
            {
                throw new ArgumentNullException("d");
            }

            var annotationCreationModifier = d as CustomCollectionAnnotationCreationModifier;
            if (annotationCreationModifier == null)
            {
                throw new InvalidOperationException("Bindable annotation type changes are supported only for CustomCollectionAnnotationCreationModifier");
            }

            annotationCreationModifier.AnnotationType = (Type)e.NewValue;
        }

        /// <summary>
        /// Null is accepted so the type can be cleared. An invalid type throws
        /// ArgumentOutOfRangeException rather than making the callback return false.
        /// </summary>
        private static bool ValidateAnnotationTypeValueCallback(object value)
        {
            if (value != null)
            {
                if (!typeof(IAnnotation).IsAssignableFrom((Type)value))
                {
                    throw new ArgumentOutOfRangeException("value", string.Format("Type {0} does not implement IAnnotation interface.", value));
                }
            }
            return true;
        }
        
        public CustomCollectionAnnotationCreationModifier()
        {
            // Forgetting the finished annotation after each creation lets the next press start a
            // new one.
            AnnotationCreated += (s, e) =>
            {
                ResetNewAnnotation();
            };
        }

        #region Events

        public event EventHandler AnnotationCreated;

        #endregion Events

        #region Dependency properties access

        public IAnnotationCreator AnnotationCreator
        {
            get { return (IAnnotationCreator)GetValue(AnnotationCreatorProperty); }
            set { SetValue(AnnotationCreatorProperty, value); }
        }

        public Type BindableAnnotationType
        {
            get { return (Type)GetValue(BindableAnnotationTypeProperty); }
            set { SetValue(BindableAnnotationTypeProperty, value); }
        }

        public string YAxisId
        {
            get { return (string)GetValue(YAxisIdProperty); }
            set { SetValue(YAxisIdProperty, value); }
        }

        public string XAxisId
        {
            get { return (string)GetValue(XAxisIdProperty); }
            set { SetValue(XAxisIdProperty, value); }
        }

        public Type AnnotationType
        {
            get { return (Type)GetValue(AnnotationTypeProperty); }
            set { SetValue(AnnotationTypeProperty, value); }
        }

        /// <summary>
        /// This style is applied only when its TargetType equals the exact annotation type being
        /// created.
        /// </summary>
        public Style AnnotationStyle { get; set; }

        private AnnotationBase _newAnnotation;

        public IAnnotation Annotation
        {
            get { return _newAnnotation; }
        }

        #endregion Dependency properties access

        public override void OnModifierMouseDown(ModifierMouseArgs mouseButtonEventArgs)
        {
            // Presses are ignored when no type is set, the button does not match ExecuteOn, or the
            // event is not the master one.
            if (AnnotationType == null || !MatchesExecuteOn(mouseButtonEventArgs.MouseButtons, ExecuteOn) || !mouseButtonEventArgs.IsMaster)
            {
                return;
            }
            // A second press while an annotation is still being drawn does nothing.
            if (Annotation == null)
            {
                _draggingStartPoint = GetPointRelativeTo(mouseButtonEventArgs.MousePoint, ModifierSurface);
                _newAnnotation = CreateAnnotation(AnnotationType, AnnotationStyle);

                // Both points start at the press point, so the annotation has zero size until the
                // mouse moves.
                _newAnnotation.UpdatePosition(_draggingStartPoint, _draggingStartPoint);

                // Anchor-point annotations and subclasses of LineAnnotationWithLabelsBase count as
                // single-point. They move with the cursor instead of stretching, and they are
                // committed on release regardless of the drag distance.
                _isSinglePointAnnotation =
                    typeof(IAnchorPointAnnotation).IsAssignableFrom(AnnotationType) ||
                    AnnotationType.IsSubclassOf(typeof(LineAnnotationWithLabelsBase));
            }
        }

        public override void OnModifierMouseMove(ModifierMouseArgs mouseEventArgs)
        {
            // Movement stops once the annotation is selected, which happens when it is committed,
            // and is skipped while it is not yet attached.
            if (!mouseEventArgs.IsMaster || AnnotationType == null || Annotation == null || !Annotation.IsAttached || Annotation.IsSelected)
            {
                return;
            }

            // Single-point annotations receive the cursor as both points, so they move with it;
            // other annotations stretch from the press point to the cursor.
            var currentMousePoint = GetPointRelativeTo(mouseEventArgs.MousePoint, ModifierSurface);

            ((AnnotationBase) Annotation).UpdatePosition(_isSinglePointAnnotation ? currentMousePoint : _draggingStartPoint, currentMousePoint);
        }

        public override void OnModifierMouseUp(ModifierMouseArgs mouseButtonEventArgs)
        {
            if (Annotation == null)
            {
                return;
            }

            var upMousePosition = GetPointRelativeTo(mouseButtonEventArgs.MousePoint, ModifierSurface);

            // Pressing at (10,10) and releasing at (11,12) gives a length of about 2.24, so the
            // annotation is committed. Releasing at (11,11) gives about 1.41, so the annotation is
            // cancelled.
            var mouseDelta = _draggingStartPoint - upMousePosition;

            if (_isSinglePointAnnotation || mouseDelta.Length > 2)
            {
                // Selecting the annotation also makes OnModifierMouseMove stop moving it.
                Annotation.IsSelected = true;
                RaiseAnnotationCreated();
            }
            else
            {
                CancelNewAnnotation();
            }
        }

        private bool _isSinglePointAnnotation;

        protected override void OnIsEnabledChanged()
        {
            // Disabling the modifier removes any annotation that is still being drawn.
            if (!IsEnabled)
            {
                CancelNewAnnotation();
            }
        }

        #region Annotations actions

        private AnnotationBase CreateAnnotation(Type annotationType, Style annotationStyle)
        {
            // The creator both adds the annotation and returns it. The cast requires the returned
            // object to derive from AnnotationBase.
            var annotation = (AnnotationBase)AnnotationCreator.AddAnnotation(annotationType);

            annotation.YAxisId = YAxisId;
            annotation.XAxisId = XAxisId;

            if (annotationStyle != null && annotationStyle.TargetType == annotationType)
            {
                // Each annotation receives its own Style whose BasedOn is the configured style,
                // rather than the configured instance itself.
                var annotationStyleCopy = new Style(annotationType) { BasedOn = annotationStyle };

                annotation.Style = annotationStyleCopy;
            }

            return annotation;
        }

        private void ResetNewAnnotation()
        {
            _newAnnotation = null;
        }

        private void CancelNewAnnotation()
        {
            // This is a no-op when nothing is in progress; otherwise the annotation is removed
            // through the creator and forgotten.
            if (Annotation != null)
            {
                AnnotationCreator.RemoveAnnotation(Annotation);
                ResetNewAnnotation();
            }
        }

        private void RaiseAnnotationCreated()
        {
            var handler = AnnotationCreated;

            // The field is cleared before handlers run, so a handler reading Annotation sees null.
            // The constructor's handler then clears it a second time, which does nothing.
            _newAnnotation = null;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion Annotations actions
    }
}
