/*
 * Holds the level-2 control's settings in two layers: a backend that stores raw values, and a
 * frontend that resolves them. In the backend, each setting is a plain value paired with a
 * HasValue flag, and Level2ControlSettings wraps that backend. Each frontend getter returns the
 * backend value only when its flag is set, otherwise asks the parent frontend, and at the root
 * falls back to a literal. Each setter stores the value and raises the flag. The Parent setter
 * links this object, its two item lists and its grid settings to the matching parts of the parent,
 * so lookups climb the chain one level at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;
using JetBrains.Annotations;
using Shtirlitz;

namespace Jalvivex.ClientTerminal.Part.Level2Control
{
    #region Level2BackColorItem

    /// <summary>
    /// One entry of the price-level color list; its setter raises a property change for BackColor,
    /// unlike the backend's plain settings.
    /// </summary>
    public class Level2BackColorItem : SettingsBindingListMemberBase, ILevel2BackColorItem
    {
        protected StorableColor backColor;

        public virtual StorableColor BackColor
        {
            get { return backColor; }
            set
            {
                backColor = value;
                NotifyPropertyChanged(() => BackColor);
            }
        }
    }

    #endregion

    #region Level2ControlSettingsBackend

    /// <summary>
    /// The attribute pairs this storage class with Level2ControlSettings as its frontend type.
    /// Nothing here resolves inheritance; the fields just hold values and the flags record which
    /// ones were set.
    /// </summary>
    [FrontendSettingsType(typeof(Level2ControlSettings))]
    public class Level2ControlSettingsBackend : AbstractSettingsBackend, ILevel2ControlSettingsBackend
    {
        #region Private fields
        /// <summary>
        /// Four default entries, the first Transparent and the rest built from explicit RGB
        /// triples.
        /// </summary>
        protected List<Level2BackColorItem> priceLevelItems = new List<Level2BackColorItem>
        {
            new Level2BackColorItem{BackColor = (StorableColor)System.Drawing.Color.Transparent},
            new Level2BackColorItem{BackColor = (StorableColor)System.Drawing.Color.FromArgb(15, 42, 59)},
            new Level2BackColorItem{BackColor = (StorableColor)System.Drawing.Color.FromArgb(27, 77, 110)},
            new Level2BackColorItem{BackColor = (StorableColor)System.Drawing.Color.FromArgb(29, 136, 188)}
        };
        protected StorableColor stopOrderColor = (StorableColor)System.Drawing.Color.SteelBlue;
        protected StorableColor basicOrderColor = (StorableColor)System.Drawing.Color.IndianRed;
        protected StorableColor bestBidColor = (StorableColor)System.Drawing.Color.FromArgb(74, 160, 201);
        protected StorableColor bestAskColor = (StorableColor)System.Drawing.Color.FromArgb(204, 70, 57);
        protected StorableColor bidColor = (StorableColor)System.Drawing.Color.FromArgb(29, 136, 188);
        protected StorableColor askColor = (StorableColor)System.Drawing.Color.FromArgb(191, 24, 8);
        protected StorableColor bidSaturatedColor = (StorableColor)System.Drawing.Color.FromArgb(29, 136, 188);
        protected StorableColor askSaturatedColor = (StorableColor)System.Drawing.Color.FromArgb(191, 24, 8);
        protected StorableColor bidPaleColor = (StorableColor)System.Drawing.Color.Transparent;
        protected StorableColor askPaleColor = (StorableColor)System.Drawing.Color.Transparent;
        protected StorableColor defaultColor = (StorableColor)System.Drawing.Color.Transparent;
        /// <summary>
        /// Left at the enum's default value; the frontend never reads it unless ColorSchemeHasValue
        /// is true.
        /// </summary>
        protected ColorScheme colorScheme;
        protected int heatMapThresHold = 250;
        protected SizeUnits sizeUnits;
        protected bool showFractionalLots;
        protected bool showLotPrice;
        /// <summary>
        /// A new Font object is created for each backend instance.
        /// </summary>
        protected StorableFont font = (StorableFont)new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Regular);
        /// <summary>
        /// The frontend constructor builds its grid frontend only when this holds a
        /// DataGridSettingsBackend; any other IDataGridSettingsBackend implementation leaves the
        /// frontend's GridSettings null.
        /// </summary>
        protected IDataGridSettingsBackend gridSettings = new DataGridSettingsBackend();
        protected bool showOrders = true;
        protected StorableColor fontColor = (StorableColor)System.Drawing.Color.White;

        /// <summary>
        /// Thirteen default entries, each with Visible set to true.
        /// </summary>
        protected List<Level2MmSelectableItem> allowedMMs = new List<Level2MmSelectableItem>
        {
            new Level2MmSelectableItem {Header = "NYSE", Visible = true},
            new Level2MmSelectableItem {Header = "NSDQ", Visible = true},
            new Level2MmSelectableItem {Header = "PACX", Visible = true},
            new Level2MmSelectableItem {Header = "BAB", Visible = true},
            new Level2MmSelectableItem {Header = "BATS", Visible = true},
            new Level2MmSelectableItem {Header = "BYX", Visible = true},
            new Level2MmSelectableItem {Header = "EDGX", Visible = true},
            new Level2MmSelectableItem {Header = "EDGA", Visible = true},
            new Level2MmSelectableItem {Header = "EXB", Visible = true},
            new Level2MmSelectableItem {Header = "NQPX", Visible = true},
            new Level2MmSelectableItem {Header = "NQBX", Visible = true},
            new Level2MmSelectableItem {Header = "EAB", Visible = true},
            new Level2MmSelectableItem {Header = "ARB", Visible = true}
        };
        #endregion

        #region Public properties

        /// <summary>
        /// The list reference is swapped as a whole; the frontend wraps whichever list is present
        /// when it is constructed, so replacing it afterwards does not reach an existing wrapper.
        /// </summary>
        public List<Level2BackColorItem> PriceLevelItems
        {
            get { return priceLevelItems; }
            set { priceLevelItems = value; }
        }

        /// <summary>
        /// Read and written by the frontend's list wrapper through the delegates passed to it, not
        /// by the frontend's own getters.
        /// </summary>
        public bool PriceLevelItemsHasValue { get; set; }

        public StorableColor StopOrderColor
        {
            get { return stopOrderColor; }
            set { stopOrderColor = value; }
        }

        public bool StopOrderColorHasValue { get; set; }

        public StorableColor BasicOrderColor
        {
            get { return basicOrderColor; }
            set { basicOrderColor = value; }
        }

        public bool BasicOrderColorHasValue { get; set; }

        public StorableColor BestBidColor
        {
            get { return bestBidColor; }
            set { bestBidColor = value; }
        }

        public bool BestBidColorHasValue { get; set; }

        public StorableColor BestAskColor
        {
            get { return bestAskColor; }
            set { bestAskColor = value; }
        }

        public bool BestAskColorHasValue { get; set; }

        public StorableColor BidColor
        {
            get { return bidColor; }
            set { bidColor = value; }
        }

        public bool BidColorHasValue { get; set; }

        public StorableColor AskColor
        {
            get { return askColor; }
            set { askColor = value; }
        }

        public bool AskColorHasValue { get; set; }

        public StorableColor BidSaturatedColor
        {
            get { return bidSaturatedColor; }
            set { bidSaturatedColor = value; }
        }

        public bool BidSaturatedColorHasValue { get; set; }

        public StorableColor AskSaturatedColor
        {
            get { return askSaturatedColor; }
            set { askSaturatedColor = value; }
        }

        public bool AskSaturatedColorHasValue { get; set; }

        public StorableColor BidPaleColor
        {
            get { return bidPaleColor; }
            set { bidPaleColor = value; }
        }

        public bool BidPaleColorHasValue { get; set; }

        public StorableColor AskPaleColor
        {
            get { return askPaleColor; }
            set { askPaleColor = value; }
        }

        public bool AskPaleColorHasValue { get; set; }

        public StorableColor DefaultColor
        {
            get { return defaultColor; }
            set { defaultColor = value; }
        }

        public bool DefaultColorHasValue { get; set; }

        public ColorScheme ColorScheme
        {
            get { return colorScheme; }
            set { colorScheme = value; }
        }

        public bool ColorSchemeHasValue { get; set; }

        public int HeatMapThresHold
        {
            get { return heatMapThresHold; }
            set { heatMapThresHold = value; }
        }

        public bool HeatMapThresHoldHasValue { get; set; }

        public SizeUnits SizeUnits
        {
            get { return sizeUnits; }
            set { sizeUnits = value; }
        }

        public bool SizeUnitsHasValue { get; set; }

        public bool ShowFractionalLots
        {
            get { return showFractionalLots; }
            set { showFractionalLots = value; }
        }

        public bool ShowFractionalLotsHasValue { get; set; }

        public bool ShowLotPrice
        {
            get { return showLotPrice; }
            set { showLotPrice = value; }
        }

        public bool ShowLotPriceHasValue { get; set; }

        public StorableFont Font
        {
            get { return font; }
            set { font = value; }
        }

        public bool FontHasValue { get; set; }

        /// <summary>
        /// The grid settings have no HasValue flag here; inheritance for them is handled through
        /// the grid frontend's own Parent link.
        /// </summary>
        public IDataGridSettingsBackend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        public bool ShowOrders
        {
            get { return showOrders; }
            set { showOrders = value; }
        }

        public bool ShowOrdersHasValue { get; set; }

        public StorableColor FontColor
        {
            get { return fontColor; }
            set { fontColor = value; }
        }

        public bool FontColorHasValue { get; set; }

        public List<Level2MmSelectableItem> AllowedMMs
        {
            get { return allowedMMs; }
            set { allowedMMs = value; }
        }

        /// <summary>
        /// Like PriceLevelItemsHasValue, this flag is driven by the AllowedMMs wrapper in the
        /// frontend.
        /// </summary>
        public bool AllowedMMsHasValue { get; set; }

        #endregion
    }

    #endregion

    #region Level2ControlSettings
    /// <summary>
    /// Declared abstract and given a Castle interceptor attribute. Instances come from a proxy
    /// creator, as the constructor itself does for DataGridSettings, rather than from a direct new.
    /// </summary>
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class Level2ControlSettings : AbstractSettings, ILevel2ControlSettingsFrontend
    {
        #region Private fields
        /// <summary>
        /// Never null after construction; each getter reads its flag and value from it, and each
        /// setter writes both.
        /// </summary>
        private readonly Level2ControlSettingsBackend backend;
        /// <summary>
        /// Typed copy of base.Parent, kept so getters can read the inherited settings without
        /// casting on every call; it is null at the root.
        /// </summary>
        private ILevel2ControlSettingsFrontend parent;
        private SettingsBindingListCollectionWrapper<Level2BackColorItem> priceLevelItems;
        private IDataGridSettingsFrontend gridSettings;
        private SettingsBindingListCollectionWrapper<Level2MmSelectableItem> allowedMMs;
        #endregion

        /// <summary>
        /// The grid and list frontends are built here once, from the backend's current objects;
        /// later replacement of those backend objects is not picked up.
        /// </summary>
        public Level2ControlSettings([NotNull] Level2ControlSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;

            #region GridSettings
            // The as cast yields null for any other backend type, leaving gridSettings null and
            // skipping the change notification.
            var dgBackend = backend.GridSettings as DataGridSettingsBackend;
            if (dgBackend != null)
            {
                gridSettings = InpcRollbackProxyCreator.Instance.Create<DataGridSettings>(new object[] {dgBackend});
                NotifyPropertyChanged(() => GridSettings);
            }
            #endregion

            #region PriceLevelItems
            if (backend.PriceLevelItems != null)
            {
                // The getter and setter lambdas let the wrapper read and raise
                // PriceLevelItemsHasValue itself, and this object is passed as the wrapper's
                // owner.
                priceLevelItems = new SettingsBindingListCollectionWrapper<Level2BackColorItem>(
                    backend.PriceLevelItems, () => backend.PriceLevelItemsHasValue,
                    b => backend.PriceLevelItemsHasValue = b, this);
            }
            #endregion

            #region AllowedMMs
            // If AllowedMMs is null, allowedMMs stays null, and setting Parent then links no
            // list for it.
            if (backend.AllowedMMs != null)
            {
                allowedMMs = new SettingsBindingListCollectionWrapper<Level2MmSelectableItem>(
                    backend.AllowedMMs, () => backend.AllowedMMsHasValue,
                    b => backend.AllowedMMsHasValue = b, this);
            }
            #endregion
        }

        /// <summary>
        /// Only an ILevel2ControlSettingsFrontend is accepted. A null value also fails the check,
        /// so a parent cannot be cleared through this setter.
        /// </summary>
        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                if (!(value is ILevel2ControlSettingsFrontend))
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement "
                                                        + nameof(ILevel2ControlSettingsFrontend) + " interface.");
                // The base link is set before the typed field and the child links, so each part
                // sees the same parent once the setter returns.
                base.Parent = value;
                parent = value as ILevel2ControlSettingsFrontend;
                // The list wrappers exist only when the backend lists were non-null at
                // construction, so each link is guarded separately.
                if (priceLevelItems != null)
                    priceLevelItems.Parent = parent.PriceLevelItems;
                // Gives the grid frontend the parent's grid frontend as its parent, mirroring this
                // object's own link one level down.
                GridSettings.Parent = parent.GridSettings;
                if (allowedMMs != null)
                    allowedMMs.Parent = parent.AllowedMMs;
            }
        }

        #region Public properties

        #region PriceLevelItems
        /// <summary>
        /// Null when the backend list was null at construction.
        /// </summary>
        public virtual ISettingsBindingList<Level2BackColorItem> PriceLevelItems => priceLevelItems;
        #endregion

        #region StopOrderColor
        public virtual StorableColor StopOrderColor
        {
            // The lookup climbs the chain: with a child and a root, neither flagged, the child
            // asks the root, and the root returns SteelBlue. If the root had been given a color,
            // that color is what the child returns.
            get
            {
                if (backend.StopOrderColorHasValue)
                    return backend.StopOrderColor;
                if (parent != null)
                    return parent.StopOrderColor;
                return (StorableColor)System.Drawing.Color.SteelBlue;
            }
            // Setting a value equal to the parent's still raises the flag, so later changes on the
            // parent no longer show through here. Nothing in this class lowers the flag again.
            set
            {
                backend.StopOrderColor = value;
                backend.StopOrderColorHasValue = true;
            }
        }
        #endregion

        #region BasicOrderColor
        /// <summary>
        /// Same resolution order as StopOrderColor; the root literal matches the backend field's
        /// initial color.
        /// </summary>
        public virtual StorableColor BasicOrderColor
        {
            get
            {
                if (backend.BasicOrderColorHasValue)
                    return backend.BasicOrderColor;
                if (parent != null)
                    return parent.BasicOrderColor;
                return (StorableColor)System.Drawing.Color.IndianRed;
            }
            set
            {
                backend.BasicOrderColor = value;
                backend.BasicOrderColorHasValue = true;
            }
        }
        #endregion

        #region BestBidColor
        /// <summary>
        /// The root fallback uses the same RGB numbers as the backend field initializer, so an
        /// unset root and a fresh backend read alike.
        /// </summary>
        public virtual StorableColor BestBidColor
        {
            get
            {
                if (backend.BestBidColorHasValue)
                    return backend.BestBidColor;
                if (parent != null)
                    return parent.BestBidColor;
                return (StorableColor)System.Drawing.Color.FromArgb(74, 160, 201);
            }
            set
            {
                backend.BestBidColor = value;
                backend.BestBidColorHasValue = true;
            }
        }
        #endregion

        #region BestAskColor
        /// <summary>
        /// Resolves the same way; the fallback's RGB numbers match the backend initializer for
        /// bestAskColor.
        /// </summary>
        public virtual StorableColor BestAskColor
        {
            get
            {
                if (backend.BestAskColorHasValue)
                    return backend.BestAskColor;
                if (parent != null)
                    return parent.BestAskColor;
                return (StorableColor)System.Drawing.Color.FromArgb(204, 70, 57);
            }
            set
            {
                backend.BestAskColor = value;
                backend.BestAskColorHasValue = true;
            }
        }
        #endregion

        #region BidColor
        /// <summary>
        /// The fallback's RGB numbers equal BidSaturatedColor's fallback, so the two read the same
        /// until either is set somewhere in the chain.
        /// </summary>
        public virtual StorableColor BidColor
        {
            get
            {
                if (backend.BidColorHasValue)
                    return backend.BidColor;
                if (parent != null)
                    return parent.BidColor;
                return (StorableColor)System.Drawing.Color.FromArgb(29, 136, 188);
            }
            set
            {
                backend.BidColor = value;
                backend.BidColorHasValue = true;
            }
        }
        #endregion

        #region AskColor
        /// <summary>
        /// The fallback's RGB numbers equal AskSaturatedColor's fallback; the two diverge only once
        /// one of them is flagged at some level.
        /// </summary>
        public virtual StorableColor AskColor
        {
            get
            {
                if (backend.AskColorHasValue)
                    return backend.AskColor;
                if (parent != null)
                    return parent.AskColor;
                return (StorableColor)System.Drawing.Color.FromArgb(191, 24, 8);
            }
            set
            {
                backend.AskColor = value;
                backend.AskColorHasValue = true;
            }
        }
        #endregion

        #region BidSaturatedColor

        /// <summary>
        /// Flagged independently of BidColor: setting BidColor does not change what this returns,
        /// even though their fallbacks share numbers.
        /// </summary>
        public virtual StorableColor BidSaturatedColor
        {
            get
            {
                if (backend.BidSaturatedColorHasValue)
                    return backend.BidSaturatedColor;
                if (parent != null)
                    return parent.BidSaturatedColor;
                return (StorableColor)System.Drawing.Color.FromArgb(29, 136, 188);
            }
            set
            {
                backend.BidSaturatedColor = value;
                backend.BidSaturatedColorHasValue = true;
            }
        }
        #endregion

        #region AskSaturatedColor
        /// <summary>
        /// Independent of AskColor in the same way; only AskSaturatedColorHasValue decides whether
        /// the backend value is used.
        /// </summary>
        public virtual StorableColor AskSaturatedColor
        {
            get
            {
                if (backend.AskSaturatedColorHasValue)
                    return backend.AskSaturatedColor;
                if (parent != null)
                    return parent.AskSaturatedColor;
                return (StorableColor)System.Drawing.Color.FromArgb(191, 24, 8);
            }
            set
            {
                backend.AskSaturatedColor = value;
                backend.AskSaturatedColorHasValue = true;
            }
        }
        #endregion

        #region BidPaleColor
        /// <summary>
        /// The root fallback is Transparent, the same as the backend field's initial value.
        /// </summary>
        public virtual StorableColor BidPaleColor
        {
            get
            {
                if (backend.BidPaleColorHasValue)
                    return backend.BidPaleColor;
                if (parent != null)
                    return parent.BidPaleColor;
                return (StorableColor)System.Drawing.Color.Transparent;
            }
            set
            {
                backend.BidPaleColor = value;
                backend.BidPaleColorHasValue = true;
            }
        }
        #endregion

        #region AskPaleColor
        /// <summary>
        /// Transparent at the root unless AskPaleColorHasValue is set at some level in the chain.
        /// </summary>
        public virtual StorableColor AskPaleColor
        {
            get
            {
                if (backend.AskPaleColorHasValue)
                    return backend.AskPaleColor;
                if (parent != null)
                    return parent.AskPaleColor;
                return (StorableColor)System.Drawing.Color.Transparent;
            }
            set
            {
                backend.AskPaleColor = value;
                backend.AskPaleColorHasValue = true;
            }
        }
        #endregion

        #region DefaultColor
        /// <summary>
        /// Transparent at the root; a parent's flagged value takes precedence over that literal.
        /// </summary>
        public virtual StorableColor DefaultColor
        {
            get
            {
                if (backend.DefaultColorHasValue)
                    return backend.DefaultColor;
                if (parent != null)
                    return parent.DefaultColor;
                return (StorableColor)System.Drawing.Color.Transparent;
            }
            set
            {
                backend.DefaultColor = value;
                backend.DefaultColorHasValue = true;
            }
        }
        #endregion

        #region ColorScheme
        /// <summary>
        /// The backend field's default value is never consulted here while the flag is false; an
        /// unset chain always ends at AbsoluteHeatMap.
        /// </summary>
        public virtual ColorScheme ColorScheme
        {
            get
            {
                if (backend.ColorSchemeHasValue)
                    return backend.ColorScheme;
                if (parent != null)
                    return parent.ColorScheme;
                return Level2Control.ColorScheme.AbsoluteHeatMap;
            }
            set
            {
                backend.ColorScheme = value;
                backend.ColorSchemeHasValue = true;
            }
        }
        #endregion

        /// <summary>
        /// Resolves like the colors; an unset chain yields 250, the same as the backend field's
        /// initial value. Nothing here checks the range of a stored value.
        /// </summary>
        public virtual int HeatMapThresHold
        {
            get
            {
                if (backend.HeatMapThresHoldHasValue)
                    return backend.HeatMapThresHold;
                if (parent != null)
                    return parent.HeatMapThresHold;
                return 250;
            }
            set
            {
                backend.HeatMapThresHold = value;
                backend.HeatMapThresHoldHasValue = true;
            }
        }

        #region SizeUnits
        /// <summary>
        /// An unset chain yields Shares, whatever the backend field holds while its flag is false.
        /// </summary>
        public virtual SizeUnits SizeUnits
        {
            get
            {
                if (backend.SizeUnitsHasValue)
                    return backend.SizeUnits;
                if (parent != null)
                    return parent.SizeUnits;
                return SizeUnits.Shares;
            }
            set
            {
                backend.SizeUnits = value;
                backend.SizeUnitsHasValue = true;
            }
        }
        #endregion

        #region ShowFractionalLots
        /// <summary>
        /// An unset chain yields false.
        /// </summary>
        public virtual bool ShowFractionalLots
        {
            get
            {
                if (backend.ShowFractionalLotsHasValue)
                    return backend.ShowFractionalLots;
                if (parent != null)
                    return parent.ShowFractionalLots;
                return false;
            }
            set
            {
                backend.ShowFractionalLots = value;
                backend.ShowFractionalLotsHasValue = true;
            }
        }
        #endregion

        #region ShowLotPrice
        /// <summary>
        /// An unset chain yields false, so lot prices stay hidden unless some level in the chain
        /// sets this.
        /// </summary>
        public virtual bool ShowLotPrice
        {
            get
            {
                if (backend.ShowLotPriceHasValue)
                    return backend.ShowLotPrice;
                if (parent != null)
                    return parent.ShowLotPrice;
                return false;
            }
            set
            {
                backend.ShowLotPrice = value;
                backend.ShowLotPriceHasValue = true;
            }
        }
        #endregion

        #region Font
        /// <summary>
        /// When the chain ends at the root literal, each call constructs a new Font, so repeated
        /// reads return distinct objects rather than one shared instance.
        /// </summary>
        public virtual StorableFont Font
        {
            get
            {
                if (backend.FontHasValue)
                    return backend.Font;
                if (parent != null)
                    return parent.Font;
                return (StorableFont)new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Regular);
            }
            set
            {
                backend.Font = value;
                backend.FontHasValue = true;
            }
        }
        #endregion

        /// <summary>
        /// Not backed by a flag. The setter only swaps the frontend object; the backend grid
        /// settings are untouched, and the parent link set by Parent stays on the previous object.
        /// </summary>
        public virtual IDataGridSettingsFrontend GridSettings
        {
            get { return gridSettings; }
            set { gridSettings = value; }
        }

        #region ShowOrders
        /// <summary>
        /// An unset chain yields true, matching the backend field's initial value.
        /// </summary>
        public virtual bool ShowOrders
        {
            get
            {
                if (backend.ShowOrdersHasValue)
                    return backend.ShowOrders;
                if (parent != null)
                    return parent.ShowOrders;
                return true;
            }
            set
            {
                backend.ShowOrders = value;
                backend.ShowOrdersHasValue = true;
            }
        }
        #endregion

        #region FontColor
        /// <summary>
        /// An unset chain yields White.
        /// </summary>
        public virtual StorableColor FontColor
        {
            get
            {
                if (backend.FontColorHasValue)
                    return backend.FontColor;
                if (parent != null)
                    return parent.FontColor;
                return (StorableColor)System.Drawing.Color.White;
            }
            set
            {
                backend.FontColor = value;
                backend.FontColorHasValue = true;
            }
        }
        #endregion

        #region AllowedMMs
        /// <summary>
        /// Null when the backend list was null at construction, in which case Parent links no list
        /// for it.
        /// </summary>
        public virtual ISettingsBindingList<Level2MmSelectableItem> AllowedMMs => allowedMMs;
        #endregion

        #endregion
    }

    #endregion
}
