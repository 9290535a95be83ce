/*
 * Builds the example scene and runs the sample session script session.txt from the output folder
 * through Session. It then checks that each expected line appears in the captured log in the
 * listed order.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The start: the README's sample session through the example's scene and host loop.</summary>
public class ExampleTests : GameTest
{
    [Fact]
    public void SampleSessionLaunchesSetsPlaysPassesAndLoses()
    {
        SceneBuilder.Build();
        using (StreamReader session = new StreamReader(Path.Combine(AppContext.BaseDirectory, "session.txt")))
            new Session().Run(session);
        string[] story = {
            "show MenuLogo: active=True", "ShowPopup: PopupSettings", "show IconMusic: active=True sprite=MusicOff",
            "PopupWillClose: PopupSettings", "StartNewGame", "level_started {level_id=1}", "fill=0.333", "fill=0.667",
            "PassLevel", "show MenuPass: active=True", "gemsCount: 41", "show BtnShop: active=True text=\"41\"",
            "level_started {level_id=4}", "show LblBall: active=True text=\"0\"", "ShowPopup: PopupContinue",
            "continue_rejected", "level_failed {level_id=4}", "show MenuLose: active=True", "gemsCount: 61",
        };
        // Each search starts from the last match, so the lines must appear in this order, though
        // any other log lines may come between them.
        int at = 0;
        foreach (string line in story) {
            at = log.IndexOf(line, at, StringComparison.Ordinal);
            Assert.True(at >= 0, "missing, in order: " + line);
        }
    }
}
