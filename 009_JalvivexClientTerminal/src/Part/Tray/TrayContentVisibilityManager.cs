/*
 * Keeps a most-recent-first list of tray contents that asked to be shown, and drives a single tray
 * view from it. Show moves a content to the front, makes it current, places the view at the
 * bottom-right corner of the primary screen's working area and makes it visible. Hide takes a
 * content out of the list and then either hides the view when the list is empty or, if the hidden
 * content was current, switches to the next one at the front.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;

namespace Jalvivex.ClientTerminal.Part.Tray
{
    public class TrayContentVisibilityManager : ITrayContentVisibilityManager
    {
        /// <summary>
        /// Gap in pixels between the tray view and the right and bottom edges of the working area.
        /// </summary>
        private const int Margin = 10;
        private readonly ITrayView _trayView;
        private readonly List<ITrayContent> _contentQueue;

        public TrayContentVisibilityManager(ITrayView trayView)
        {
            _trayView = trayView;
            _contentQueue = new List<ITrayContent>();
        }

        public void Show(ITrayContent content)
        {
            if (content == null)
            {
                return;
            }

            // Removing before inserting at the front keeps each content in the list at most once.
            // For example, [A, B] followed by Show(B) gives [B, A].
            if (_contentQueue.Contains(content))
            {
                _contentQueue.Remove(content);
            }
            _contentQueue.Insert(0, content);

            _trayView.CurrentContent = content;
            var size = Screen.PrimaryScreen.WorkingArea;
            // For example, with a working area whose right edge is 1920 and bottom edge is 1040, a
            // 300 by 200 content gives a top-left corner of (1610, 830).
            _trayView.TopLeft = new Point(size.Right - content.Width - Margin, size.Bottom - content.Height - Margin);
            // Hide all minimizes the hidden tray too; a content shown later opens it in its normal state.
            _trayView.WindowState = FormWindowState.Normal;
            _trayView.Visible = true;
        }

        public void Hide(ITrayContent content)
        {
            if (content == null)
            {
                return;
            }

            if (_contentQueue.Contains(content))
            {
                _contentQueue.Remove(content);
            }


            if (_contentQueue.Count == 0)
            {
                _trayView.Visible = false;
                return;
            }

            // The fallback content only becomes current. The view is not moved for the new
            // content's size, and it stays visible. Hiding a content that is not current only
            // removes it from the list.
            if (_trayView.CurrentContent == content)
            {
                _trayView.CurrentContent = _contentQueue[0];
            }
        }
    }
}
