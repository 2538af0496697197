/*
 * A base service contract plus one update contract per phase, each given the elapsed time in
 * seconds.
 */
namespace DradeLio
{
    public interface IService
    {
        void Initialize();
    }

    public interface IUpdatable
    {
        void Update(float dt);
    }

    public interface ILateUpdatable
    {
        void LateUpdate(float dt);
    }

    public interface IFixedUpdatable
    {
        void FixedUpdate(float dt);
    }

    public interface IIntervalUpdatable
    {
        void IntervalUpdate(float dt);
    }
}
