/*
 * Attached property for Image elements that downloads the bytes at the set URI, decodes them into
 * a frozen bitmap and assigns it as the Source. Decoded bitmaps stay in a static concurrent cache
 * keyed by URI and shared by every image, so a repeated URI reuses the stored bitmap. The download
 * runs synchronously inside the property-changed callback.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Jalvivex.ClientTerminal.Framework.Wpf.Services
{
    public class ImageAsyncWebLoader : DependencyObject
    {
        private static ConcurrentDictionary<Uri, BitmapImage> internalCache = new ConcurrentDictionary<Uri, BitmapImage>();

        public static readonly DependencyProperty SourceUriProperty =
            DependencyProperty.RegisterAttached("SourceUri", typeof(Uri), typeof(ImageAsyncWebLoader), new PropertyMetadata
            {
                PropertyChangedCallback = new PropertyChangedCallback(OnSourceUriPropertyChanged)
            });

        public static Uri GetSourceUri(DependencyObject obj)
        {
            return (Uri)obj.GetValue(SourceUriProperty);
        }

        public static void SetSourceUri(DependencyObject obj, Uri value)
        {
            obj.SetValue(SourceUriProperty, value);
        }

        private static void OnSourceUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast makes setting this property on anything but an Image throw
            // InvalidCastException.
            var image = (Image)d;
            if (e.NewValue == null)
            {
                image.Source = null;
                return;
            }

            if (internalCache.TryGetValue((Uri)e.NewValue, out var bitmap))
            {
                image.Source = bitmap;
                return;
            }

            var wc = new WebClient();
            var imageBytes = wc.DownloadData((Uri)e.NewValue);
            bitmap = new BitmapImage();
            using (var ms = new MemoryStream(imageBytes))
            {
                bitmap.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the stream can be disposed
                // after the block; freezing lets the cached bitmap be shared across threads.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                bitmap.Freeze();
            }

            internalCache[(Uri)e.NewValue] = bitmap;
            image.Source = bitmap;
        }
    }
}
