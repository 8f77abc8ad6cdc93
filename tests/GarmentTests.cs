/*
 * Tests the customization screen, driven by send Customized commands. Inter lists the products of
 * a type as toggles. InterByID builds the part, option, colour and print lists for one garment and
 * loads its model parts. The tests check the textures on each part, the order of requests in the
 * server log, try-on, full screen, and how leaving restores the list.
 */
using System.Linq;
using Xunit;

public class GarmentTests
{
    const string Detail = "Canvas/customized/cusdetail";
    /// <summary>
    /// Each child #n of this object is one part of product 301's model.
    /// </summary>
    const string Models = "Cube/modelmanage/301/model";

    static Player Open()
    {
        var player = new Player();
        // Opens product 301 directly by id, without first going through the Inter list.
        player.Run("wait 1.5\nsend Customized InterByID 301\nwait 2");
        return player;
    }

    [Fact]
    public void InterListsTheProductsOfATypeAndATapOpensOne()
    {
        var player = new Player();
        player.Run("wait 1.5\nsend Customized Inter 1\nframes 3");

        const string List = "Canvas/customized/Goods_container/Goods_wrap";
        Assert.EndsWith("Toggle:off Image:shirt.png", Player.Show(List + "/301btn/toggle"));
        Assert.EndsWith("Toggle:off Image:dress.png", Player.Show(List + "/302btn/toggle"));

        player.Run("click " + List + "/301btn/toggle\nwait 2");

        // A tap sends exactly one message to the app, detail:301. The toggle is then turned back
        // off.
        Assert.Equal(new[] { "detail:301" }, player.ToApp);
        Assert.Contains("Toggle:off", Player.Show(List + "/301btn/toggle"));
        Assert.True(Player.Find(Detail).activeSelf);
        // _UV2Tex holds transparent until a print is chosen for the part.
        Assert.EndsWith("Renderer:red.png _UV2Tex:transparent", Player.Show(Models + "/#0"));

        // After leaving the detail, Inter 2 rebuilds the list with a single entry, so the type 1
        // entries are not kept.
        player.Run("send Customized ExitCusDetail\nsend Customized Inter 2\nframes 3");
        Assert.Equal(1, Player.Find(List).transform.childCount);
        Assert.EndsWith("Toggle:off Image:dress.png", Player.Show(List + "/302btn/toggle"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void InterByIdBuildsThePartsAndLoadsThemPartAfterPart()
    {
        Player player = Open();

        // mainItem_container/#0 holds one toggle per part. secItem_container/#n holds the options
        // of part n. mat_container/#0/#0 holds the colours of the first part, with the first one
        // on.
        Assert.Contains("Text:\"基本模型\"", Player.Show(Detail + "/mainItem_container/#0/#0/toggle/label"));
        Assert.Contains("Text:\"袖子\"", Player.Show(Detail + "/mainItem_container/#0/#1/toggle/label"));
        Assert.Contains("Text:\"短袖\"", Player.Show(Detail + "/secItem_container/#1/#1/toggle/label"));
        Assert.EndsWith("Toggle:on Image:red.png", Player.Show(Detail + "/mat_container/#0/#0/#0/toggle"));
        Assert.EndsWith("Toggle:off Image:blue.png", Player.Show(Detail + "/mat_container/#0/#0/#1/toggle"));
        Assert.True(Player.Find(Detail + "/left").activeSelf);
        Assert.False(Player.Find(Detail + "/maskImage").activeSelf);
        // Try-on becomes possible once the parts have loaded.
        Assert.True(Customized.cusInstance.canTry);
        Assert.EndsWith("Renderer:red.png _UV2Tex:transparent", Player.Show(Models + "/#1"));

        var served = player.Served;
        // The server log shows the body model, then its colour, then the sleeve model. Each part
        // is fetched and coloured before the next part is requested.
        int body = served.IndexOf("GET /api/image/models/shirt-body.unity3d");
        int colour = served.IndexOf("GET /api/image/fabrics/red.png");
        int sleeve = served.IndexOf("GET /api/image/models/sleeve-long.unity3d");
        Assert.True(body >= 0 && body < colour && colour < sleeve);

        // Opening 302 while 301 is open replaces it: modelmanage keeps one child, and the part
        // list shows 302's two parts.
        player.Run("send Customized InterByID 302\nwait 2");
        Assert.Equal(1, Player.Find("Cube/modelmanage").transform.childCount);
        Assert.EndsWith("Renderer:red.png _UV2Tex:transparent", Player.Show("Cube/modelmanage/302/model/#0"));
        Assert.Equal(2, Player.Find(Detail + "/mainItem_container/#0").transform.childCount);

        player.Run("send Customized InterByID 303\nwait 2");
        // After opening 303, both the spinner and the mask end up hidden.
        Assert.False(Player.Find(Detail + "/clothesLoading").activeSelf);
        Assert.False(Player.Find(Detail + "/maskImage").activeSelf);
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void AColourFollowsToTheOtherPartsAndPrintsAndDetailsChangeAPart()
    {
        Player player = Open();

        // White (#2) recolours only part #0. Blue, chosen next, lands on both parts.
        player.Run("click " + Detail + "/mat_container/#0/#0/#2/toggle\nwait 0.5");
        Assert.True(Player.Find(Models).activeSelf);
        Assert.EndsWith("white.png _UV2Tex:transparent", Player.Show(Models + "/#0"));
        Assert.EndsWith("red.png _UV2Tex:transparent", Player.Show(Models + "/#1"));

        player.Run("click " + Detail + "/mat_container/#0/#0/#1/toggle\nwait 0.5");
        Assert.EndsWith("blue.png _UV2Tex:transparent", Player.Show(Models + "/#0"));
        Assert.EndsWith("blue.png _UV2Tex:transparent", Player.Show(Models + "/#1"));

        // Selecting the second part and then its first print puts star.png in that part's UV2
        // slot.
        player.Run("click " + Detail + "/mainItem_container/#0/#1/toggle\nframes 1");
        player.Run("click " + Detail + "/Fig_container/#1/#0/#0/toggle\nwait 0.5");
        Assert.EndsWith("_UV2Tex:star.png", Player.Show(Models + "/#1"));

        // The second option of part 2 hides the current child #1 and shows child #2 at the model
        // origin in the current colour.
        player.Run("click " + Detail + "/secItem_container/#1/#1/toggle\nwait 0.5");
        Assert.False(Player.Find(Models + "/#1").activeSelf);
        Assert.Contains("active pos(0, -1, 0) rot(0, 0, 0) Renderer:red.png", Player.Show(Models + "/#2"));
        Assert.Empty(player.Exceptions);
    }

    [Fact]
    public void TryOnFullScreenAndLeavingBringTheListBack()
    {
        Player player = Open();

        player.Run("click " + Detail + "/shichuan\nframes 2");
        Assert.NotNull(Player.Find("female/modelmanage/301"));
        player.Run("click " + Detail + "/returnBtn\nframes 2");
        Assert.NotNull(Player.Find("Cube/modelmanage/301"));

        // Full screen hides the whole customized canvas.
        player.Run("send Customized FullScreen\nwait 0.5");
        Assert.False(Player.Find("Canvas/customized").activeSelf);
        player.Run("send Customized ExitFull\nwait 0.5");
        Assert.True(Player.Find("Canvas/customized").activeSelf);

        // Leaving the detail shows the goods list again and removes the model.
        player.Run("send Customized ExitCusDetail\nframes 1");
        Assert.False(Player.Find(Detail).activeSelf);
        Assert.True(Player.Find("Canvas/customized/Goods_container").activeSelf);
        Assert.Equal(0, Player.Find("Cube/modelmanage").transform.childCount);

        // routerBack hides the canvas and empties the goods list.
        player.Run("send Customized Inter 1\nframes 3\nsend Customized routerBack\nframes 1");
        Assert.False(Player.Find("Canvas/customized").activeSelf);
        Assert.Equal(0, Player.Find("Canvas/customized/Goods_container/Goods_wrap").transform.childCount);
        Assert.Empty(player.Exceptions);
    }
}
