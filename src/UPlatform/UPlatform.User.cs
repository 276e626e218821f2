/*
 * Plain data object for a user record, with its timestamps held as unsigned integers.
 */
namespace UPlatform
{
public class User {
	public uint created_on;
	public string email;
	public bool emailVerified;
	public string id;
	public bool maintenance;
	public uint updated_on;
	public string username;

	public User ()
	{
	}
}
}
