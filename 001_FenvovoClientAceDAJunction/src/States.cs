namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// The direction of a connection; the names are stored in the configuration.
	/// </summary>
	internal enum Direction
	{
		NOTSET,
		READ,
		WRITE,
		READWRITE,
		NOTDEFINED
	}

	/// <summary>
	/// Result of validating a connection, ordered by severity; NOTDEFINED means no problem was found.
	/// </summary>
	internal enum ConnectionState
	{
		NOTDEFINED,
		TYPEMISMATCH,
		MISSINGELEMENT,
		INVALIDELEMENT
	}

	/// <summary>
	/// Result of validating a trigger, ordered by severity.
	/// </summary>
	internal enum TriggerState
	{
		VALID,
		MISSINGELEMENT,
		INVALIDELEMENT
	}

	/// <summary>
	/// A grid row whose header shows this tool tip.
	/// </summary>
	internal interface IRowHeaderTooltip
	{
		string RowHeaderToolTip { get; }
	}
}
