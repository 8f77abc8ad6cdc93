/*
 * Opens the custom-detail view through app messages and checks spec buttons, value toggles, how
 * far the panel slides, which model parts show, their textures and the messages sent back to the
 * app. Open waits 1.5 seconds, sends customDetail:2,201, checks after one frame that the loading
 * indicator shows, then waits 3 seconds before any assert. Children are addressed by index with #n
 * in paths. Opening 201 already sends five specValChanged messages, so later asserts skip or index
 * past those five.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CustomTests
{
    /// <summary>
    /// Specs holds one button per spec and Values one value list per spec; the model's parts sit
    /// under Model.
    /// </summary>
    const string Panel = "Canvas/cusPanal/testCusPanal(Clone)";
    const string Specs = Panel + "/spec_container/specMenu(Clone)/buttons";
    const string Values = Panel + "/thumbContainer";
    const string Model = "Cube/cusModelManage/201/model";

    static Player Open()
    {
        var player = new Player();
        player.Run("wait 1.5\napp customDetail:2,201\nframes 1");
        Assert.True(Player.Find("Canvas/cusPanal/loading").activeSelf);
        player.Run("wait 3");
        return player;
    }

    /// <summary>
    /// For example Value(2, 1) clicks the toggle of the second value (#1) in the third value list
    /// (#2), then runs three frames.
    /// </summary>
    static string Value(int spec, int value) => "click " + Values + "/#" + spec + "/values/#" + value + "/toggle\nframes 3";

    [Fact]
    public void AReentryWhileLoadingAMissingModelAnUnbackedValueAndAnUnlistedLinkStillBuildTheView()
    {
        var player = new Player();
        // InterByGoodid 201 is sent to the object named 201 half a second into loading; the model
        // must still end with the blue fabric and the star print.
        player.Run("wait 1.5\napp customDetail:2,201\nwait 0.5\nsend 201 InterByGoodid 201\nwait 3");
        Assert.EndsWith("Renderer:fabrics_blue.png _UV2Tex:prints_star.png", Player.Show(Model + "/#0"));

        // After goHome, product 202 must hide the loading indicator again and build four spec
        // buttons.
        player.Run("app goHome\napp customDetail:2,202\nwait 3");
        Assert.False(Player.Find("Canvas/cusPanal/loading").activeSelf);
        Assert.Equal(4, Player.Find(Specs).transform.childCount);
        // Choosing value 2 and then value 1 of the first spec must leave specValChanged:12 as the
        // last message, with no exceptions logged.
        player.Run(Value(0, 2) + "\n" + Value(0, 1));
        Assert.Equal("specValChanged:12", player.ToApp.Last());
        Assert.EndsWith("Renderer:fabrics_blue.png _UV2Tex:prints_star.png", Player.Show("Cube/cusModelManage/202/model/#0"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void CustomDetailBuildsTheSpecsAndChoosesEachFirstValue()
    {
        Player player = Open();

        Assert.False(Player.Find("Canvas/cusPanal/loading").activeSelf);
        // The closed panel sits at x = -300.
        Assert.Contains("pos(-300, 0, 0)", Player.Show(Panel));
        Assert.Equal(4, Player.Find(Specs).transform.childCount);
        Assert.EndsWith("RawImage:spec-print.png", Player.Show(Specs + "/#3/toggle/icon"));
        Assert.EndsWith("RawImage:v.png", Player.Show(Values + "/#0/values/#1/toggle"));
        Assert.EndsWith("RawImage:upload.png", Player.Show(Values + "/#3/values/#1/toggle/icon"));
        // The opening messages do not follow spec order: 31 and 32 come between 11 and 21.
        Assert.Equal(new[] { "specValChanged:11", "specValChanged:31", "specValChanged:32", "specValChanged:21", "specValChanged:41" }, player.ToApp);
        Assert.EndsWith("Renderer:fabrics_blue.png _UV2Tex:prints_star.png", Player.Show(Model + "/#0"));
        // Parts #1 and #2 are alternatives: after opening #1 shows and #2 is hidden, and later
        // choices swap them.
        Assert.True(Player.Find(Model + "/#1").activeSelf);
        Assert.False(Player.Find(Model + "/#2").activeSelf);
        Assert.EndsWith("Renderer:fabrics_black.png _UV2Tex:transparent", Player.Show(Model + "/#3"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void ASpecButtonSlidesThePanelInAndATapOffTheUiSlidesItBack()
    {
        Player player = Open();

        // Tapping the third spec button slides the panel to -196 within 0.6 seconds, brings value
        // list #2 to x = 0 and moves list #0 to -1000.
        player.Run("click " + Specs + "/#2/toggle\nwait 0.6");
        Assert.Contains("pos(-196, 0, 0)", Player.Show(Panel));
        Assert.Contains("pos(0, 0, 0)", Player.Show(Values + "/#2"));
        Assert.Contains("pos(-1000, 0, 0)", Player.Show(Values + "/#0"));

        // A tap flagged ui leaves the panel open; only the tap off the UI slides it back to -300.
        player.Run("touch 0 began 540 960 ui\ntouch 0 ended 540 960 ui\nwait 0.6");
        Assert.Contains("pos(-196, 0, 0)", Player.Show(Panel));

        player.Run("touch 0 began 540 960\ntouch 0 ended 540 960\nwait 0.6");
        Assert.Contains("pos(-300, 0, 0)", Player.Show(Panel));
    }

    [Fact]
    public void ChoosingValuesShowsModelsAppliesTexturesAndFollowsLinkedBases()
    {
        Player player = Open();

        player.Run(Value(0, 1));
        Assert.False(Player.Find(Model + "/#1").activeSelf);
        Assert.True(Player.Find(Model + "/#2").activeSelf);

        player.Run(Value(2, 1));
        Assert.EndsWith("Renderer:fabrics_blue.png _UV2Tex:fabrics_grey.png", Player.Show(Model + "/#0"));

        player.Run(Value(1, 0));
        Assert.EndsWith("Renderer:fabrics_white.png _UV2Tex:transparent", Player.Show(Model + "/#3"));

        player.Run(Value(2, 0));
        Assert.EndsWith("Renderer:fabrics_black.png _UV2Tex:transparent", Player.Show(Model + "/#3"));
        Assert.Contains("Toggle:on", Player.Show(Values + "/#1/values/#1/toggle"));
        // Skip(5) drops the opening messages; the four clicks above yield five, so one click sends
        // more than one.
        Assert.Equal(new[] { "specValChanged:12", "specValChanged:22", "specValChanged:31", "specValChanged:32", "specValChanged:21" }, player.ToApp.Skip(5));

        // specValChanged:11 from the app brings #1 back over #2, and the unknown 999 that follows
        // must change nothing and throw nothing.
        player.Run("app specValChanged:11\nframes 1\napp specValChanged:999\nframes 1");
        Assert.True(Player.Find(Model + "/#1").activeSelf);
        Assert.False(Player.Find(Model + "/#2").activeSelf);
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void TheCustomValueAsksTheAppForALogoAndWearsThePickedOne()
    {
        Player player = Open();

        // Value 1 of the fourth spec sends pickCustomLogo as the first message after the opening
        // five, and the star print stays until a logo arrives.
        player.Run(Value(3, 1));
        Assert.Equal("pickCustomLogo", player.ToApp.ElementAt(5));
        Assert.EndsWith("_UV2Tex:prints_star.png", Player.Show(Model + "/#0"));

        // The texture shown takes the file name from the picked path, customer-logo.png.
        player.Run("app customLogoPicked:logos/customer-logo.png\nframes 3");
        Assert.EndsWith("_UV2Tex:customer-logo.png", Player.Show(Model + "/#0"));

        // Value 1 of the first spec followed by the qingkong button brings back the state after
        // opening: star print, transparent texture on #3, and #1 over #2.
        player.Run(Value(0, 1) + "\nclick " + Panel + "/spec_container/qingkong\nframes 3");
        Assert.EndsWith("_UV2Tex:prints_star.png", Player.Show(Model + "/#0"));
        Assert.EndsWith("_UV2Tex:transparent", Player.Show(Model + "/#3"));
        Assert.True(Player.Find(Model + "/#1").activeSelf);
        Assert.False(Player.Find(Model + "/#2").activeSelf);
    }

    [Fact]
    public void AReadOnlyDesignShowsTheSavedValuesAndLogoOffScreen()
    {
        var player = new Player();
        // The message's fields are split by semicolons; with a final 0 the product comes from
        // /api/product/201, the view is parked off screen at -1000 and the app is never asked for
        // a logo.
        player.Run("wait 1.5\napp readonlyCustomDetail:201;12,22,42;logos/customer-logo.png;0\nwait 3");

        Assert.Contains("pos(-1000, 0, 0)", Player.Show(Panel));
        Assert.True(Player.Find(Model + "/#2").activeSelf);
        Assert.EndsWith("_UV2Tex:customer-logo.png", Player.Show(Model + "/#0"));
        Assert.Contains(player.Served, l => l == "GET /api/product/201");
        Assert.DoesNotContain("pickCustomLogo", player.ToApp);

        // With the final field at 1 the order endpoint is requested instead and three spec buttons
        // are built rather than four.
        player.Run("app readonlyCustomDetail:201;12,21,32;logos/customer-logo.png;1\nwait 3");

        Assert.Contains(player.Served, l => l == "GET /api/order/product/show/201");
        Assert.Equal(3, Player.Find(Specs).transform.childCount);
        Assert.True(Player.Find(Model + "/#2").activeSelf);
        Assert.EndsWith("Renderer:fabrics_blue.png _UV2Tex:transparent", Player.Show(Model + "/#0"));
        Assert.EndsWith("Renderer:fabrics_black.png _UV2Tex:transparent", Player.Show(Model + "/#3"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void BackgroundTryOnFullScreenAndGoHome()
    {
        Player player = Open();

        // While the view is open, backgroundState:0 hides the background object and 1 shows it
        // again.
        player.Run("app backgroundState:0");
        Assert.False(Player.Find("background").activeSelf);
        player.Run("app backgroundState:1");
        Assert.True(Player.Find("background").activeSelf);

        // shichuan moves the model parts under the female object, and returnBtn moves them back
        // under Cube.
        player.Run("click Canvas/cusPanal/shichuan\nframes 2");
        Assert.NotNull(Player.Find("female/cusModelManage/201"));
        player.Run("click Canvas/cusPanal/returnBtn\nframes 2");
        Assert.NotNull(Player.Find("Cube/cusModelManage/201"));

        // fullScreen hides the panel and puts the camera at (-0.003, 0.1, -0.7) within half a
        // second; exitFullScreen shows the panel again.
        player.Run("app fullScreen\nwait 0.5");
        Assert.False(Player.Find("Canvas/cusPanal").activeSelf);
        Assert.Contains("pos(-0.003, 0.1, -0.7)", Player.Show("CameraRig/Main Camera"));
        player.Run("app exitFullScreen\nwait 0.5");
        Assert.True(Player.Find("Canvas/cusPanal").activeSelf);

        // After goHome, backgroundState:1 no longer shows the background, and cusModelManage is
        // left with no children.
        player.Run("app goHome\nframes 1\napp backgroundState:1");
        Assert.False(Player.Find("Canvas/cusPanal").activeSelf);
        Assert.False(Player.Find("background").activeSelf);
        Assert.Equal(0, Player.Find("Cube/cusModelManage").transform.childCount);

        // Reopening product 201 must build all four spec buttons again without exceptions.
        player.Run("app customDetail:2,201\nwait 3");
        Assert.Equal(4, Player.Find(Specs).transform.childCount);
        Assert.Empty(player.Exceptions);
    }
}
