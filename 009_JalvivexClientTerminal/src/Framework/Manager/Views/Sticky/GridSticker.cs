using System;
using System.Windows.Forms;
using System.Windows.Input;
using Point = System.Drawing.Point;
using SDRectangle = System.Drawing.Rectangle;

namespace Jalvivex.ClientTerminal.Framework.Manager.Views.Sticky
{

	public class GridSticker : StickyWindowBase
	{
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

		int horizontalStep = 80;
		int verticalStep = 80;
		public bool FixedLengths { get; set; } = true;
		public int HorizontalStep { get => horizontalStep; set => horizontalStep = value; }
		public int VerticalStep { get => verticalStep; set => verticalStep = value; }
		public bool DoSnap { get; set; } = true;
		public ModifierKeys IgnoreKeys { get; set; } = ModifierKeys.Alt | ModifierKeys.Control;

		#endregion

		protected override Rect DeformRect(Rect windowRectInPixels, SizingWindowSide side)
		{
			if (!DoSnap || IgnoreKeys != ModifierKeys.None && Keyboard.Modifiers == IgnoreKeys)
			{
				//do moving
				if (side == SizingWindowSide.All)
				{
					var mousePoint = System.Windows.Forms.Cursor.Position;
					return new Rect(mousePoint.X - RelativeMousePoint.X, mousePoint.Y - RelativeMousePoint.Y,
					                     mousePoint.X - RelativeMousePoint.X + InitialWindowRect.Width, mousePoint.Y - RelativeMousePoint.Y + InitialWindowRect.Height);
				}

				return windowRectInPixels;
			}

			if (side != SizingWindowSide.All)
			{
				return StickRectOnResizeToGrid(windowRectInPixels);
			}

			//do moving where edge coordinates should be sticked to a grid
			{
				var mousePoint = System.Windows.Forms.Cursor.Position;
				var currentRect = new Rect(mousePoint.X - RelativeMousePoint.X, mousePoint.Y - RelativeMousePoint.Y,
				                                mousePoint.X - RelativeMousePoint.X + InitialWindowRect.Width, mousePoint.Y - RelativeMousePoint.Y + InitialWindowRect.Height);

				//get screens to know the working area
				var currentCenterScreenLeft = Screen.FromPoint(new Point((int)currentRect.Left, (int)(currentRect.Top + currentRect.Bottom) / 2));
				var currentCenterScreenRight = Screen.FromPoint(new Point((int)currentRect.Right, (int)(currentRect.Top + currentRect.Bottom) / 2));
				var currentCenterScreenTop = Screen.FromPoint(new Point((int)(currentRect.Left + currentRect.Right) / 2, (int)currentRect.Top));
				var currentCenterScreenBottom = Screen.FromPoint(new Point((int)(currentRect.Left + currentRect.Right) / 2, (int)currentRect.Bottom));

				//changing coords according to step
				int currentHStep;

				currentRect.Left = MakeSteppedCoordinateX(currentCenterScreenLeft, (int)currentRect.Left, out currentHStep);
				if (FixedLengths)
				{
					currentRect.Width = InitialWindowRect.Width - (InitialWindowRect.Width % currentHStep) +
					                    (int)(Math.Round((InitialWindowRect.Width % currentHStep) * 1.0 / currentHStep) * currentHStep);
				}

				currentRect.Right = MakeSteppedCoordinateX(currentCenterScreenRight, (int)currentRect.Right, out currentHStep);
		
				int currentVStep;
				currentRect.Top = MakeSteppedCoordinateY(currentCenterScreenTop, (int)currentRect.Top, out currentVStep);
				if (FixedLengths)
				{
					currentRect.Height = InitialWindowRect.Height - (InitialWindowRect.Height % currentVStep) +
					                     (int)(Math.Round((InitialWindowRect.Height % currentVStep) * 1.0 / currentVStep) * currentVStep);
				}

				currentRect.Bottom = MakeSteppedCoordinateY(currentCenterScreenBottom, (int)currentRect.Bottom, out currentVStep);

				return currentRect;
			}
		}

		public Rect StickRectOnResizeToGrid(Rect windowRectInPixels)
		{
			if (!DoSnap)
			{
				return windowRectInPixels;
			}

			var currentCenterScreenLeft = Screen.FromPoint(new Point((int)windowRectInPixels.Left, (int)(windowRectInPixels.Top + windowRectInPixels.Bottom) / 2));
			var currentCenterScreenRight = Screen.FromPoint(new Point((int)windowRectInPixels.Right, (int)(windowRectInPixels.Top + windowRectInPixels.Bottom) / 2));
			var currentCenterScreenTop = Screen.FromPoint(new Point((int)(windowRectInPixels.Left + windowRectInPixels.Right) / 2, (int)windowRectInPixels.Top));
			var currentCenterScreenBottom = Screen.FromPoint(new Point((int)(windowRectInPixels.Left + windowRectInPixels.Right) / 2, (int)windowRectInPixels.Bottom));

			//changing coords according to step
			int currentHStep;
			windowRectInPixels.Left = MakeSteppedCoordinateX(currentCenterScreenLeft, (int)windowRectInPixels.Left, out currentHStep);
			int currentVStep;
			windowRectInPixels.Right = MakeSteppedCoordinateX(currentCenterScreenRight, (int)windowRectInPixels.Right, out currentHStep);
			windowRectInPixels.Top = MakeSteppedCoordinateY(currentCenterScreenTop, (int)windowRectInPixels.Top, out currentVStep);
			windowRectInPixels.Bottom = MakeSteppedCoordinateY(currentCenterScreenBottom, (int)windowRectInPixels.Bottom, out currentVStep);
			return windowRectInPixels;
		}

		int MakeSteppedCoordinate(int initialStep, int screenStart, int screenLength, int coordinate, out int step)
		{
			step = initialStep;
			ImproveStepWidth(screenLength, ref step);
			var trueCoordinate = coordinate - screenStart;
			coordinate = coordinate - (trueCoordinate % step - (int)(Math.Round((trueCoordinate % step) * 1.0 / step) * step));
			var remEdgePixels = screenStart + screenLength - coordinate;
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
