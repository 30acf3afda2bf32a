namespace ZomDataTypes
{
    /// <summary>
    /// Defines a computer message.
    /// </summary>
    public class ComputerMessage
    {
        #region Fields

        // The message.
        public string MessageString;

        #endregion
    }
}
