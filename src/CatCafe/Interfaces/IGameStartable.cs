/*
 * Implementers receive a single parameterless GameStarted call.
 */
namespace CatCafe.Interfaces
{
    public interface IGameStartable
    {
        void GameStarted();
    }
}
