namespace Jalvivex.ClientTerminal.Part.SendOrderControl
{
    /// <summary>
    /// Тип сообщения при создании ордера.
    /// </summary>
    public enum SendOrderMessageLevel
    {
        /// <summary>
        /// Сообщение об ошибки при создании ордера.
        /// </summary>
        Error,

        /// <summary>
        /// Сообщение о создании обновления ордера.
        /// </summary>
        OrderUpdate
    }
}
