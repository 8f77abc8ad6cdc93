/*
 * Checks start-up: once a Player exists, the Loading object is gone, each screen singleton is set,
 * and the static references point at the components on their own scene objects.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingSceneLoadsIphoneAndEveryScreenWakes()
    {
        var player = new Player();

        Assert.Null(Player.Find("Loading"));
        Assert.NotNull(TestHome.homeInstance);
        Assert.NotNull(ModelType.goodsInstance);
        Assert.NotNull(CustomType.cusInstance);
        Assert.NotNull(Customized.cusInstance);
        Assert.NotNull(MessageFromIOS.instance);
        Assert.Same(Player.Find("DownLoad").GetComponent<DownLoad>(), DownLoad.store);
        Assert.Same(Player.Find("Controller").GetComponent<Controller>(), Controller.cmd);
        Assert.Same(Camera.main.GetComponent<CameraController>(), CameraController.cmd);
        Assert.Empty(player.Exceptions);
    }
}
