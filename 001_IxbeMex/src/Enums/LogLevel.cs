namespace IxbeMex.Enums
{
	/// <summary>
	/// Enum n?zv? ?rovn? z?znamu chyb.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Ladic? informace
		/// </summary>
		DEBUG = 0,

		/// <summary>
		/// Ozna?uje chybu
		/// </summary>
		ERROR = 1,

		/// <summary>
		/// Varov?n?
		/// </summary>
		WARNING = 2,

		/// <summary>
		/// Informa?n? z?znam
		/// </summary>
		INFO = 3,

		/// <summary>
		/// Kriticka chyba
		/// </summary>
		CRITICAL = 4,
	}
}
