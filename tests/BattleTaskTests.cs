using System;
using Cores;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BattleTaskTests
{
    [Fact]
    public void DelayAndWaitUntilEndOnTheFrameLoop()
    {
        PlayerLoop.Install();
        BattleTask.Start();
        var delay = BattleTask.Delay(0.5f);
        var flag = false;
        var wait = BattleTask.WaitUntil(() => flag);
        PlayerLoop.Frames(29);
        Assert.Equal(UniTaskStatus.Pending, delay.Status);
        PlayerLoop.Frames(1);
        Assert.Equal(UniTaskStatus.Succeeded, delay.Status);
        Assert.Equal(UniTaskStatus.Pending, wait.Status);
        flag = true;
        PlayerLoop.Frame();
        Assert.Equal(UniTaskStatus.Succeeded, wait.Status);
    }

    [Fact]
    public void EndCancelsPendingWaitsAndStartGivesAFreshToken()
    {
        PlayerLoop.Install();
        BattleTask.Start();
        var delay = BattleTask.Delay(5);
        BattleTask.End();
        PlayerLoop.Frame();
        Assert.Equal(UniTaskStatus.Canceled, delay.Status);
        Assert.Throws<OperationCanceledException>(() => delay.GetAwaiter().GetResult());
        BattleTask.Start();
        var fresh = BattleTask.Yield();
        PlayerLoop.Frame();
        Assert.Equal(UniTaskStatus.Succeeded, fresh.Status);
    }
}
