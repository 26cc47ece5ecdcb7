/*
 * Editable view model for a trader's trading parameters. It is created through Create as a
 * change-notifying proxy, which is why the class is abstract and its properties are virtual. Setup
 * copies current values from an ImmutableTradingParameters, and SetMaximum copies a manager's
 * values into the ...Maximum properties. ToTransport builds a new ImmutableTradingParameters from
 * the edited values and keeps the identity fields of the object passed in.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditControl
{
    using System.Runtime.CompilerServices;
    using Castle.Core;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;

    [Interceptor(typeof(AutoNotifyPropertyRealChangedInterceptor))]
    public abstract class TraderParametersViewModel : AutoNotifyBaseClass
    {
        public static TraderParametersViewModel Create()
        {
            // The class is abstract and notification comes from the proxy, so instances are
            // obtained here rather than with new.
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<TraderParametersViewModel>();
        }

        public virtual double DayBP { get; set; }

        public virtual double NightBP { get; set; }

        public virtual long OrderShareLimit { get; set; }

        public virtual long PositionShareLimit { get; set; }

        public virtual double StopLoss { get; set; }

        public virtual int MaxOpenPositions { get; set; }

        public virtual double PctAutoFlat { get; set; }

        public virtual RiskManagementStyle RiskStyle { get; set; }

        public virtual double ComissionRate { get; set; }

        public virtual double MinBalanceThreshold { get; set; }

        public virtual bool IsBlocked { get; set; }

        public virtual double DayBpMaximum { get; set; }

        public virtual double NightBpMaximum { get; set; }

        public virtual long OrderShareLimitMaximum { get; set; }

        public virtual long PositionShareLimitMaximum { get; set; }

        public virtual double StopLossMaximum { get; set; }

        public virtual int MaxOpenPositionsMaximum { get; set; }

        public virtual double PctAutoFlatMaximum { get; set; }


        /// <summary>
        /// No method in this class reads or writes IsSuperManager.
        /// </summary>
        public virtual bool IsSuperManager { get; set; }

        /// <summary>
        /// Copies eleven values; IsSuperManager and all ...Maximum properties are left as they
        /// were.
        /// </summary>
        public void Setup(ImmutableTradingParameters parameters)
        {
            this.DayBP = parameters.DayBP;
            this.NightBP = parameters.NightBP;
            this.PositionShareLimit = parameters.PositionShareLimit;
            this.OrderShareLimit = parameters.OrderShareLimit;
            this.ComissionRate = parameters.CommissionRate;
            this.PctAutoFlat = parameters.PctAutoFlat;
            this.IsBlocked = parameters.IsBlocked;
            this.MaxOpenPositions = parameters.MaxOpenPositions;
            this.RiskStyle = parameters.RiskStyle;
            this.StopLoss = parameters.StopLoss;
            this.MinBalanceThreshold = parameters.MinBalanceThreshold;
        }

        /// <summary>
        /// Copies only seven limits: ComissionRate, MinBalanceThreshold, RiskStyle and IsBlocked
        /// have no maximum. Nothing in this class compares the edited values against these
        /// maximums.
        /// </summary>
        public void SetMaximum(ImmutableTradingParameters managerParameters)
        {
            this.DayBpMaximum = managerParameters.DayBP;
            this.NightBpMaximum = managerParameters.NightBP;
            this.PositionShareLimitMaximum = managerParameters.PositionShareLimit;
            this.OrderShareLimitMaximum = managerParameters.OrderShareLimit;
            this.StopLossMaximum = managerParameters.StopLoss;
            this.MaxOpenPositionsMaximum = managerParameters.MaxOpenPositions;
            this.PctAutoFlatMaximum = managerParameters.PctAutoFlat;
        }

        /// <summary>
        /// Login, UserId, ExecutionServer and SegmentId come from the argument, so pass the
        /// parameters being edited; every other field comes from this view model. A new object is
        /// returned rather than the argument being changed.
        /// </summary>
        public ImmutableTradingParameters ToTransport(ImmutableTradingParameters transport)
        {

            return new ImmutableTradingParameters(
                transport.Login, 
                transport.UserId,
                transport.ExecutionServer, 
                transport.SegmentId,
                this.DayBP, 
                this.NightBP, 
                this.OrderShareLimit, 
                this.PositionShareLimit, 
                this.StopLoss,
                this.MaxOpenPositions, 
                this.PctAutoFlat, 
                this.RiskStyle, 
                this.ComissionRate,
                this.IsBlocked, 
                this.MinBalanceThreshold);
        }
    }
}
