using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// An update-queue item that logs its runs and may act on the queue during its own update.
    /// </summary>
    class Item : IUpdatable
    {
        public string m_name;
        public List<string> m_log;
        public Action m_onUpdate;

        public IUpdatable prev { get; set; }
        public IUpdatable next { get; set; }

        public void DoUpdate()
        {
            m_log.Add(m_name);
            Action onUpdate = m_onUpdate;
            m_onUpdate = null;
            if (onUpdate != null)
            {
                onUpdate();
            }
        }
    }

    static void Run(int iFrames)
    {
        for (int i = 0; i < iFrames; ++i)
        {
            EngineHost.Step(0.02f);
        }
    }

    [Fact]
    public void UpdateQueueRunsEachItemOnceInOrderWhileItemsMoveThemselves()
    {
        EngineHost.Reset();
        // The queue is named in each call, so a queue another test left behind plays no part.
        IUpdateQueue queue = new GameObject("UpdateQueue").AddComponent<UpdateQueue>();
        var log = new List<string>();
        var items = new Dictionary<string, Item>();
        foreach (var strName in new[] { "A", "B", "C", "D", "E" })
        {
            items[strName] = new Item() { m_name = strName, m_log = log };
            UpdateQueue.AddToUpdateQueue(queue, items[strName]);
        }
        Func<string> frame = () => { log.Clear(); Run(1); return string.Join("", log); };

        Assert.Equal("ABCDE", frame());
        // Removed during its own update: the head, then one in the middle.
        items["A"].m_onUpdate = () => UpdateQueue.RemoveFromUpdateQueue(queue, items["A"]);
        items["C"].m_onUpdate = () => UpdateQueue.RemoveFromUpdateQueue(queue, items["C"]);
        Assert.Equal("ABCDE", frame());
        Assert.Equal("BDE", frame());
        Assert.False(UpdateQueue.IsUpdating(items["C"]));
        // Moved during its own update: backwards to the front, then forwards past the next one.
        items["D"].m_onUpdate = () => UpdateQueue.InsertToUpdateQueue(queue, items["D"], items["B"]);
        Assert.Equal("BDE", frame());
        Assert.Equal("DBE", frame());
        UpdateQueue.AddToUpdateQueue(queue, items["A"]);
        items["B"].m_onUpdate = () => UpdateQueue.InsertToUpdateQueue(queue, items["B"], items["A"]);
        Assert.Equal("DBEA", frame());
        Assert.Equal("DEBA", frame());
        // A new item inserted ahead during an update runs in the same frame, once.
        items["E"].m_onUpdate = () => UpdateQueue.InsertToUpdateQueue(queue, items["C"], items["A"]);
        Assert.Equal("DEBCA", frame());
        Assert.Equal("DEBCA", frame());
    }

    [Fact]
    public void RaycastThatWouldHitOnlyAnIgnoredObjectMisses()
    {
        EngineHost.Reset();
        var wall = new GameObject("wall");
        wall.AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0, 0, 5);
        var child = new GameObject("child");
        child.transform.SetParent(wall.transform, false);
        child.layer = 8;
        RaycastHit hit;

        Assert.True(Raycast.Cast(Vector3.zero, new Vector3(0, 0, 10), out hit, new Transform[0]));
        Assert.False(Raycast.Cast(Vector3.zero, new Vector3(0, 0, 10), out hit, wall.transform));
        // Layers are back afterwards, children too.
        Assert.Equal(0, wall.layer);
        Assert.Equal(8, child.layer);
        Assert.True(Raycast.Cast(Vector3.zero, new Vector3(0, 0, 10), out hit, new Transform[0]));
    }
}
