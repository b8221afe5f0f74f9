/*
 * Launches the preload scene and checks, two seconds later, the social sign-in, the MainMenu route
 * with its two buttons, and the Theme music.
 */
using UnityEngine;
using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void LaunchSignsInAndShowsTheMainMenuWithMusic()
    {
        Launch();
        string look = Play("wait 2", "look");

        Assert.True(StageManager.SharedInstance.isSocialLoggedIn);
        Assert.Contains("route: MainMenu", look);
        Assert.Contains("buttons: Play, Settings", look);
        Assert.Contains("sounds: Theme", look);
    }
}
