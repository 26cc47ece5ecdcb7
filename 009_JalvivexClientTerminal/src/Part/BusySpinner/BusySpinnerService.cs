using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace Jalvivex.ClientTerminal.Part.BusySpinner
{
    /// <summary>
    /// The public API used by calling apps to control the BusySpinner behavior
    /// </summary>
    public static class BusySpinnerService
    {
        /// <summary>
        /// This attached DependencyProperty will be attached to elements that we want to Adorn with the BusySpinner
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.RegisterAttached(
                "IsBusy", typeof(bool), typeof(BusySpinnerService), new PropertyMetadata(false, IsBusyPropertyChangedCallback));

        /// <summary>
        /// This is the internal Adorner that is attached to the elements that are being adorned with the BusySpinner.
        /// The user will only Reference/Set the IsBusyProperty on the target control.
        /// </summary>
        private static readonly DependencyProperty busySpinnerAdornerProperty =
            DependencyProperty.Register(
                "BusySpinnerAdorner", typeof(BusySpinnerAdorner), typeof(UIElement), new PropertyMetadata());



        /// <summary>
        /// Getter for the IsBusyProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool GetIsBusy(UIElement obj)
        {
            return (bool) obj.GetValue(IsBusyProperty);
        }

        /// <summary>
        /// Setter for the IsBusyProperty
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isBusy"></param>
        public static void SetIsBusy(UIElement obj, bool isBusy)
        {
            obj.SetValue(IsBusyProperty, isBusy);
        }


        /// <summary>
        /// Getter for the internal BusySpinnerAdorner
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private static BusySpinnerAdorner GetBusySpinnerAdorner(UIElement obj)
        {
            return obj.GetValue(busySpinnerAdornerProperty) as BusySpinnerAdorner;
        }

        /// <summary>
        /// Setter for the internal BusySpinnerAdorner
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="adorner"></param>
        private static void SetBusySpinnerAdorner(UIElement obj, BusySpinnerAdorner adorner)
        {
            obj.SetValue(busySpinnerAdornerProperty, adorner);
        }

        /// <summary>
        /// This is the property change callback that is assigned to IsBusyProperty.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="e"></param>
        private static void IsBusyPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject == null)
                throw new ArgumentNullException("dependencyObject");

            var element = dependencyObject as UIElement;
            if (element == null)
            {
                throw new InvalidOperationException("Can't use " + IsBusyProperty.Name + " property " +
                                                    "on anything other than " + typeof(UIElement).Name);
            }

            var newBusyValue = (bool) e.NewValue;

            // Without an adorner layer, for example before the element is in a tree with one, the
            // change is ignored and nothing is cached.
            var adornerLayer = AdornerLayer.GetAdornerLayer(element);
            if (adornerLayer == null)
                return;

            if (newBusyValue)
            {
                var busySpinnerAdorner = GetBusySpinnerAdorner(element);
                // The adorner is created lazily and kept on the element for later toggles.
                if (busySpinnerAdorner == null)
                {
                    busySpinnerAdorner = new BusySpinnerAdorner(element);
                    SetBusySpinnerAdorner(element, busySpinnerAdorner);
                }

                // If the old value was already true the adorner is in the layer, and adding it
                // again is skipped.
                if (e.OldValue is bool && (bool) e.OldValue)
                    return;

                adornerLayer.Add(busySpinnerAdorner);
            }
            else
            {
                var busySpinnerAdorner = GetBusySpinnerAdorner(element);
                // No cached adorner means it was never shown, so there is nothing to remove.
                if (busySpinnerAdorner == null)
                    return;

                // Removal only happens on a true-to-false change, matching the single Add.
                if (!(e.OldValue is bool) || !((bool)e.OldValue))
                    return;

                adornerLayer.Remove(busySpinnerAdorner);
            }
        }
    }
}
