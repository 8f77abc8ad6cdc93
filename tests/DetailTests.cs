/*
 * Drives the product detail screen end to end through Player. Each test starts a host against the
 * sample server with a fresh cache and sends app messages such as detail:type,id. It then clicks
 * or sends commands and checks three things: scene objects by path through the static Find and
 * Show, the messages sent back to the app through ToApp, and files in the cache. The assembly
 * turns off parallel test runs, so tests run one after another on the same engine.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class DetailTests
{
    /// <summary>
    /// The paths must match the scene's object names exactly, including the spelling detailPanal.
    /// Renaming an object in the scene breaks every assertion built on these constants.
    /// </summary>
    const string Panel = "Canvas/detailPanal";
    /// <summary>
    /// The (Clone) suffix is the name Unity gives an instantiated copy, so this path only resolves
    /// once the fabric list prefab has been instantiated.
    /// </summary>
    const string Fabrics = Panel + "/leftUI/materials(Clone)";

    /// <summary>
    /// The first wait lets start-up finish before the app message is sent. The second leaves time
    /// for the product's downloads, so assertions do not see a half-loaded scene.
    /// </summary>
    static Player Open(string message)
    {
        var player = new Player();
        player.Run("wait 1.5\napp " + message + "\nwait 2");
        return player;
    }

    [Fact]
    public void DetailShowsTheProductWithItsFabricsAndATapChangesTheFabric()
    {
        // The second number, 101, is the name of the object that the model is parented under in
        // Cube/modelmanage, as the renderer checks below show.
        Player player = Open("detail:2,101");

        // The detail message is answered with a detail:ModelType line to the app. ToApp yields it
        // with the "to app: " prefix stripped.
        Assert.Contains("detail:ModelType", player.ToApp);
        Assert.True(Player.Find(Panel).activeSelf);
        // Product 101 has four fabrics, one child of wrap each, addressed as #0 to #3.
        Assert.Equal(4, Player.Find(Fabrics + "/wrap").transform.childCount);
        // The first fabric starts toggled on and is the one applied to the model, as the renderer
        // check below confirms.
        Assert.EndsWith("Toggle:on Image:blue.png", Player.Show(Fabrics + "/wrap/#0/toggle"));
        Assert.EndsWith("Toggle:off Image:green.png", Player.Show(Fabrics + "/wrap/#3/toggle"));
        // Downloaded fabrics are cached with the path separator turned into an underscore, so
        // fabrics/green.png is stored as fabrics_green.png.
        Assert.True(File.Exists(Path.Combine(player.Cache, "fabrics_green.png")));
        Assert.EndsWith("Renderer:fabrics_blue.png", Player.Show("Cube/modelmanage/101/model/#0"));

        // Clicking the third toggle (#2) retextures the model. The half-second wait gives the new
        // texture time to load.
        player.Run("click " + Fabrics + "/wrap/#2/toggle\nwait 0.5");

        Assert.EndsWith("Renderer:fabrics_red.png", Player.Show("Cube/modelmanage/101/model/#0"));
        // The host records exceptions as output lines instead of throwing them, so each test ends
        // by checking that none were printed.
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void PagingButtonsFollowTheFabricListBeyondThreeFabrics()
    {
        Player player = Open("detail:2,101");

        // With four fabrics and the list at its start, only the next button is shown.
        Assert.True(Player.Find(Panel + "/nextButton").activeSelf);
        Assert.False(Player.Find(Panel + "/lastButton").activeSelf);

        player.Run("click " + Panel + "/nextButton\nframes 1");

        // Show reports the list's scroll value. It goes from 1 to 0 after next and back to 1 after
        // last, and the two buttons swap visibility each time.
        Assert.Contains("Scroll:0", Player.Show(Fabrics));
        Assert.False(Player.Find(Panel + "/nextButton").activeSelf);
        Assert.True(Player.Find(Panel + "/lastButton").activeSelf);

        player.Run("click " + Panel + "/lastButton\nframes 1");

        Assert.Contains("Scroll:1", Player.Show(Fabrics));
        // Open starts a second Player. Find is static and not tied to either Player.
        Open("detail:1,102");
        Assert.False(Player.Find(Panel + "/nextButton").activeSelf);
        Assert.True(Player.Find(Panel + "/nextImage").activeSelf);
    }

    [Fact]
    public void TryOnPutsTheModelOnTheMannequinOfItsSexAndReturnPutsItBack()
    {
        var player = new Player();
        // toggleCharactor arrives right after the detail message, before any wait, and must leave
        // the female mannequin hidden.
        player.Run("wait 1.5\napp detail:2,101\nsend ModelType toggleCharactor");
        Assert.False(Player.Find("female").activeSelf);

        // Try-on moves product 101, opened with type 2, onto the female mannequin, which shows
        // legs0 by default.
        player.Run("wait 2\nclick " + Panel + "/shichuan\nframes 2");
        Assert.True(Player.Find("female").activeSelf);
        Assert.NotNull(Player.Find("female/modelmanage/101/model"));
        Assert.True(Player.Find("female/legs0").activeSelf);

        // Picking leg2 hides legs0 and shows legs2. Only one legs object is active at a time.
        player.Run("click " + Panel + "/female_legs_container/leg2");
        Assert.False(Player.Find("female/legs0").activeSelf);
        Assert.True(Player.Find("female/legs2").activeSelf);

        // Return hides the mannequin and puts the model back under Cube/modelmanage.
        player.Run("click " + Panel + "/returnBtn\nframes 2");
        Assert.False(Player.Find("female").activeSelf);
        Assert.NotNull(Player.Find("Cube/modelmanage/101"));

        // Product 104 offers no try-on, so the shichuan button is hidden.
        player.Run("app detail:1,104\nwait 2");
        Assert.False(Player.Find(Panel + "/shichuan").activeSelf);

        // Product 102, opened with type 1, goes onto the male mannequin.
        player.Run("app detail:1,102\nwait 2\nclick " + Panel + "/shichuan\nframes 2");
        Assert.True(Player.Find("male").activeSelf);
        Assert.NotNull(Player.Find("male/modelmanage/102"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void FullScreenGoHomeReopenAndClearCache()
    {
        Player player = Open("detail:2,101");

        // Full screen hides the panel and moves the camera's z from -1 to -0.7. Exiting restores
        // both.
        player.Run("app fullScreen\nwait 0.5");
        Assert.False(Player.Find(Panel).activeSelf);
        Assert.Contains("pos(-0.003, 0.1, -0.7)", Player.Show("CameraRig/Main Camera"));

        player.Run("app exitFullScreen\nwait 0.5");
        Assert.True(Player.Find(Panel).activeSelf);
        Assert.Contains("pos(-0.003, 0.1, -1)", Player.Show("CameraRig/Main Camera"));

        // goHome hides the panel and removes every model under modelmanage.
        player.Run("app goHome\nframes 1");
        Assert.False(Player.Find(Panel).activeSelf);
        Assert.Equal(0, Player.Find("Cube/modelmanage").transform.childCount);

        // Reopening the product starts again from its first fabric, blue.
        player.Run("app detail:2,101\nwait 2");
        Assert.EndsWith("Renderer:fabrics_blue.png", Player.Show("Cube/modelmanage/101/model/#0"));

        // Player points UNITY_PERSISTENT_DATA_PATH at the test's own Cache folder, so clearing
        // empties only that folder.
        player.Run("app clearUnityCache");
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void FailedDownloadsAreNotCachedAndAFailedProductOrModelStopsTheSpinner()
    {
        Player player = Open("detail:2,105");
        // Product 105 shows fabrics_white.png while no fabrics_missing.png file is written, so a
        // failed download leaves nothing in the cache.
        Assert.EndsWith("Renderer:fabrics_white.png", Player.Show("Cube/modelmanage/105/model/#0"));
        Assert.False(File.Exists(Path.Combine(player.Cache, "fabrics_missing.png")));

        // goHome runs before each new detail to clear the previous product. Products 106 and 999
        // must each end with the loading spinner hidden.
        player.Run("app goHome\napp detail:2,106\nwait 2");
        Assert.False(Player.Find(Panel + "/clothesLoading").activeSelf);

        player.Run("app goHome\napp detail:2,999\nwait 1");
        Assert.False(Player.Find(Panel + "/clothesLoading").activeSelf);
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void AShoeStaysOnTheCubeAndTurnsFreelyInFullScreen()
    {
        // Type 3 (a shoe) offers no try-on, and toggleCharactor leaves it under the Cube.
        Player player = Open("detail:3,103");

        Assert.False(Player.Find(Panel + "/shichuan").activeSelf);
        player.Run("send ModelType toggleCharactor\nframes 2");
        Assert.False(Player.Find("female").activeSelf);
        Assert.NotNull(Player.Find("Cube/modelmanage/103"));

        // In full screen the controller allows vertical rotation and the model's first grandchild
        // is hidden. Exiting reverses both.
        player.Run("app fullScreen\nframes 2");
        Assert.True(Controller.cmd.rotVertical);
        Assert.False(Player.Find("Cube/modelmanage/103/model/#0/#0").activeSelf);

        player.Run("app exitFullScreen\nframes 2");
        Assert.False(Controller.cmd.rotVertical);
        Assert.True(Player.Find("Cube/modelmanage/103/model/#0/#0").activeSelf);
    }

    [Fact]
    public void DetailWithGoodsIdZeroOnlyStopsTheInertia()
    {
        var player = new Player();
        player.Run("wait 1.5");
        // Sets a horizontal inertia value so the test can check that a goods id of 0 resets it.
        Controller.cmd.mcoHorizontal = 250f;

        player.Run("app detail:2,0\nframes 2");

        Assert.Equal(0f, Controller.cmd.mcoHorizontal);
        Assert.False(Player.Find(Panel).activeSelf);
        // Goods id 0 opens no panel and sends no detail reply to the app.
        Assert.DoesNotContain(player.ToApp, m => m.StartsWith("detail"));
    }
}
