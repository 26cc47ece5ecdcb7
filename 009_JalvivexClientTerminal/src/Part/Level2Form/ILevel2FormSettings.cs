/*
 * Values shared by the frontend and backend settings of the level 2 form. These are the link info,
 * keyboard behavior flags, the level 2 type, relative quantity flags, three position quantities, a
 * general size unit plus one size unit per market, and the lot display flags.
 */
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage;

namespace Jalvivex.ClientTerminal.Part.Level2Form
{
    public interface ILevel2FormSettings
    {
        LinkInfoWrapper LinkInfo { get; set; }
        bool SendOrderWithEnter { get; set; }
        bool LettersEditTicker { get; set; }
        bool IsNumpadEditsQty { get; set; }
        /// <summary>
        /// Type uses Level2Type, whose member 0 is Unset, and Unset is hidden from property grids.
        /// </summary>
        Level2Type Type { get; set; }
        bool IsIncreasingQtyRelative { get; set; }
        bool IsDecreasingQtyRelative { get; set; }
        /// <summary>
        /// The three position values are plain ints, and this contract puts no range on them.
        /// </summary>
        int IfIncreasingPosition { get; set; }
        int IfDecreasingPosition { get; set; }
        int IfOpeningPosition { get; set; }
        SizeUnits SizeUnits { get; set; }
        SizeUnits MicexSizeUnits { get; set; }
        SizeUnits RtsSizeUnits { get; set; }
        SizeUnits UsSizeUnits { get; set; }
        SizeUnits HitBtcSizeUnits { get; set; }
        SizeUnits UtexSizeUnits { get; set; }
        SizeUnits UxSizeUnits { get; set; }
        SizeUnits OpraSizeUnits { get; set; }
        SizeUnits CmeSizeUnits { get; set; }
        SizeUnits EurexSizeUnits { get; set; }
        SizeUnits ForexSizeUnits { get; set; }
        bool ShowFractionalLots { get; set; }
        bool ShowLotPrice { get; set; }
    }
}
