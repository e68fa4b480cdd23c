/*
 * Checks the on-screen console: Tab shows and hides it, it keeps the last 32 logged lines with
 * each one wrapped in a black colour tag, exceptions appear in it, and Backspace clears it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ConsoleTests : GameTest
{
    [Fact]
    public void LoggedLinesShowTabTogglesBackspaceClearsAndOnly32Stay()
    {
        Start();
        UIConsole console = Find<UIConsole>();
        Assert.False(console.PermanentConsole.gameObject.activeSelf);

        for (int i = 1; i <= 40; i++) Debug.Log("line " + i);
        Commands.Run("key Tab");
        Assert.True(console.PermanentConsole.gameObject.activeInHierarchy);
        string[] lines = console.PermanentConsole.text.TrimEnd('\n').Split('\n');
        Assert.Equal(32, lines.Length);
        Assert.Equal("<color=black>line 9</color>", lines.First());
        Assert.Equal("<color=black>line 40</color>", lines.Last());

        // Exceptions show whatever the level of the logs shown.
        Debug.LogException(new System.InvalidOperationException("boom"));
        // One engine step lets the logged exception reach the console text.
        Engine.Step();
        Assert.Contains("boom", console.PermanentConsole.text);

        Commands.Run("key Backspace");
        Assert.Equal("", console.PermanentConsole.text);

        Commands.Run("key Tab");
        Assert.False(console.PermanentConsole.gameObject.activeSelf);
    }
}
