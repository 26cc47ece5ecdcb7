/*
 * Describes one annotation drawn on a chart, kept as a member of a settings binding list: its
 * type, whether it is shown, editable and selected, its surface and coordinate mode, two points
 * given by X1/Y1 and X2/Y2, and its line color and thickness. Each setter assigns the field and
 * then calls NotifyPropertyChanged from the base class with no check for an unchanged value, so
 * listeners hear about every assignment. New instances start visible, editable, unselected, gray
 * and one unit thick, with both points at zero.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Settings
{
    [DebuggerDisplay("Annotation")]
    public class AnnotationSettings : SettingsBindingListMemberBase, IAnnotationSettings
    {
        /// <summary>
        /// Holds a System.Type object rather than an enum value and stays null until assigned.
        /// </summary>
        protected Type type;
        protected bool isVisible = true;
        protected bool isEditable = true;
        protected bool isSelected;
        protected AnnotationSurface surface;
        protected AnnotationCoordinates coordinates;
        /// <summary>
        /// Both points start at (0, 0); the values are plain doubles with no range check, so any
        /// number, including NaN, is stored as given.
        /// </summary>
        protected double x1, y1, x2, y2;
        /// <summary>
        /// Assigning Color.Gray compiles only through an implicit conversion from
        /// System.Drawing.Color to StorableColor.
        /// </summary>
        protected StorableColor lineColor = Color.Gray;
        protected double lineThickness = 1;

        public virtual Type Type
        {
            get { return type; }
            set
            {
                type = value;
                NotifyPropertyChanged(() => Type);
            }
        }

        public virtual bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                NotifyPropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Unlike IsVisible and IsEditable, which start true, this flag starts false.
        /// </summary>
        public virtual bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged(() => IsSelected);
            }
        }

        public virtual bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                NotifyPropertyChanged(() => IsEditable);
            }
        }

        public virtual AnnotationSurface Surface
        {
            get { return surface; }
            set
            {
                surface = value;
                NotifyPropertyChanged(() => Surface);
            }
        }

        public virtual AnnotationCoordinates Coordinates
        {
            get { return coordinates; }
            set
            {
                coordinates = value;
                NotifyPropertyChanged(() => Coordinates);
            }
        }

        public virtual double X1
        {
            get { return x1; }
            set
            {
                x1 = value;
                NotifyPropertyChanged(() => X1);
            }
        }

        public virtual double Y1
        {
            get { return y1; }
            set
            {
                y1 = value;
                NotifyPropertyChanged(() => Y1);
            }
        }

        public virtual double X2
        {
            get { return x2; }
            set
            {
                x2 = value;
                NotifyPropertyChanged(() => X2);
            }
        }

        public virtual double Y2
        {
            get { return y2; }
            set
            {
                y2 = value;
                NotifyPropertyChanged(() => Y2);
            }
        }

        public virtual StorableColor LineColor
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                NotifyPropertyChanged(() => LineColor);
            }
        }

        public virtual double LineThickness
        {
            get { return lineThickness; }
            set
            {
                // No lower bound is enforced, so a zero or negative thickness is stored and
                // reported as is.
                lineThickness = value;
                NotifyPropertyChanged(() => LineThickness);
            }
        }
    }
}
