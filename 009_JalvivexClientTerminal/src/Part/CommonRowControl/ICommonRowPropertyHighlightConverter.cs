/*
 * Maps any value to a Zero, Negative or Positive highlight category.
 */
namespace Jalvivex.ClientTerminal.Part.CommonRowControl
{
	internal interface ICommonRowPropertyHighlightConverter
	{
		HighlightCategory Convert(object value);
	}
}
