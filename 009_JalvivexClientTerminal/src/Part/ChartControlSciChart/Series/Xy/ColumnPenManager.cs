/*
 * Every pen shares the stroke thickness, opacity, dash array and anti-aliasing given to the
 * constructor, so the color alone serves as the cache key. A pen or brush is created the first
 * time a color or brush is asked for and returned again on later requests. Dispose releases
 * everything created.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using SciChart.Drawing.Common;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.Series.Xy
{
    /// <summary>
    /// Manages caching/reusing of pen and brush resources within a single <see cref="XyRenderableSeriesBase.OnDraw"/> rendering cycle
    /// </summary>
    public class ColumnPenManager : IDisposable
    {
        private readonly IRenderContext2D _renderContext;
        private readonly bool _antiAliasing;
        private readonly float _strokeThickness;
        private readonly double _opacity;
        private readonly double[] _strokeDashArray;
        private readonly Dictionary<Color, IPen2D> _cachedPens;
        private readonly Dictionary<Color, IBrush2D> _cachedBrushes;
        private readonly Dictionary<Brush, IBrush2D> _cachedCustomBrushes;
        public ColumnPenManager(IRenderContext2D renderContext, bool antiAliasing, float strokeThickness, double opacity, double[] strokeDashArray=null)
        {
            _renderContext = renderContext;
            _antiAliasing = antiAliasing;
            _strokeThickness = strokeThickness;
            _opacity = opacity;
            _strokeDashArray = strokeDashArray;

            _cachedPens = new Dictionary<Color, IPen2D>();
            _cachedBrushes = new Dictionary<Color, IBrush2D>();
            _cachedCustomBrushes = new Dictionary<Brush, IBrush2D>();
        }

        /// <summary>
        /// Caches are cleared after disposal, so a later request creates a fresh resource rather
        /// than returning a disposed one.
        /// </summary>
        public void Dispose()
        {
            foreach (var pen in _cachedPens.Values)
            {
                pen.Dispose();
            }

            foreach (var brush in _cachedCustomBrushes.Values)
            {
                brush.Dispose();
            }

            foreach (var brush in _cachedBrushes.Values)
            {
                brush.Dispose();
            }

            _cachedPens.Clear();
            _cachedBrushes.Clear();
            _cachedCustomBrushes.Clear();
        }

        /// <summary>
        /// A null color returns null and creates nothing. Pens are created with round line caps.
        /// </summary>
        public IPen2D GetPen(Color? color)
        {
            IPen2D pen = null;
            if (color != null && !_cachedPens.TryGetValue(color.Value, out pen))
            {
                pen = _renderContext.CreatePen(color.Value, _antiAliasing, _strokeThickness, _opacity, _strokeDashArray, PenLineCap.Round);
                _cachedPens.Add(color.Value, pen);
            }
            return pen;
        }

        public IBrush2D GetBrush(Color? color)
        {
            IBrush2D brush = null;

            // Mirrors GetPen: a null color returns null, and each new brush uses the shared
            // opacity.
            if (color != null && !_cachedBrushes.TryGetValue(color.Value, out brush))
            {
                brush = _renderContext.CreateBrush(color.Value, _opacity);
                _cachedBrushes.Add(color.Value, brush);
            }

            return brush;
        }

        /// <summary>
        /// Keyed by the Brush instance rather than its color, for brushes that are not a single
        /// color; the shared opacity is applied.
        /// </summary>
        public IBrush2D GetBrush(Brush brush)
        {
            IBrush2D iBrush = null;
            if (!_cachedCustomBrushes.TryGetValue(brush, out iBrush))
            {
                iBrush = _renderContext.CreateBrush(brush, _opacity);
                _cachedCustomBrushes.Add(brush, iBrush);
            }

            return iBrush;
        }


        #region For the render function creating Dictionary<Color, IBrush2D> is not so memory-costly, but it can be impact on performance
        /// <summary>
        /// These return the live dictionaries, not copies, so changes made through them affect what
        /// later Get calls return and what Dispose releases.
        /// </summary>
        internal Dictionary<Color, IPen2D> CachedPens
        {
            get { return this._cachedPens; }
        }

        internal Dictionary<Color, IBrush2D> CachedBrushes
        {
            get { return this._cachedBrushes; }
        }

        internal Dictionary<Brush, IBrush2D> CachedCustomBrushes
        {
            get { return this._cachedCustomBrushes; }
        }
        #endregion
    }
}
