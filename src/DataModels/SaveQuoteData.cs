namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// Kept ladder state between quotes: whether the row colouring starts on an even row.
    /// </summary>
    public class SaveQuoteData
    {
        public bool IsEvenRow { get; set; }

        /// <summary>
        /// Forgets the kept state, for a new symbol.
        /// </summary>
        public void Clear()
        {
            IsEvenRow = false;
        }
    }
}
