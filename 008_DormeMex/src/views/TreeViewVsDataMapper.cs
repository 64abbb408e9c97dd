namespace DormeMex.views
{
	/// <summary>
	/// Summary description for TreeViewVsDataMapper.
	/// </summary>
	public class TreeViewVsDataMapper
	{
		/// <summary>
		/// Tree node ids equal strategy ids, so this mapping is the identity.
		/// </summary>
		public int StrategyNodeIdByStrategyId( int strategyId )
		{
			return strategyId;
		}

	}
}
