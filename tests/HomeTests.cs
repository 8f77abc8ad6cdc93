/*
 * Checks the home page. At start the host downloads the product list, then each product's model
 * and first fabric into the cache. It puts one dot per product in home_wrap and one model per
 * product under Cube. The tests cover which model a dot shows, touch gestures that send banner and
 * turnPage messages, refresh with the app's token and the network state, and how opening a product
 * hides the page.
 */
using System.IO;
using System.Linq;
using Xunit;

public class HomeTests
{
    const string Dots = "Canvas/homePanal/home_wrap";

    [Fact]
    public void HomePageLoadsEveryModelAndADotShowsItsProduct()
    {
        var player = new Player();
        player.Run("wait 1.5");

        // Three products give three dots. The third dot's number text is "3".
        Assert.Equal(3, Player.Find(Dots).transform.childCount);
        Assert.Contains("Text:\"3\"", Player.Show(Dots + "/#2/num"));
        Assert.True(File.Exists(Path.Combine(player.Cache, "models_shoe.unity3d")));
        Assert.True(File.Exists(Path.Combine(player.Cache, "fabrics_leather.png")));
        // Cube's first two children are other objects, so the models are #2 to #4. Only the first
        // model is active at first.
        Assert.Equal("Cube/models_shirt(Clone) active pos(0, -1, 0) rot(0, 0, 0) Renderer:fabrics_blue.png", Player.Show("Cube/#2"));
        Assert.StartsWith("Cube/models_shoe(Clone) inactive", Player.Show("Cube/#4"));

        // Tapping the third dot hides the shirt and shows the shoe with its leather fabric and its
        // yinying child.
        player.Run("click " + Dots + "/#2\nframes 2");

        Assert.StartsWith("Cube/models_shirt(Clone) inactive", Player.Show("Cube/#2"));
        Assert.EndsWith("active pos(0, -1, 0) rot(0, 0, 0) Renderer:fabrics_leather.png", Player.Show("Cube/#4"));
        Assert.StartsWith("Cube/models_shoe(Clone)/yinying(Clone) active", Player.Show("Cube/#4/#0"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void ADotTappedBeforeTheModelsLoadLeavesTheFirstFabricOnTheFirstModel()
    {
        var player = new Player();
        // A tap at 0.3 seconds comes before the models load, so the first model keeps blue and the
        // shoe gets no fabric.
        player.Run("wait 0.3\nclick " + Dots + "/#2\nwait 1.5");

        Assert.EndsWith("Renderer:fabrics_blue.png", Player.Show("Cube/#2"));
        Assert.EndsWith("Renderer:none", Player.Show("Cube/#4"));
    }

    [Fact]
    public void AModelThatIsNotABundleIsLeftOutAndRefreshStillWorks()
    {
        var player = new Player();
        player.Run("wait 1.5");
        // Overwrites a cached model file with text that is not a bundle. On refresh that model is
        // left out and two models remain.
        File.WriteAllText(Path.Combine(player.Cache, "models_trousers.unity3d"), "not a bundle");

        player.Run("send TestHome Refresh\nwait 1.5");

        Assert.Equal(2, Player.Find("Cube").transform.childCount - 2);
        Assert.Equal("Cube/models_shirt(Clone) active pos(0, -1, 0) rot(0, 0, 0) Renderer:fabrics_blue.png", Player.Show("Cube/#2"));
        // Each Refresh requests the banner list exactly once more.
        int requests = player.Served.Count(l => l.Contains("banner"));
        player.Run("send TestHome Refresh\nwait 1.5");
        Assert.Equal(requests + 1, player.Served.Count(l => l.Contains("banner")));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void TheThumbnailListIsDownloadedIntoTheCache()
    {
        var player = new Player();
        player.Run("wait 1.5");

        // Called directly: the thumb path thumbs/shirt.png is cached as thumbs_shirt.png.
        DownLoad.store.jsonToLoadResourcesThumb(LitJson.JsonMapper.ToObject("{\"data\":[{\"thumb_small_file_id\":\"thumbs/shirt.png\"}]}"));
        player.Run("wait 0.5");

        Assert.True(File.Exists(Path.Combine(player.Cache, "thumbs_shirt.png")));
    }

    [Fact]
    public void ATapOnTheModelOpensItsBannerAndAnUpwardSwipeTurnsThePage()
    {
        var player = new Player();
        player.Run("wait 1.5");

        // Four gestures: a quick centre tap, a 0.6-second hold, an upward swipe from y 500 to 900,
        // and a tap at x 100. Only two of them send messages, in this order.
        player.Run("touch 0 began 540 960\ntouch 0 ended 540 960\nframes 1");
        player.Run("touch 0 began 540 960\nwait 0.6\ntouch 0 ended 540 960\nframes 1");
        player.Run("touch 0 began 540 500\ntouch 0 moved 540 700\ntouch 0 ended 540 900\nframes 1");
        player.Run("touch 0 began 100 960\ntouch 0 ended 100 960\nframes 1");

        Assert.Equal(new[] { "banner:1,101", "turnPage" }, player.ToApp);
    }

    [Fact]
    public void RefreshReloadsWithTheAppsTokenAndNotWithoutNetwork()
    {
        var player = new Player();
        // With the network off, Refresh makes no requests at all.
        player.Run("wait 1.5\napp userToken:abc\nnet off");
        int requests = player.Served.Count;
        player.Run("send TestHome Refresh\nwait 1.5");

        Assert.Equal(requests, player.Served.Count);

        player.Run("net on\nsend TestHome Refresh\nwait 1.5");

        // Once the network is back, the request carries the token the app sent as its
        // Authorization header.
        Assert.Equal("GET /api/banner/products Authorization: abc", player.Served.Last(l => l.Contains("banner")));
        Assert.Equal(3, Player.Find(Dots).transform.childCount);
        Assert.Equal(3, Player.Find("Cube").transform.childCount - 2);
        Assert.Contains("Renderer:fabrics_blue.png", Player.Show("Cube/#2"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void AnOpenedProductHidesTheHomePageAndGoHomeBringsItBack()
    {
        var player = new Player();
        // goHome, Inter and routerBack all run before the home page has loaded, and the shirt
        // still ends up shown.
        player.Run("app goHome\nsend Customized Inter 1\nsend Customized routerBack\nwait 1.5");
        Assert.Equal("Cube/models_shirt(Clone) active pos(0, -1, 0) rot(0, 0, 0) Renderer:fabrics_blue.png", Player.Show("Cube/#2"));

        // An opened product hides the home panel and all three home models.
        player.Run("app detail:2,102\nwait 1.5");

        Assert.False(Player.Find("Canvas/homePanal").activeSelf);
        Assert.DoesNotContain(Enumerable.Range(2, 3), i => Player.Find("Cube/#" + i).activeSelf);

        // A centre tap while a product is open sends no banner message. goHome brings the page and
        // the first model back.
        player.Run("touch 0 began 540 960\ntouch 0 ended 540 960\nframes 1\napp goHome\nframes 2");

        Assert.DoesNotContain(player.ToApp, m => m.StartsWith("banner:"));
        Assert.True(Player.Find("Canvas/homePanal").activeSelf);
        Assert.Equal("Cube/models_shirt(Clone) active pos(0, -1, 0) rot(0, 0, 0) Renderer:fabrics_blue.png", Player.Show("Cube/#2"));
        Assert.Empty(player.Exceptions);
    }
}
