/*
 * Exposes an annotation settings object's four raw double coordinates as IComparable values that
 * chart bindings can use, and writes edits back as doubles. The X getters return the stored double
 * in the RelativeX and Relative modes; in every other mode they return a DateTime built from the
 * value as a tick count. Y values are always plain doubles. The constructor subscribes to the
 * settings' PropertyChanged event and relays each change as a notification for the matching
 * wrapper property, so Dispose must be called to detach that handler.
 */
using System;
using System.ComponentModel;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Utils;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.UserCreated.Converters
{
    public class AnnotationCoordinateValueWrapper : AutoNotifyBaseClass, IDisposable
    {
        /// <summary>
        /// Setting property names are computed once, so incoming change notifications can be
        /// matched with a plain string comparison.
        /// </summary>
        private static readonly string x1Name = Property.NameOf<double>(() => default(IAnnotationSettings).X1);
        private static readonly string y1Name = Property.NameOf<double>(() => default(IAnnotationSettings).Y1);
        private static readonly string x2Name = Property.NameOf<double>(() => default(IAnnotationSettings).X2);
        private static readonly string y2Name = Property.NameOf<double>(() => default(IAnnotationSettings).Y2);
        private static readonly string coordinatesName = Property.NameOf<AnnotationCoordinates>(() => default(IAnnotationSettings).Coordinates);

        private readonly IAnnotationSettings annotationSettings;
        private readonly IPanelCoordinateValueProvider coordinateValueProvider;

        public AnnotationCoordinateValueWrapper(IAnnotationSettings annotationSettings, IPanelCoordinateValueProvider coordinateValueProvider)
        {
            this.annotationSettings = annotationSettings;
            this.coordinateValueProvider = coordinateValueProvider;
            // The settings object holds a reference to this wrapper through this handler until
            // Dispose removes it.
            annotationSettings.PropertyChanged += OnAnnotationSettingsPropertyChanged;
        }

        private void OnAnnotationSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A mode change alters how X1 and X2 are interpreted, so all four properties are
            // announced together rather than only the changed one.
            if (e.PropertyName == coordinatesName)
            {
                RaisePropertyChanged(Property.NameOf<IComparable>(() => X1));
                RaisePropertyChanged(Property.NameOf<IComparable>(() => Y1));
                RaisePropertyChanged(Property.NameOf<IComparable>(() => X2));
                RaisePropertyChanged(Property.NameOf<IComparable>(() => Y2));
            }
            else if (e.PropertyName == x1Name)
            {
                RaisePropertyChanged(Property.NameOf<IComparable>(() => X1));
            }
            else if (e.PropertyName == y1Name)
            {
                RaisePropertyChanged(Property.NameOf<IComparable>(() => Y1));
            }
            else if (e.PropertyName == x2Name)
            {
                RaisePropertyChanged(Property.NameOf<IComparable>(() => X2));
            }
            else if (e.PropertyName == y2Name)
            {
                RaisePropertyChanged(Property.NameOf<IComparable>(() => Y2));
            }
        }

        /// <summary>
        /// When isDouble is false, the raw value is truncated to a long tick count, so raw
        /// 10,000,000.7 becomes a DateTime 10,000,000 ticks (one second) past DateTime.MinValue. A
        /// negative or too large count makes the DateTime constructor throw.
        /// </summary>
        private IComparable GetCoord(bool isDouble, double raw)
        {
            if (!isDouble)
            {
                return new DateTime((long)raw);
            }
            else
            {
                return raw;
            }
        }

        /// <summary>
        /// DateTime values are stored as ticks. An int is treated as a point index, and the
        /// provider's DateTime at that index is stored as ticks. Any other value must be a boxed
        /// double, because unboxing to double fails for other numeric types.
        /// </summary>
        private void SetCoord(IComparable coord, Action<double> setRaw)
        {
            if (coord is DateTime)
            {
                setRaw(((DateTime)coord).Ticks);
            }
            else if (coord is int)
            {
                int index = (int)coord;
                DateTime dateTime = coordinateValueProvider.GetPointCoordinateAtIndex(index);
                setRaw(dateTime.Ticks);
            }
            else
            {
                setRaw((double)coord);
            }
        }

        public IComparable X1
        {
            // The wrapper picks the DateTime or double form from the current mode on every read,
            // so the same stored number reads differently once the mode changes.
            get { return GetCoord(annotationSettings.Coordinates == AnnotationCoordinates.RelativeX || annotationSettings.Coordinates == AnnotationCoordinates.Relative, this.annotationSettings.X1); }
            set { SetCoord(value, (a) => { annotationSettings.X1 = a; }); }
        }

        public IComparable Y1
        {
            // Y ignores the coordinate mode, and the setter accepts only a boxed double.
            get { return (IComparable)annotationSettings.Y1; }
            set { annotationSettings.Y1 = (double)value; }
        }

        public IComparable X2
        {
            get { return GetCoord(annotationSettings.Coordinates == AnnotationCoordinates.RelativeX || annotationSettings.Coordinates == AnnotationCoordinates.Relative, annotationSettings.X2); }
            set { SetCoord(value, (a) => { annotationSettings.X2 = a; }); }
        }

        public IComparable Y2
        {
            get { return (IComparable)annotationSettings.Y2; }
            set { annotationSettings.Y2 = (double)value; }
        }

        public void Dispose()
        {
            // This detaches the handler added in the constructor, after which setting changes are
            // no longer relayed.
            annotationSettings.PropertyChanged -= OnAnnotationSettingsPropertyChanged;
        }
    }
}
