/*
 * Wraps one double X, printed by ToString and halved by Text.
 */
namespace Jalvivex.ClientTerminal.Part.Test.Data
{
	public class TestItem
	{
		public TestItem()
		{
		}

		public TestItem(double x)
		{
			X = x;
		}

		public double X { get; set; }

		public string Text
		{
			// Example: X = 10 gives "5", while X exactly 60 gives null.
			get { return X != 60 ? (X / 2).ToString() : null; }
		}

		public override string ToString()
		{
			return X.ToString();
		}
	}
}
