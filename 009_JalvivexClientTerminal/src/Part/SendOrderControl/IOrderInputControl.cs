using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using System;


namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    /// <summary>
    /// Интерфейс элементов управления для задания параметров ордера.
    /// </summary>
    public interface IOrderInputControl
    {
        /// <summary>
        /// Параметры создаваемого ордера.
        /// </summary>
        IOrderParametersInfo OrderParameters { get; }

        /// <summary>
        /// Установка фокуса на конкретный элемент ввода ордера.
        /// </summary>
        /// <param name="element">Элемент для фокусировки.</param>
        void FocusElement(OrderFormElement element);

        /// <summary>
        /// Установка новой позиции ордера.
        /// </summary>
        /// <param name="newQty">Новый размер.</param>
        /// <param name="units">В каких единицах измеряется размер.</param>
        /// <param name="focus">Нужно ли выставлять фокус на это поле после установки данных.</param>
        /// <param name="selectAll">Нужно ли выделить весь текст в этом поле.</param>
        void SetQty(long newQty, SizeUnits units, bool focus = true, bool selectAll = false);

        /// <summary>
        /// Нужно ли выделить фокус на поле с позицией ордера.
        /// </summary>
        bool IsQtyFocused { get; }

        /// <summary>
        /// Shows the outcome for an order; rejectMessage carries the reject text.
        /// </summary>
        void DisplayOrderStatus(string orderId, string rejectMessage);
    }


    /// <summary>
    /// Набор параметров для создания ордера.
    /// </summary>
    public interface IOrderParametersInfo
    {
        /// <summary>
        /// Ticker of the symbol for which order is created. For a single symbol it should always 
        /// correspond to the <see cref="LocalRiskSecDef.Ticker"/> of the <see cref="SecDefByKey"/> with the desired <see cref="SegmentId"/>.
        /// </summary>
        string Ticker { get; set; }

        /// <summary>
        /// Id of the segment for which order is created.
        /// </summary>
        Guid SegmentId { get; set; }
        /// <summary>
        /// Lot size in shares; it links Qty to LotQty and DisplayQty to LotDisplayQty.
        /// </summary>
        decimal LotSize { get; set; }

        /// <summary>
        /// Value of the minimum price step. For US it should be $0.01.
        /// </summary>
        /// <seealso cref="ContractMultiplier.SharePriceIncrement"/>
        decimal SharePriceIncrement { get; set; }

        /// <summary>
        /// Number of decimals in the price. For US it should be 2.
        /// </summary>
        /// <seealso cref="LocalRiskSecDef.PriceDecimals"/>
        int PriceDecimals { get; set; }

        /// <summary>
        /// Quantity in shares; LotQty is the same quantity counted in lots.
        /// </summary>
        long Qty { get; set; }
        decimal LotQty { get; set; }
        /// <summary>
        /// Visible part of the order, given in shares and, below, in lots.
        /// </summary>
        long DisplayQty { get; set; }
        decimal LotDisplayQty { get; set; }
        /// <summary>
        /// Limit price; ShareStopPrice is used by stop order types.
        /// </summary>
        decimal SharePrice { get; set; }
        decimal ShareStopPrice { get; set; }
        OrderType OrderType { get; set; }
        Side Side { get; set; }
        string Destination { get; set; }
        string Account { get; set; }

        /// <summary>
        /// Clones order parameters to pass them as new mutable instance.
        /// </summary>
        /// <returns>Cloned instance.</returns>
        IOrderParametersInfo Clone();

        /// <summary>
        /// Applies settings from provided instance to current instance.
        /// </summary>
        /// <param name="data">Order parameters where to get properties to apply from.</param>
        void Apply(IOrderParametersInfo data);
    }
}
