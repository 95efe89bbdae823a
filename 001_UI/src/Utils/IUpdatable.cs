namespace Utils
{
    /// <summary>
    /// An item run each frame by UpdateQueue; prev and next are the queue's links and are set only
    /// by the queue.
    /// </summary>
    public interface IUpdatable
    {
        IUpdatable prev { get; set; }
        IUpdatable next { get; set; }
        void DoUpdate();
    }

    /// <summary>
    /// A circular list of IUpdatable: head is run first, current is the item being run.
    /// </summary>
    public interface IUpdateQueue
    {
        IUpdatable head { get; set; }
        IUpdatable current { get; set; }
    }

    public interface ILateUpdatable
    {
        ILateUpdatable prev { get; set; }
        ILateUpdatable next { get; set; }
        void DoLateUpdate();
    }

    public interface ILateUpdateQueue
    {
        ILateUpdatable head { get; set; }
        ILateUpdatable current { get; set; }
    }

    public interface IFixedUpdatable
    {
        IFixedUpdatable prev { get; set; }
        IFixedUpdatable next { get; set; }
        void DoFixedUpdate();
    }

    public interface IFixedUpdateQueue
    {
        IFixedUpdatable head { get; set; }
        IFixedUpdatable current { get; set; }
    }
}
