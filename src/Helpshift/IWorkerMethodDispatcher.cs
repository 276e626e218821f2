/*
 * Dispatches a call named by identifier and api strings, passing an object array of arguments.
 */
namespace Helpshift
{	
	public interface IWorkerMethodDispatcher
	{
		void resolveAndCallApi(string methodIdentifier, string api, object[] args);
	}
}
