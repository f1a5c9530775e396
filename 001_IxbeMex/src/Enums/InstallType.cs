namespace IxbeMex.Enums
{
	/// <summary>
	/// Enum n?zu?c? se ?asov? zp?soby instalace lokalizace
	/// </summary>
	public enum InstallType
	{
		/// <summary>
		/// Lokalizace bude patchov?na
		/// </summary>
		patch=0,

		/// <summary>
		/// Lokalizace bude vlo?ena jako nov? soubor
		/// </summary>
		insert=1,

		/// <summary>
		/// Lokalizace bude pozve vlo?ena, jako nov? soubor, a n?sledn? patchov?na
		/// </summary>
		patch_insert=2,

		/// <summary>
		/// Specialni akce
		/// </summary>
		special=3,

		/// <summary>
		/// Zm?nit origin?? soubor
		/// </summary>
		replace=4,

		/// <summary>
		/// Nezn?my typ
		/// </summary>
		unknown=5
	}
}
