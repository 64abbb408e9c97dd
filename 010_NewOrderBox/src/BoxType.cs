namespace NewOrderBox
{
    /// <summary>
    /// The ticket's mode, passed as the type argument of OrderBox and SetData (m_type): a new
    /// order, closing a position, or a covered-position order.
    /// </summary>
    public enum BoxType
    {
        NewOrder = 0,
        ClosePosition = 1,
        CoverOrder = 2,
    }
}
