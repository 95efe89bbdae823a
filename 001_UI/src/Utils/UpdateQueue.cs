/*
 * Runs registered objects' DoUpdate, DoLateUpdate and DoFixedUpdate calls from one persistent
 * object, in an order callers control. Each of the three queues is an intrusive circular doubly
 * linked list: items carry their own prev and next, and the queue keeps only head and current.
 * Items may add, move or remove themselves or others during a pass, and the mutating methods
 * adjust current so the walk continues at the right successor. The static overloads without a
 * queue use the single instance created by Require. The three regions repeat the same code for
 * each list.
 */
using UnityEngine;
using System;

namespace Utils
{
    public class UpdateQueue : MonoBehaviour, IUpdateQueue, ILateUpdateQueue, IFixedUpdateQueue
    {
        /// <summary>
        /// Set by the first instance's Awake and cleared by its OnDestroy. Every overload without a
        /// queue goes through it, so an instance must exist first.
        /// </summary>
        private static UpdateQueue _instance;
        /// <summary>
        /// Counts Require calls minus Release calls; a new object is created only on a Require made
        /// while the count is zero and no instance is alive.
        /// </summary>
        private static int _requireCount;
        /// <summary>
        /// The running item after it moved itself: moved forward, the same walk meets it again and
        /// passes it by. Cleared when a walk starts.
        /// </summary>
        private static IUpdatable _movedUpdatable;

        public UpdateQueue()
        {
        }

        /// <summary>
        /// AddComponent runs Awake immediately, and Awake stores the new component in _instance.
        /// </summary>
        public static void Require()
        {
            if ((_requireCount == 0) && (_instance == null))
            {
                GameObject controlGo = new GameObject("UpdateQueue");
                controlGo.AddComponent<UpdateQueue>();
            }
            ++_requireCount;
        }

        /// <summary>
        /// Lowers the count that Require raised.
        /// </summary>
        public static void Release()
        {
            --_requireCount;
            if ((_requireCount == 0) && (_instance != null))
            {
            }
        }

        #region IUpdateQueue
        /// <summary>
        /// A linked item never has a null prev, since a lone item links to itself, and every
        /// removal path nulls both links.
        /// </summary>
        public static bool IsUpdating(IUpdatable updatable)
        {
            return updatable.prev != null;
        }

        /// <summary>
        /// Calls the head first, then follows next links until the walk wraps back to the queue's
        /// head, which is re-read on every step. After each call, queue.current shows what the call
        /// did to the list. If it is unchanged, the walk advances. If it names another item, the
        /// running one was removed or moved and that item, its former successor, runs next. If it
        /// is null, the queue was emptied.
        /// </summary>
        public static void Update(IUpdateQueue queue)
        {
            // Cleared on each pass so an item moved during an earlier pass is not skipped in this
            // one.
            _movedUpdatable = null;
            var head = queue.head;
            if (head != null)
            {
                while (true)
                {
                    // Phase one: while the front item removes or moves itself, the loop repeats
                    // with whatever current now names, so the new front runs before the main walk
                    // starts.
                    queue.current = head;
                    try
                    {
                        head.DoUpdate();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    var current = queue.current;
                    if (current == head)
                    {
                        var next = head.next;
                        if (next != head)
                        {
                            queue.current = next;
                            do
                            {
                                // Skips an item that moved itself from current to a later place
                                // during this pass, so it is not called a second time.
                                if (next != _movedUpdatable)
                                try
                                {
                                    next.DoUpdate();
                                }
                                catch (Exception e)
                                {
                                    Debug.LogException(e);
                                }
                                current = queue.current;
                                // Example with A, B, C: B removes itself during its call, so
                                // current becomes C. The else branch takes C without advancing
                                // again, and C runs. C.next is then A, the head, so the walk
                                // stops.
                                if (current == next)
                                {
                                    next = next.next;
                                    queue.current = next;
                                }
                                else
                                {
                                    // After a clear, current is null, so next becomes null too;
                                    // with queue.head also null, the loop condition ends the walk.
                                    next = current;
                                }
                            }
                            while (next != queue.head);
                        }
                        return;
                    }
                    else if (current == null)
                    {
                        // A null current means the only item removed itself, or the queue was
                        // cleared, during the first call.
                        return;
                    }
                    head = current;
                }
            }
        }

        /// <summary>
        /// Forwards to the single instance; before Require, or after that instance is destroyed,
        /// the queue passed on is null.
        /// </summary>
        public static void AddToUpdateQueue(IUpdatable updatable)
        {
            AddToUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Appends before the head, which makes the item the tail. An item whose prev is already
        /// set is left where it is, so adding it twice changes nothing.
        /// </summary>
        public static void AddToUpdateQueue(IUpdateQueue queue, IUpdatable updatable)
        {
            if (updatable.prev == null)
            {
                var head = queue.head;
                if (head != null)
                {
                    // Example: with A alone (A.prev = A.next = A), adding B links A to B and B
                    // back to A, giving the ring A, B.
                    var tail = head.prev;
                    tail.next = updatable;
                    head.prev = updatable;
                    updatable.next = head;
                    updatable.prev = tail;
                }
                else
                {
                    updatable.next = updatable;
                    updatable.prev = updatable;
                    queue.head = updatable;
                }
            }
        }

        public static void InsertToUpdateQueue(IUpdatable updatable, IUpdatable beforeUpdatable)
        {
            InsertToUpdateQueue(_instance, updatable, beforeUpdatable);
        }

        /// <summary>
        /// Places updatable just before beforeUpdatable, unlinking it first if it is already in the
        /// list. beforeUpdatable must be linked, because its prev is written through. Inserting
        /// before the head makes the item the new head, so it runs first on the next pass.
        /// </summary>
        public static void InsertToUpdateQueue(IUpdateQueue queue, IUpdatable updatable, IUpdatable beforeUpdatable)
        {
            var head = queue.head;
            var prev = updatable.prev;
            if (prev != null)
            {
                // An item that is already the head is never moved, and one already directly before
                // the target stays where it is.
                if (updatable == head)
                {
                    return;
                }
                else
                {
                    var next = updatable.next;
                    if (next == beforeUpdatable)
                    {
                        return;
                    }
                    else
                    {
                        // If the running item moves itself, the walk carries on from its old
                        // successor instead of following it, and _movedUpdatable lets the walk
                        // skip it when it meets it again.
                        if (updatable == queue.current)
                        {
                            queue.current = next;
                            _movedUpdatable = updatable;
                        }
                    }
                    prev.next = next;
                    next.prev = prev;
                }
            }
            // Example: A, B, C, moving C before A. C is unlinked, leaving A, B; it is then linked
            // between B and A, and since A was the head, C becomes head, giving C, A, B.
            var beforePrev = beforeUpdatable.prev;
            beforePrev.next = updatable;
            beforeUpdatable.prev = updatable;
            updatable.next = beforeUpdatable;
            updatable.prev = beforePrev;
            if (head == beforeUpdatable)
            {
                queue.head = updatable;
            }
        }

        public static void RemoveFromUpdateQueue(IUpdatable updatable)
        {
            RemoveFromUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Unlinks the item and nulls its links, so IsUpdating reports false and the item can be
        /// added again; an item not in a list is ignored. head and current step to the successor,
        /// so a running walk neither skips nor repeats an item.
        /// </summary>
        public static void RemoveFromUpdateQueue(IUpdateQueue queue, IUpdatable updatable)
        {
            var prev = updatable.prev;
            if (prev != null)
            {
                // A lone item links to itself; removing it empties the queue, and the null current
                // ends a running walk.
                if (prev == updatable)
                {
                    queue.head = null;
                    queue.current = null;
                }
                else
                {
                    var next = updatable.next;
                    prev.next = next;
                    next.prev = prev;
                    if (queue.head == updatable)
                    {
                        queue.head = next;
                    }
                    if (queue.current == updatable)
                    {
                        queue.current = next;
                    }
                }
                updatable.next = null;
                updatable.prev = null;
            }
        }

        public static void ClearUpdateQueue()
        {
            ClearUpdateQueue(_instance);
        }

        /// <summary>
        /// Breaks the ring from head.next round to the head, nulling every item's links so each one
        /// reads as not queued. current is cleared first, which stops a walk in progress.
        /// </summary>
        public static void ClearUpdateQueue(IUpdateQueue queue)
        {
            queue.current = null;
            var head = queue.head;
            if (head != null)
            {
                queue.head = null;
                var next = head.next;
                head.prev = null;
                head.next = null;
                while (next != head)
                {
                    next.prev = null;
                    var obj = next.next;
                    next.next = null;
                    next = obj;
                }
            }
        }

        /// <summary>
        /// The explicit implementations keep each list's head and current off the public surface.
        /// Each interface has its own pair, so the three lists are independent.
        /// </summary>
        IUpdatable IUpdateQueue.head { get; set; }

        IUpdatable IUpdateQueue.current { get; set; }

        /// <summary>
        /// Unity's per-frame callback drives the static walk over this instance's list.
        /// </summary>
        private void Update()
        {
            Update(this);
        }
        #endregion

        #region ILateUpdateQueue
        public static bool IsLateUpdating(ILateUpdatable updatable)
        {
            return updatable.prev != null;
        }

        /// <summary>
        /// Same walk as Update. This variant keeps no record like _movedUpdatable, so an item that
        /// moves itself later in the list during its call is reached and called again in the same
        /// pass.
        /// </summary>
        public static void LateUpdate(ILateUpdateQueue queue)
        {
            var head = queue.head;
            if (head != null)
            {
                while (true)
                {
                    queue.current = head;
                    try
                    {
                        head.DoLateUpdate();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    var current = queue.current;
                    if (current == head)
                    {
                        var next = head.next;
                        if (next != head)
                        {
                            queue.current = next;
                            do
                            {
                                try
                                {
                                    next.DoLateUpdate();
                                }
                                catch (Exception e)
                                {
                                    Debug.LogException(e);
                                }
                                current = queue.current;
                                if (current == next)
                                {
                                    next = next.next;
                                    queue.current = next;
                                }
                                else
                                {
                                    next = current;
                                }
                            }
                            while (next != queue.head);
                        }
                        return;
                    }
                    else if (current == null)
                    {
                        return;
                    }
                    head = current;
                }
            }
        }

        public static void AddToLateUpdateQueue(ILateUpdatable updatable)
        {
            AddToLateUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Same tail append as AddToUpdateQueue, applied to the late-update list.
        /// </summary>
        public static void AddToLateUpdateQueue(ILateUpdateQueue queue, ILateUpdatable updatable)
        {
            if (updatable.prev == null)
            {
                var head = queue.head;
                if (head != null)
                {
                    var tail = head.prev;
                    tail.next = updatable;
                    head.prev = updatable;
                    updatable.next = head;
                    updatable.prev = tail;
                }
                else
                {
                    updatable.next = updatable;
                    updatable.prev = updatable;
                    queue.head = updatable;
                }
            }
        }

        public static void InsertToLateUpdateQueue(ILateUpdatable updatable, ILateUpdatable beforeUpdatable)
        {
            InsertToLateUpdateQueue(_instance, updatable, beforeUpdatable);
        }

        public static void InsertToLateUpdateQueue(ILateUpdateQueue queue, ILateUpdatable updatable, ILateUpdatable beforeUpdatable)
        {
            var head = queue.head;
            var prev = updatable.prev;
            if (prev != null)
            {
                if (updatable == head)
                {
                    return;
                }
                else
                {
                    var next = updatable.next;
                    if (next == beforeUpdatable)
                    {
                        return;
                    }
                    else
                    {
                        // Only current is moved on here; nothing is recorded for skipping, unlike
                        // InsertToUpdateQueue.
                        if (updatable == queue.current)
                        {
                            queue.current = next;
                        }
                    }
                    prev.next = next;
                    next.prev = prev;
                }
            }
            var beforePrev = beforeUpdatable.prev;
            beforePrev.next = updatable;
            beforeUpdatable.prev = updatable;
            updatable.next = beforeUpdatable;
            updatable.prev = beforePrev;
            if (head == beforeUpdatable)
            {
                queue.head = updatable;
            }
        }

        public static void RemoveFromLateUpdateQueue(ILateUpdatable updatable)
        {
            RemoveFromLateUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Same unlink as RemoveFromUpdateQueue, so a late-update walk also resumes at the
        /// successor.
        /// </summary>
        public static void RemoveFromLateUpdateQueue(ILateUpdateQueue queue, ILateUpdatable updatable)
        {
            var prev = updatable.prev;
            if (prev != null)
            {
                if (prev == updatable)
                {
                    queue.head = null;
                    queue.current = null;
                }
                else
                {
                    var next = updatable.next;
                    prev.next = next;
                    next.prev = prev;
                    if (queue.head == updatable)
                    {
                        queue.head = next;
                    }
                    if (queue.current == updatable)
                    {
                        queue.current = next;
                    }
                }
                updatable.next = null;
                updatable.prev = null;
            }
        }

        public static void ClearLateUpdateQueue()
        {
            ClearLateUpdateQueue(_instance);
        }

        public static void ClearLateUpdateQueue(ILateUpdateQueue queue)
        {
            queue.current = null;
            var head = queue.head;
            if (head != null)
            {
                queue.head = null;
                var next = head.next;
                head.prev = null;
                head.next = null;
                while (next != head)
                {
                    next.prev = null;
                    var obj = next.next;
                    next.next = null;
                    next = obj;
                }
            }
        }

        ILateUpdatable ILateUpdateQueue.head { get; set; }

        ILateUpdatable ILateUpdateQueue.current { get; set; }

        private void LateUpdate()
        {
            LateUpdate(this);
        }
        #endregion

        #region IFixedUpdateQueue
        public static bool IsFixedUpdating(IFixedUpdatable updatable)
        {
            return updatable.prev != null;
        }

        /// <summary>
        /// Driven by Unity's FixedUpdate, which can run several times or not at all per rendered
        /// frame. It uses the same walk as LateUpdate and likewise keeps no moved-item record.
        /// </summary>
        public static void FixedUpdate(IFixedUpdateQueue queue)
        {
            var head = queue.head;
            if (head != null)
            {
                while (true)
                {
                    queue.current = head;
                    try
                    {
                        head.DoFixedUpdate();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    var current = queue.current;
                    if (current == head)
                    {
                        var next = head.next;
                        if (next != head)
                        {
                            queue.current = next;
                            do
                            {
                                try
                                {
                                    next.DoFixedUpdate();
                                }
                                catch (Exception e)
                                {
                                    Debug.LogException(e);
                                }
                                current = queue.current;
                                if (current == next)
                                {
                                    next = next.next;
                                    queue.current = next;
                                }
                                else
                                {
                                    next = current;
                                }
                            }
                            while (next != queue.head);
                        }
                        return;
                    }
                    else if (current == null)
                    {
                        return;
                    }
                    head = current;
                }
            }
        }

        public static void AddToFixedUpdateQueue(IFixedUpdatable updatable)
        {
            AddToFixedUpdateQueue(_instance, updatable);
        }

        public static void AddToFixedUpdateQueue(IFixedUpdateQueue queue, IFixedUpdatable updatable)
        {
            if (updatable.prev == null)
            {
                var head = queue.head;
                if (head != null)
                {
                    var tail = head.prev;
                    tail.next = updatable;
                    head.prev = updatable;
                    updatable.next = head;
                    updatable.prev = tail;
                }
                else
                {
                    updatable.next = updatable;
                    updatable.prev = updatable;
                    queue.head = updatable;
                }
            }
        }

        public static void InsertToFixedUpdateQueue(IFixedUpdatable updatable, IFixedUpdatable beforeUpdatable)
        {
            InsertToFixedUpdateQueue(_instance, updatable, beforeUpdatable);
        }

        public static void InsertToFixedUpdateQueue(IFixedUpdateQueue queue, IFixedUpdatable updatable, IFixedUpdatable beforeUpdatable)
        {
            var head = queue.head;
            var prev = updatable.prev;
            if (prev != null)
            {
                if (updatable == head)
                {
                    return;
                }
                else
                {
                    var next = updatable.next;
                    if (next == beforeUpdatable)
                    {
                        return;
                    }
                    else
                    {
                        // As in the late-update list, no moved-item record is kept here.
                        if (updatable == queue.current)
                        {
                            queue.current = next;
                        }
                    }
                    prev.next = next;
                    next.prev = prev;
                }
            }
            var beforePrev = beforeUpdatable.prev;
            beforePrev.next = updatable;
            beforeUpdatable.prev = updatable;
            updatable.next = beforeUpdatable;
            updatable.prev = beforePrev;
            if (head == beforeUpdatable)
            {
                queue.head = updatable;
            }
        }

        public static void RemoveFromFixedUpdateQueue(IFixedUpdatable updatable)
        {
            RemoveFromFixedUpdateQueue(_instance, updatable);
        }

        /// <summary>
        /// Same unlink as the other two lists, applied to the fixed-update list.
        /// </summary>
        public static void RemoveFromFixedUpdateQueue(IFixedUpdateQueue queue, IFixedUpdatable updatable)
        {
            var prev = updatable.prev;
            if (prev != null)
            {
                if (prev == updatable)
                {
                    queue.head = null;
                    queue.current = null;
                }
                else
                {
                    var next = updatable.next;
                    prev.next = next;
                    next.prev = prev;
                    if (queue.head == updatable)
                    {
                        queue.head = next;
                    }
                    if (queue.current == updatable)
                    {
                        queue.current = next;
                    }
                }
                updatable.next = null;
                updatable.prev = null;
            }
        }

        public static void ClearFixedUpdateQueue()
        {
            ClearFixedUpdateQueue(_instance);
        }

        public static void ClearFixedUpdateQueue(IFixedUpdateQueue queue)
        {
            queue.current = null;
            var head = queue.head;
            if (head != null)
            {
                queue.head = null;
                var next = head.next;
                head.prev = null;
                head.next = null;
                while (next != head)
                {
                    next.prev = null;
                    var obj = next.next;
                    next.next = null;
                    next = obj;
                }
            }
        }

        IFixedUpdatable IFixedUpdateQueue.head { get; set; }

        IFixedUpdatable IFixedUpdateQueue.current { get; set; }

        private void FixedUpdate()
        {
            FixedUpdate(this);
        }
        #endregion

        /// <summary>
        /// A second instance destroys its own object, so only the first receives the static calls;
        /// the first also survives scene loads.
        /// </summary>
        private void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad(this);
            }
        }

        /// <summary>
        /// ReferenceEquals keeps a destroyed duplicate from clearing the live instance's slot.
        /// Clearing all three lists nulls every item's links, so the items can be added to a later
        /// instance.
        /// </summary>
        private void OnDestroy()
        {
            if (object.ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
            ClearUpdateQueue(this);
            ClearLateUpdateQueue(this);
            ClearFixedUpdateQueue(this);
        }
    }
}
