/*
 * Eight furniture interaction kinds numbered 0 to 7, with None as zero.
 */
namespace CatCafe.Enums {
	public enum FurnitureInteractionType
	{
		None,
		CatScratch,
		Sleeping,
		CustomerSit,
		CustomerSit_Short,
		CustomerSit_Tall,
		CatSleep_Backing,
		CatInteract
	}
}
