/*
 * Generic server user-game record; the field @public, escaped because public is a keyword, holds
 * the game-specific data.
 */
namespace UPlatform
{
	public class UserGame<TPublicData>
	{
		public uint created_on;
		public uint id;
		public bool maintenance;
		public TPublicData @public;
		public bool reset;	
		public string sponsor_parent_id;
		public uint updated_on;		
		public bool gdpr_acceptance;
	}

}
