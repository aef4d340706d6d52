namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// An account's margin (the view's dic__marginData, which nothing fills).
    /// </summary>
    public class MarginData
    {
    }
}
