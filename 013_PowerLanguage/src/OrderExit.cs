/*
 * Describes what an exit order closes: all entries, the total position, or one entry given by its
 * ID.
 */
namespace PowerLanguage
{
	public class OrderExit
	{
		/// <summary>
		/// All and Total are shared singletons, so FromAll and Total return the same object each
		/// time, while FromEntry allocates a new one per call.
		/// </summary>
		private static readonly OrderExit s_all = new OrderExit(EExitType.All);
		private static readonly OrderExit s_total = new OrderExit(EExitType.Total);

		public bool IsTotal
		{
			get
			{
				return EExitType.Total == ExitType;
			}
		}

		public enum EExitType
		{
			All,
			Total,
			FromOne,
		}

		public EExitType ExitType
		{
			get;
			private set;
		}

		public int EntryID
		{
			get;
			private set;
		}
		
		private OrderExit(EExitType type)
		{
			ExitType = type;
			// -1 means no single entry is targeted.
			EntryID = -1;
		}

		private OrderExit(IOrderObject _entry)
			: this(EExitType.FromOne)
		{
			EntryID = _entry.ID;
		}

		public static OrderExit FromAll
		{
			get { return s_all; }
		}

		public static OrderExit Total
		{
			get { return s_total; }
		}
		
		public static OrderExit FromEntry(IOrderObject entry)
		{
			return new OrderExit(entry);
		}
	}
}
