// Stand-in for Zenject 5's Factory<T>: Create() builds a new T the way BindFactory bound it (FromNew or FromComponentInNewPrefab).
using System;

namespace Zenject
{
    internal interface IFactorySetup
    {
        void Setup(Func<object> create);
    }

    public class Factory<TValue> : IFactorySetup
    {
        Func<object> _create;

        void IFactorySetup.Setup(Func<object> create)
        {
            _create = create;
        }

        public virtual TValue Create()
        {
            if (_create == null)
            {
                throw new ZenjectException("The factory '" + GetType() + "' was not made by a container (BindFactory)");
            }
            return (TValue)_create();
        }
    }
}
