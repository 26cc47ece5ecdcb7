namespace Jalvivex.Common.Transport.Tcp.Messages
{
    /// <summary>
    /// Image file format carried in messages.
    /// </summary>
    public enum ImageFormat
    {
        /// <summary>
        /// .jpg
        /// </summary>
        Jpg,
        /// <summary>
        /// .png
        /// </summary>
        Png
    }
}
