namespace SoltaVex.Citizens.Buildings
{
	/// <summary>
	/// Where Unity serializes these by index, add new categories at the end so saved values keep
	/// their meaning.
	/// </summary>
	public enum BuildingType
	{
		/// <summary> Units: Mithcelle, Zorak, Chest, Elisium </summary>
		Extraction,

		/// <summary> Units: Sven, Anvil, Rodge, Aldric, Peasant Army Quarter </summary>
		FarmsAndLivestock,

		/// <summary> Units: Greta, Butcher, Fishery </summary>
		FoodProduction,

		/// <summary> Units: Blacksmith, Beorn, Redmund, Bragen, Tannery, Kitchen, Tailor, Bake House </summary>
		Processing,

		/// <summary> Units: Lumberjack, Labrundhal, Glodur </summary>
		Industry,

		/// <summary> Units: Town hall, Carpenter, Talia </summary>
		Civic,

		/// <summary> Units: Wall, Ash, Tes Latrines </summary>
		Land
	}
}
