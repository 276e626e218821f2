/*
 * An empty class with only a parameterless constructor, holding no state and doing nothing.
 */
namespace CatCafe.Managers
{
	public class oldDeliveryManager
	{
		public oldDeliveryManager ()
		{
		}
	}
}
