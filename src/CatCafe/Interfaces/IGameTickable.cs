/*
 * Implementers expose a single parameterless Tick method.
 */
namespace CatCafe.Interfaces
{
    public interface IGameTickable
    {
        void Tick();
    }
}
