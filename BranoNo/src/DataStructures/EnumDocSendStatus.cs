namespace BranoNo.DataStructures
{
    /// <summary>
    /// Values are fixed numbers so stored or sent states keep their meaning.
    /// </summary>
    public enum EnumDocSendStatus
    {
        /// <summary>
        /// Nie wysłany
        /// </summary>
        NoSend = 0,
        /// <summary>
        /// Wysłany
        /// </summary>
        Sended = 1,
        // Nie wysłany ze względu na błąd
        ErrorSend = 2

    }
}
