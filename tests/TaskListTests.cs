using Task;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TaskListTests
{
    [Fact]
    public void TheShippedDataAndTaskListLoad()
    {
        new GameObject("boot").AddComponent<zResourceManager>();
        Assert.True(zData.Load());
        zTaskMgr.instance.Init();
        Assert.Equal(TASK_STATE.INVALID, zTaskMgr.instance.GetTaskState(1));
    }
}
