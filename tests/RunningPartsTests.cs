using System.Collections;
using System.Linq;
using System.Reflection;
using __Project__.Scripts;
using TMPro;
using UnityEngine;
using Xunit;

public class NameLabelTests : ModTest
{
    [Fact]
    public void ASpawnedNameStandsAboveItsOwnerInTheGamesFont()
    {
        Send("spawncustomer", "{\"username\": \"Ann\"}");

        TextMeshPro label = Label(PlayerUtilities.ManualCustomers[0]);
        // The label sits 1.75 units above its owner.
        Assert.Equal(1.75f, label.transform.localPosition.y);
        Assert.Equal("DModern SDF", label.font.name);
        Assert.Equal(0.2f, label.outlineWidth);
        Assert.NotNull(label.GetComponent<BillboardText>());
    }

    [Fact]
    public void WithoutTheGamesFontTheLabelKeepsTheDefaultAndNoOutline()
    {
        // This destroys the only font asset, and the frame makes the destruction take effect
        // before the spawn.
        Object.Destroy(Resources.FindObjectsOfTypeAll<TMP_FontAsset>().Single());
        Engine.Frame(FrameLength);

        Send("spawnnpctraffic", "{\"username\": \"Ann\"}");

        TextMeshPro label = Label(PlayerUtilities.ManualNPCTraffic[0]);
        Assert.Null(label.font);
        Assert.Equal(0f, label.outlineWidth);
    }

    [Fact]
    public void ASecondNameReusesTheLabel()
    {
        Send("spawncustomer", "{\"username\": \"Ann\"}");
        Customer customer = PlayerUtilities.ManualCustomers[0];

        // SpawnName is private, so it is called by reflection with a second name. A second call
        // must reuse the label, which leaves exactly one TextMeshPro.
        typeof(PlayerUtilities).GetMethod("SpawnName", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { customer.gameObject, "Bob" });
        Engine.Frame(FrameLength);

        Assert.Equal("Bob", Label(customer).text);
        Assert.Single(Resources.FindObjectsOfTypeAll<TextMeshPro>());
    }

    [Fact]
    public void TheLabelTurnsWithTheCamera()
    {
        Send("spawncustomer", "{\"username\": \"Ann\"}");
        Transform camera = Camera.main.transform;
        camera.LookAt(new Vector3(30f, 8f, 0f), Vector3.up);

        Engine.Frame(FrameLength);

        Transform label = Label(PlayerUtilities.ManualCustomers[0]).transform;
        foreach (Vector3 axis in new[] { Vector3.forward, Vector3.up })
        {
            // The test compares the forward and up vectors instead of the quaternions, because q
            // and -q describe the same rotation.
            Vector3 difference = label.rotation * axis - camera.rotation * axis;
            Assert.True(difference.magnitude < 1e-4f, difference.ToString());
        }
    }
}

public class DestroyProductTests : ModTest
{
    private static float Alpha => Object.FindObjectOfType<NotificationManager>().notificationText.GetComponent<CanvasGroup>().alpha;

    [Fact]
    public void DestroyProductTakesOneProductAndFadesTheNotificationInAndOut()
    {
        Send("destroyproduct");

        // The display starts with four products, so one is taken from the slot and destroyed.
        Assert.Equal(3, ProductsOnDisplay);
        Assert.Equal(3, Active<Product>().Length);
        Assert.Equal(1, SFXManager.Instance.CheckoutWarningsPlayed);
        Assert.Equal("Store leftovers are ready to be thrown out!", Object.FindObjectOfType<NotificationManager>().notificationText.text);
        // Timeline: partway in at 0.04 s, fully in by 0.14 s, still fully in at 2.94 s, gone by
        // 3.54 s.
        Frames(0.04f);
        Assert.InRange(Alpha, 0.1f, 0.9f);
        Frames(0.1f);
        Assert.Equal(1f, Alpha);
        Frames(2.8f);
        Assert.Equal(1f, Alpha);
        Frames(0.6f);
        Assert.Equal(0f, Alpha);
    }

    [Fact]
    public void ASecondNotificationRestartsTheCycle()
    {
        Send("destroyproduct");
        Frames(2f);
        // The notification shown at 2 s restarts the fade-in and hold, so at 4 s it is still fully
        // in.
        Send("destroyproduct");

        Frames(2f);
        Assert.Equal(1f, Alpha);
        Frames(1.2f);
        Assert.InRange(Alpha, 0.1f, 0.9f);
        // A notification during the fade-out also restarts the cycle.
        Send("destroyproduct");

        Frames(1f);
        Assert.Equal(1f, Alpha);
        Frames(3f);
        Assert.Equal(0f, Alpha);
    }

    [Fact]
    public void WithoutAFilledSlotNothingHappens()
    {
        foreach (DisplaySlot slot in Active<DisplaySlot>())
        {
            slot.Products.Clear();
        }

        Send("destroyproduct");

        Assert.Equal(0, SFXManager.Instance.CheckoutWarningsPlayed);
        // With no filled slot, no notification manager is ever created.
        Assert.Null(Object.FindObjectOfType<NotificationManager>());
    }
}

public class KeeperTests : ModTest
{
    [Fact]
    public void DestroyMissionsAndTutorialsRemovesBothOnce()
    {
        PlayerUtilities.DestroyMissionsAndTutorials();
        Engine.Frame(FrameLength);

        Assert.Null(ScaleTutorialManager.Instance);
        Assert.Null(Object.FindObjectOfType<MissionSystem>());
        // A second call must not fail when both objects are already gone.
        PlayerUtilities.DestroyMissionsAndTutorials();
    }

    [Fact]
    public void OnStartTheGameSpawnsNoCustomersAndTheLimitsAreLifted()
    {
        Assert.False(CustomerManager.Instance.CanSpawnCustomer);
        Assert.Equal(int.MaxValue, Private(Object.FindObjectOfType<Queue>(), "serverMaxCapacity"));
        Assert.Equal(int.MaxValue, Private(NPCTrafficManager.Instance, "maxTraffic"));
    }

    [Fact]
    public void EachSecondOnlyTheViewersCustomersAndWalkersStay()
    {
        Send("spawncustomer", "{\"username\": \"Ann\"}");
        Send("spawnnpctraffic", "{\"username\": \"Bob\"}");

        Frames(1f);

        // After one second only the spawned customer and walker are still active; the scene's own
        // are gone.
        Assert.Equal(PlayerUtilities.ManualCustomers, Active<Customer>());
        Assert.Equal(PlayerUtilities.ManualNPCTraffic, Active<WaypointNavigator>());
    }

    [Fact]
    public void WhenTheDayIsOverEveryoneGoesOnce()
    {
        // The day is shortened to 2 s, so it ends within the 3 s run below.
        DayCycleManager.Instance.DayDurationInSeconds = 2f;
        Send("spawncustomer", "{\"username\": \"Ann\"}");
        Send("spawnnpctraffic", "{\"username\": \"Bob\"}");

        Frames(3f);

        Assert.Empty(Active<Customer>());
        Assert.Empty(Active<WaypointNavigator>());
        Assert.Empty(PlayerUtilities.ManualCustomers);
        Assert.Empty(PlayerUtilities.ManualNPCTraffic);
        Assert.Empty((IList)Private(NPCTrafficManager.Instance, "poolNPCTraffic"));

        // Spawning still works after the end-of-day removal.
        Send("spawncustomer", "{\"username\": \"Cy\"}");
        Frames(1f);
        Assert.Single(Active<Customer>());
    }
}
