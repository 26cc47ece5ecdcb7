namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    /// <summary>
    /// Элементы ввода ордера, на которые можно устанавливать фокус.
    /// </summary>
    public enum OrderFormElement
    {
        /// <summary>
        /// Тип ордера.
        /// </summary>
        TypeField,

        /// <summary>
        /// Сторона.
        /// </summary>
        SideField,

        /// <summary>
        /// Поле для ввода размера ордера.
        /// </summary>
        QtyField,

        /// <summary>
        /// Поле для ввода видимого размера ордера.
        /// </summary>
        DisplayQtyField,

        /// <summary>
        /// Поле для ввода размера ордера в лотах.
        /// </summary>
        LotsQtyField,

        /// <summary>
        /// Поле для ввода видимого размера ордера в лотах.
        /// </summary>
        DisplayLotsQtyField,

        /// <summary>
        /// Поле для ввода лимитной цены для ордера.
        /// </summary>
        LimitPriceField,

        /// <summary>
        /// Поле для ввода стопорной цены для ордера.
        /// </summary>
        StopPriceField,

        /// <summary>
        /// Кнопка для отправки ордера.
        /// </summary>
        SendButton,

        /// <summary>
        /// Кнопка для сброса введенных параметров ордера.
        /// </summary>
        CancelButton
    }
}
