using System;
using System.Linq;
using __Project__.Scripts.Data;
using UnityEngine;
using Xunit;

public class CommandTests : ModTest
{
    [Fact]
    public void SpawnCustomerPutsANamedCustomerBesideTheDoorAndSendsItIn()
    {
        Send("spawncustomer", "{\"username\": \"Ann\"}");

        Customer customer = Assert.Single(PlayerUtilities.ManualCustomers);
        Vector3 door = CustomerManager.Instance.m_StoreDoor.position;
        // The customer stands 2 units along x from the door and within 3 units of it on z; a door
        // at x = 10 gives x = 12.
        Assert.Equal(door.x + 2f, customer.transform.position.x, 3);
        Assert.InRange(customer.transform.position.z - door.z, -3f, 3f);
        Assert.Equal("Ann", Label(customer).text);
        // The customer's destination is the door itself, so it walks in from beside it.
        Assert.Equal(door, customer.Destination);
        Assert.False(customer.isShoplifter);
    }

    [Fact]
    public void SpawnShoplifterFlagsTheCustomerAndChoosesItsShopliftType()
    {
        Send("spawnshoplifter", "{\"username\": \"Bo\"}");

        Customer customer = Assert.Single(PlayerUtilities.ManualCustomers);
        Assert.True(customer.isShoplifter);
        Assert.NotEqual(0, customer.ShopliftType);
        Assert.Equal("Bo", Label(customer).text);
        Assert.NotNull(customer.Destination);
    }

    [Fact]
    public void SpawnNpcTrafficAddsANamedWalker()
    {
        Send("spawnnpctraffic", "{\"username\": \"Cy\"}");

        WaypointNavigator npc = Assert.Single(PlayerUtilities.ManualNPCTraffic);
        Assert.Equal("Cy", Label(npc).text);
        // The scene already has one walker of its own, so one spawn gives two active walkers. The
        // manual list holds only the spawned one.
        Assert.Equal(2, Active<WaypointNavigator>().Length);
    }

    [Fact]
    public void NpcTrafficStopsAtAHundredAgentsByDespawningTheOldest()
    {
        // The test relies on the scene starting with exactly one walker of its own.
        WaypointNavigator gamesOwn = Assert.Single(Active<WaypointNavigator>());

        for (int i = 0; i < 100; i++)
        {
            // This calls the handler directly, with no post and no frame per spawn. The checks
            // below run without a frame, so each spawn must take effect within the call.
            RequestHandler.HandleRequest("/spawnnpctraffic", "{\"username\": \"viewer" + i + "\"}");
        }

        // One walker of the game's plus 100 spawned would make 101. The cap keeps 100 by
        // despawning the game's walker, the oldest, while the first viewer walker stays.
        Assert.Equal(100, Active<WaypointNavigator>().Length);
        Assert.False(gamesOwn.gameObject.activeSelf);
        Assert.True(PlayerUtilities.ManualNPCTraffic[0].gameObject.activeSelf);
    }

    [Fact]
    public void SpawnCommandsWithoutAUsernameDoNothing()
    {
        Send("spawncustomer");
        Send("spawnshoplifter");
        Send("spawnnpctraffic");

        Assert.Empty(PlayerUtilities.ManualCustomers);
        Assert.Empty(PlayerUtilities.ManualNPCTraffic);
        // Only the scene's own customer is active, so nothing was spawned.
        Assert.Single(Active<Customer>());
        Assert.DoesNotContain("Error", Log);
    }

    [Fact]
    public void GiveMoneyAddsTheAmountAndTellsTheMoneyEventAndText()
    {
        MoneyManager money = MoneyManager.Instance;
        (float, MoneyManager.TransitionType) transition = default;
        money.onMoneyTransition += (amount, type) => transition = (amount, type);

        Send("givemoney", "{\"amount\": \"250\"}");

        // The store starts with 1000, so 250 more gives 1250, shown with two decimals.
        Assert.Equal(1250f, money.Money);
        Assert.Equal((250f, MoneyManager.TransitionType.Income), transition);
        Assert.Equal("$1250.00", money.MoneyText);
    }

    [Theory]
    [InlineData("{}")]
    [InlineData("{\"amount\": \"lots\"}")]
    public void GiveMoneyGivesAHundredWithoutANumber(string body)
    {
        Send("givemoney", body);

        // A missing or non-numeric amount falls back to 100: 1000 + 100 = 1100.
        Assert.Equal(1100f, MoneyManager.Instance.Money);
    }

    [Fact]
    public void OpenCloseAndToggleSetTheStoreOpenState()
    {
        Send("open");
        Assert.True(StoreStatus.Instance.IsOpen);
        Send("openclose");
        Assert.False(StoreStatus.Instance.IsOpen);
        Send("openclose");
        // After the second toggle the store is open again, so "close" has to close it from the
        // open state.
        Send("close");
        Assert.False(StoreStatus.Instance.IsOpen);
    }

    [Fact]
    public void LightCommandsSetTheStoreLights()
    {
        Send("offlight");
        Assert.False(StoreLightManager.Instance.TurnOn);
        Send("onofflight");
        Assert.True(StoreLightManager.Instance.TurnOn);
        Send("onofflight");
        // The second toggle switched the lights off again, so "onlight" has to switch them on from
        // off.
        Send("onlight");
        Assert.True(StoreLightManager.Instance.TurnOn);
    }

    [Fact]
    public void UpAndDownLevelMoveTheStoreOneLevel()
    {
        StoreLevelManager levels = StoreLevelManager.Instance;
        // With 40 points the store can go up; after going up and back down it is at level 1 again.
        levels.AddPoint(40);

        Send("uplevel");
        Assert.Equal(2, levels.Level);
        Send("downlevel");
        Assert.Equal(1, levels.Level);
    }

    [Fact]
    public void LevelsStopAtTheFirstAndTheLast()
    {
        StoreLevelManager levels = StoreLevelManager.Instance;
        levels.AddPoint(40);
        Send("downlevel");
        // Going down from the first level leaves the points untouched.
        Assert.Equal(40, levels.CurrentPoint);

        levels.Level = levels.LastLevel;
        Send("uplevel");
        Assert.Equal(levels.LastLevel, levels.Level);
        Assert.Equal(40, levels.CurrentPoint);
    }

    [Fact]
    public void UpgradeUpgradesTheSectionsAndInitialisesThemAgain()
    {
        Send("upgrade");

        Assert.Equal(1, SectionManager.Instance.Upgrades);
        Assert.Equal(1, SectionManager.Instance.SectionsInitialised);
    }

    [Fact]
    public void GarbageAndDirtComeInFiveToTenPiecesNearTheOrigin()
    {
        Send("spawngarbage");
        Send("dirty");

        foreach (var pieces in new[] { GarbageGenerator.Instance.Garbage, GarbageGenerator.Instance.Dirt })
        {
            Assert.InRange(pieces.Count, 5, 10);
            // Every piece lies on the ground (y = 0) within 5 units of the origin in x and z.
            Assert.All(pieces, p => Assert.True(Math.Abs(p.transform.position.x) <= 5f && Math.Abs(p.transform.position.z) <= 5f && p.transform.position.y == 0f));
        }
    }

    [Fact]
    public void TeleportMovesThePlayerPastItsCharacterController()
    {
        // Teleport puts the player at one of these five x positions. The controller has to be
        // enabled again after the move.
        float[] streetX = { -117.21f, -5.97f, 151.66f, 116.8f, 102.49f };

        Send("teleport");

        Assert.Contains(PlayerController.Instance.transform.position.x, streetX);
        Assert.True(PlayerController.Instance.GetComponent<CharacterController>().enabled);
    }

    [Fact]
    public void EachDeliveryCommandDeliversOneItemOfItsKind()
    {
        Send("randomproduct");
        Send("furniture");
        Send("floor");
        Send("bucket");
        Send("randomfurniture");

        // Deliveries come in command order. A random product has an ID from 1 to 3, and a random
        // furniture order is exactly one furniture, floor or bucket item of count 1.
        CartData[] carts = DeliveryManager.Instance.Deliveries.ToArray();
        Assert.Equal(5, carts.Length);
        Assert.InRange(Assert.Single(carts[0].ProductInCarts).FirstItemID, 1, 3);
        Assert.Single(carts[1].FurnituresInCarts);
        Assert.Single(carts[2].FloorBoxesInCarts);
        Assert.Single(carts[3].BucketsInCarts);
        Assert.Equal(1f, carts[4].FurnituresInCarts.Concat(carts[4].FloorBoxesInCarts).Concat(carts[4].BucketsInCarts).Single().FirstItemCount);
    }

    [Fact]
    public void NothingIsDeliveredFromAnEmptyCatalogue()
    {
        IDManager catalogue = IDManager.Instance;
        catalogue.Products.Clear();
        catalogue.Furnitures.Clear();
        catalogue.Floors.Clear();
        catalogue.Buckets.Clear();

        // With every catalogue list empty, each delivery command still gets an answer but adds
        // nothing.
        foreach (string command in new[] { "randomproduct", "randomfurniture", "furniture", "floor", "bucket" })
        {
            Send(command);
        }

        Assert.Empty(DeliveryManager.Instance.Deliveries);
    }

    [Fact]
    public void BankruptShowsTheStatisticsScreenInItsBankruptState()
    {
        DailyStatisticsScreen screen = Active<DailyStatisticsScreen>().Single();

        Send("bankrupt");

        Assert.True(screen.Shown);
        // isBankruptedToday is a non-public property, so it is read here directly; Private reads
        // only fields.
        Assert.True((bool)screen.GetType().GetProperty("isBankruptedToday", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen));
        foreach (string part in new[] { "bankruptedImage", "bankruptedText", "bankruptedNotice" })
        {
            Assert.True(((GameObject)Private(screen, part)).activeSelf);
        }
        foreach (string part in new[] { "bg", "greedExhibitionImage", "greedExhibitionText", "environmentalDisasterNotice" })
        {
            Assert.False(((GameObject)Private(screen, part)).activeSelf);
        }
    }
}
