// DialogboxManager's queue: unique messages once, freezer messages waiting for a click, the log's bound.
using System.Linq;
using Xunit;
using static TestGame;

public class DialogRulesTests
{
    const string Resource = "_ resources point.\ndata..: automatically recharges energy stack while standing still...";
    const string Collecting = "_ collecting energy";

    [Fact]
    public void AFreezerMessageHoldsTheQueueUntilClickedAndAUniqueOneComesOnce()
    {
        NewGame(Levels(("level_00A", @"
map
b0 b0 b0
b0 b0 b0
b0 b0 b0
end
spawn 1 0
item res ressource 1 1
")));
        // 104 (a freezer, unique) opens the box and pauses; 300 and 307 (plain) wait behind it
        Walk(1, 1);
        Do("wait 2");
        Assert.True(Dm.messageBoxIsOn);
        Assert.True(Gm.gameIsPaused);
        Assert.Equal(Resource, Dm.messageStack[0].message);
        Assert.Equal(3, Dm.messageStack.Count);
        Assert.DoesNotContain(Collecting, Dm.currentLogs);

        Do("key space");
        Assert.False(Dm.messageBoxIsOn);
        Assert.False(Gm.gameIsPaused);
        Assert.Empty(Dm.messageStack);
        Assert.Equal(new[] { Resource, Collecting, "_ <color=#50E3C2FF>energy full</color>" }, Dm.currentLogs.TakeLast(3));

        // off and on again (once the box has faded): the plain messages again, the unique one not
        Do("wait 0.4");
        Walk(1, 0);
        Walk(1, 1);
        Assert.False(Dm.messageBoxIsOn);
        Assert.Equal(2, Dm.currentLogs.Count(m => m == Collecting));
        Assert.Single(Dm.currentLogs, m => m == Resource);
    }

    [Fact]
    public void TheLogKeepsTheLatestHundredMessages()
    {
        NewGame();
        Assert.Equal("... connection", Dm.currentLogs[0]);
        Dm.AddMessageStack(Enumerable.Repeat(new[] { "300", "302", "306" }, 40).SelectMany(x => x).ToArray());
        Assert.Equal(100, Dm.currentLogs.Count);
        Assert.DoesNotContain("... connection", Dm.currentLogs);
        Assert.Equal("_ <color=#FF2E5FFF>you lost a companion</color>", Dm.currentLogs.Last());
        Assert.StartsWith("._ <color=#FF2E5FFF>you lost a companion</color> /.\n", ((UnityEngine.UI.Text)B.Get(Dm, "logsboxText")).text);
    }
}
