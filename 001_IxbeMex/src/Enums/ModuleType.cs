namespace IxbeMex.Enums
{
	/// <summary>
	/// n?zv? jednotliv?ch modul? a threadu
	/// </summary>
	public enum ModuleType
	{
		/// <summary>
		/// Values start at zero, so the default is MainThread.
		/// </summary>
		MainThread=0,  // hlavni vlakno
		HtmlEditor=1,  // editor HTML
		TaskEditor=2,  // editor ukolu
		Patcher=3,     // patcher lokalizace

	}
}
