/*
 * Snaps a window's edges to a per-screen grid while it is dragged or resized. StickyWindowBase
 * supplies each proposed rectangle. DeformRect chooses the path. When snapping is off, or when
 * exactly the ignore modifiers are held, a move follows the cursor freely. A resize goes through
 * StickRectOnResizeToGrid. A snapped move rebuilds the rectangle from the cursor and snaps each
 * edge on the screen under that edge's midpoint. Steps are widened per screen, and an edge within
 * one step of the far border jumps onto it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using Point = System.Drawing.Point;
using SDRectangle = System.Drawing.Rectangle;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky
{

	public class GridSticker : StickyWindowBase
	{
		/// <summary>
		/// Spreads the leftover pixels over the steps when the leftover is larger than the step
		/// count. Example: width 1000, step 80 gives 12 steps and 40 left over; 12 &lt; 40, so the
		/// step becomes 80 + 40/12 = 83. Width 1920 leaves 0, so 80 stays.
		/// </summary>
		static void ImproveStepWidth(int width, ref int stepWidth)
		{
			var relStep = width / stepWidth;
			var relDelta = width % stepWidth;
			if (relStep < relDelta)
			{
				stepWidth += relDelta / relStep;
			}
		}

		static void GetScreenSteps(Screen currentScreen, ref int horizontalStep, ref int verticalStep)
		{
			ImproveStepWidth(currentScreen.WorkingArea.Width, ref horizontalStep);
			ImproveStepWidth(currentScreen.WorkingArea.Height, ref verticalStep);
		}



		#region Constructors

		public GridSticker()
		{
		}

		public GridSticker(IntPtr handle)
			: base(handle)
		{
		}

		#endregion


		#region Propeties

		/// <summary>
		/// Base steps in pixels. MakeSteppedCoordinate widens a copy per screen and never changes
		/// these fields.
		/// </summary>
		int horizontalStep = 80;
		int verticalStep = 80;
		/// <summary>
		/// When true, a snapped move also rounds the initial width and height to a whole number of
		/// steps before the right and bottom edges are snapped.
		/// </summary>
		public bool FixedLengths { get; set; } = true;
		public int HorizontalStep { get => horizontalStep; set => horizontalStep = value; }
		public int VerticalStep { get => verticalStep; set => verticalStep = value; }
		public bool DoSnap { get; set; } = true;
		/// <summary>
		/// Snapping is bypassed only when the held modifiers equal this set exactly; None disables
		/// the bypass.
		/// </summary>
		public ModifierKeys IgnoreKeys { get; set; } = ModifierKeys.Alt | ModifierKeys.Control;

		#endregion

		protected override Rect DeformRect(Rect windowRectInPixels, SizingWindowSide side)
		{
			// Since && binds tighter, this reads as !DoSnap || (IgnoreKeys is set and matches the
			// held modifiers).
			if (!DoSnap || IgnoreKeys != ModifierKeys.None && Keyboard.Modifiers == IgnoreKeys)
			{
				//do moving
				if (side == SizingWindowSide.All)
				{
					// Keeps the cursor's offset into the window from mouse-down, so the window
					// follows the cursor at its initial size.
					var mousePoint = System.Windows.Forms.Cursor.Position;
					return new Rect(mousePoint.X - RelativeMousePoint.X, mousePoint.Y - RelativeMousePoint.Y,
					                     mousePoint.X - RelativeMousePoint.X + InitialWindowRect.Width, mousePoint.Y - RelativeMousePoint.Y + InitialWindowRect.Height);
				}

				return windowRectInPixels;
			}

			// With snapping on, any resize snaps the proposed rectangle from the message directly.
			if (side != SizingWindowSide.All)
			{
				return StickRectOnResizeToGrid(windowRectInPixels);
			}

			//do moving where edge coordinates should be sticked to a grid
			{
				// The rectangle is rebuilt from the cursor instead of the message. Each edge then
				// uses the screen holding that edge's midpoint, so a window spanning two monitors
				// follows each monitor's grid.
				var mousePoint = System.Windows.Forms.Cursor.Position;
				var currentRect = new Rect(mousePoint.X - RelativeMousePoint.X, mousePoint.Y - RelativeMousePoint.Y,
				                                mousePoint.X - RelativeMousePoint.X + InitialWindowRect.Width, mousePoint.Y - RelativeMousePoint.Y + InitialWindowRect.Height);

				//get screens to know the working area
				var currentCenterScreenLeft = Screen.FromPoint(new Point(currentRect.Left, (currentRect.Top + currentRect.Bottom) / 2));
				var currentCenterScreenRight = Screen.FromPoint(new Point(currentRect.Right, (currentRect.Top + currentRect.Bottom) / 2));
				var currentCenterScreenTop = Screen.FromPoint(new Point((currentRect.Left + currentRect.Right) / 2, currentRect.Top));
				var currentCenterScreenBottom = Screen.FromPoint(new Point((currentRect.Left + currentRect.Right) / 2, currentRect.Bottom));

				//changing coords according to step
				int currentHStep;

				currentRect.Left = MakeSteppedCoordinateX(currentCenterScreenLeft, currentRect.Left, out currentHStep);
				if (FixedLengths)
				{
					// Rounds the width to the nearest multiple of the left screen's step. Example
					// with step 80: width 290 has 50 over, which rounds up to 320; width 250
					// rounds down to 240; width 280 gives 0.5, which Math.Round takes to even,
					// giving 240.
					currentRect.Width = InitialWindowRect.Width - (InitialWindowRect.Width % currentHStep) +
					                    (int)(Math.Round((InitialWindowRect.Width % currentHStep) * 1.0 / currentHStep) * currentHStep);
				}

				// Right is snapped on its own screen, and currentHStep is overwritten with that
				// screen's step.
				currentRect.Right = MakeSteppedCoordinateX(currentCenterScreenRight, currentRect.Right, out currentHStep);
		
				int currentVStep;
				currentRect.Top = MakeSteppedCoordinateY(currentCenterScreenTop, currentRect.Top, out currentVStep);
				if (FixedLengths)
				{
					currentRect.Height = InitialWindowRect.Height - (InitialWindowRect.Height % currentVStep) +
					                     (int)(Math.Round((InitialWindowRect.Height % currentVStep) * 1.0 / currentVStep) * currentVStep);
				}

				currentRect.Bottom = MakeSteppedCoordinateY(currentCenterScreenBottom, currentRect.Bottom, out currentVStep);

				return currentRect;
			}
		}

		/// <summary>
		/// Public entry that snaps all four edges of the given rectangle, each on the screen under
		/// its midpoint. Unlike a move, it keeps the rectangle from the message and never forces
		/// whole-step lengths. It checks DoSnap itself because it can be called directly.
		/// </summary>
		public Rect StickRectOnResizeToGrid(Rect windowRectInPixels)
		{
			if (!DoSnap)
			{
				return windowRectInPixels;
			}

			var currentCenterScreenLeft = Screen.FromPoint(new Point(windowRectInPixels.Left, (windowRectInPixels.Top + windowRectInPixels.Bottom) / 2));
			var currentCenterScreenRight = Screen.FromPoint(new Point(windowRectInPixels.Right, (windowRectInPixels.Top + windowRectInPixels.Bottom) / 2));
			var currentCenterScreenTop = Screen.FromPoint(new Point((windowRectInPixels.Left + windowRectInPixels.Right) / 2, windowRectInPixels.Top));
			var currentCenterScreenBottom = Screen.FromPoint(new Point((windowRectInPixels.Left + windowRectInPixels.Right) / 2, windowRectInPixels.Bottom));

			//changing coords according to step
			int currentHStep;
			windowRectInPixels.Left = MakeSteppedCoordinateX(currentCenterScreenLeft, windowRectInPixels.Left, out currentHStep);
			int currentVStep;
			windowRectInPixels.Right = MakeSteppedCoordinateX(currentCenterScreenRight, windowRectInPixels.Right, out currentHStep);
			windowRectInPixels.Top = MakeSteppedCoordinateY(currentCenterScreenTop, windowRectInPixels.Top, out currentVStep);
			windowRectInPixels.Bottom = MakeSteppedCoordinateY(currentCenterScreenBottom, windowRectInPixels.Bottom, out currentVStep);
			return windowRectInPixels;
		}

		/// <summary>
		/// Rounds a coordinate to the nearest grid line counted from the working-area start, using
		/// a step widened for that screen's length. Example: start 0, length 1000, step 80 widens
		/// to 83. For 130, 130 % 83 = 47 rounds up, giving 166. For 960, 960 % 83 = 47 gives 996,
		/// which is 4 short of the edge, so the result becomes 1000.
		/// </summary>
		int MakeSteppedCoordinate(int initialStep, int screenStart, int screenLength, int coordinate, out int step)
		{
			step = initialStep;
			ImproveStepWidth(screenLength, ref step);
			var trueCoordinate = coordinate - screenStart;
			coordinate = coordinate - (trueCoordinate % step - (int)(Math.Round((trueCoordinate % step) * 1.0 / step) * step));
			var remEdgePixels = screenStart + screenLength - coordinate;
			// Only a coordinate inside the area and less than one step from its far edge is
			// pulled; one on or beyond the edge stays.
			if (remEdgePixels > 0 && remEdgePixels < step)
			{
				//sticking to edge
				coordinate = screenStart + screenLength;
			}
			return coordinate;
		}

		int MakeSteppedCoordinateX(Screen currentScreen, int coordinate, out int step)
		{
			return MakeSteppedCoordinate(horizontalStep, currentScreen.WorkingArea.Left, currentScreen.WorkingArea.Width, coordinate, out step);
		}

		int MakeSteppedCoordinateY(Screen currentScreen, int coordinate, out int step)
		{
			return MakeSteppedCoordinate(verticalStep, currentScreen.WorkingArea.Top, currentScreen.WorkingArea.Height, coordinate, out step);
		}

	}
}
