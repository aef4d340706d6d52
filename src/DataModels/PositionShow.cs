namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// A position kept per account and symbol (the view's positionData/positionbyAccount, which
    /// nothing fills).
    /// </summary>
    public class PositionShow
    {
    }
}
