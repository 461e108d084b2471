// Stand-in for the game's own classes, with only the members that the mod calls, and its "Street" scene.
// Each call changes plain state and prints one "[game]" line; there is no game logic beyond that.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using __Project__.Scripts;
using __Project__.Scripts.Data;
using __Project__.Scripts.FloorPaintSystem;
using __Project__.Scripts.WallPaintSystem;

public class CustomerManager : Singleton<CustomerManager>
{
    public Transform m_StoreDoor;
    private bool canSpawnCustomer = true;

    public bool CanSpawnCustomer
    {
        get => canSpawnCustomer;
        set
        {
            canSpawnCustomer = value;
            Debug.Log($"[game] customer spawning: {value}");
        }
    }

    public Customer SpawnCustomer()
    {
        GameObject customerObject = new GameObject("Customer");
        customerObject.AddComponent<NavMeshAgent>();
        Debug.Log("[game] customer spawned");
        return customerObject.AddComponent<Customer>();
    }
}

public class Customer : MonoBehaviour
{
    public bool isShoplifter;
    public int ShopliftType;
    public Vector3? Destination;

    private void ChooseShopliftType()
    {
        ShopliftType = UnityEngine.Random.Range(1, 3);
        Debug.Log($"[game] shoplift type: {ShopliftType}");
    }

    public void GoToStore(Vector3 storeDoor)
    {
        Destination = storeDoor;
        Debug.Log($"[game] {name} walks from {transform.position} to the store at {storeDoor}");
    }
}

public class CustomerGenerator : Singleton<CustomerGenerator>
{
    public void DeSpawn(Customer customer)
    {
        customer.gameObject.SetActive(false);
        Debug.Log("[game] customer despawned");
    }
}

public class WaypointNavigator : MonoBehaviour
{
}

public class NPCTrafficManager : Singleton<NPCTrafficManager>
{
    private readonly List<WaypointNavigator> m_Agents = new List<WaypointNavigator>();
    private readonly List<WaypointNavigator> poolNPCTraffic = new List<WaypointNavigator>();
    private int maxTraffic = 20;

    // The street has one walker of the game's own from the start.
    private void Awake() => SpawnAgent();

    private void SpawnAgent()
    {
        WaypointNavigator agent = new GameObject("NPC").AddComponent<WaypointNavigator>();
        m_Agents.Add(agent);
        poolNPCTraffic.Add(agent);
        Debug.Log($"[game] NPC spawned: {m_Agents.Count} agents, at most {maxTraffic}");
    }
}

public class Queue : MonoBehaviour
{
    private int serverMaxCapacity = 6;
}

public class DayCycleManager : Singleton<DayCycleManager>
{
    public float DayDurationInSeconds = 600f;
    private float elapsed;

    /// <summary>
    /// The part of the day still to come: 1 at dawn, 0 when the day is over.
    /// </summary>
    public float DayPercentage => Math.Max(0f, 1f - elapsed / DayDurationInSeconds);

    private void Update() => elapsed += Time.deltaTime;
}

public class DisplaySlot : MonoBehaviour
{
    public List<Product> Products = new List<Product>();

    public bool HasProduct => Products.Count > 0;

    public Product TakeProductFromDisplay()
    {
        Product product = Products[Products.Count - 1];
        Products.RemoveAt(Products.Count - 1);
        Debug.Log($"[game] product {product.ID} taken off the display, {Products.Count} left");
        return product;
    }
}

public class Product : MonoBehaviour
{
    public int ID;
}

public class DisplayManager : Singleton<DisplayManager>
{
    public Dictionary<int, List<DisplaySlot>> DisplayedProducts = new Dictionary<int, List<DisplaySlot>>();
}

public class MoneyManager : Singleton<MoneyManager>
{
    public enum TransitionType
    {
        Income,
        Expense
    }

    public float Money { get; set; } = 1000f;
    public Action<float, TransitionType> onMoneyTransition;
    public string MoneyText;

    public void UpdateMoneyText(float change)
    {
        MoneyText = $"${Money:0.00}";
        Debug.Log($"[game] money: {MoneyText} ({change:+0.##;-0.##})");
    }
}

public class StoreStatus : Singleton<StoreStatus>
{
    private bool isOpen;

    public bool IsOpen
    {
        get => isOpen;
        set
        {
            isOpen = value;
            Debug.Log($"[game] store open: {value}");
        }
    }
}

public class StoreLightManager : Singleton<StoreLightManager>
{
    private bool turnOn = true;

    public bool TurnOn
    {
        get => turnOn;
        set
        {
            turnOn = value;
            Debug.Log($"[game] store lights on: {value}");
        }
    }
}

public class StoreLevelManager : Singleton<StoreLevelManager>
{
    public int Level = 1;
    public int LastLevel = 5;

    public int CurrentPoint { get; private set; }

    public int NextLevelRequirement => Level * 100;

    public bool MaxLevel => Level >= LastLevel;

    public bool IsFirstLevel => Level == 1;

    public void AddPoint(int points)
    {
        CurrentPoint += points;
        while (!MaxLevel && CurrentPoint > NextLevelRequirement)
        {
            CurrentPoint -= NextLevelRequirement;
            Level++;
        }
        Debug.Log($"[game] store level {Level}, {CurrentPoint} points");
    }

    public void RemovePoint(int points)
    {
        CurrentPoint -= points;
        if (CurrentPoint < 0)
        {
            Level = Math.Max(1, Level - 1);
            CurrentPoint = 0;
        }
        Debug.Log($"[game] store level {Level}, {CurrentPoint} points");
    }
}

public class SectionManager : Singleton<SectionManager>
{
    public int Upgrades;
    public int SectionsInitialised;

    public void UpgradeStore()
    {
        Upgrades++;
        Debug.Log($"[game] store upgraded: {Upgrades} upgrades");
    }

    private void InitSections()
    {
        SectionsInitialised++;
        Debug.Log("[game] sections initialised");
    }
}

public class GarbageGenerator : Singleton<GarbageGenerator>
{
    public List<GameObject> Garbage = new List<GameObject>();
    public List<GameObject> Dirt = new List<GameObject>();

    public void SpawnGarbage(GarbageSaveData data) => Spawn(Garbage, "Garbage", data.garbageId, data.transformData);

    public void SpawnDirt(DirtSaveData data) => Spawn(Dirt, "Dirt", data.dirtId, data.transformData);

    private static void Spawn(List<GameObject> pieces, string kind, int id, TransformData at)
    {
        GameObject piece = new GameObject(kind);
        piece.transform.position = at.Position;
        piece.transform.rotation = at.Rotation;
        pieces.Add(piece);
        Debug.Log($"[game] {kind} {id} spawned at {at.Position}");
    }
}

public class PlayerController : Singleton<PlayerController>
{
}

public class SFXManager : Singleton<SFXManager>
{
    public int CheckoutWarningsPlayed;

    public void PlayCheckoutWarningSFX()
    {
        CheckoutWarningsPlayed++;
        Debug.Log("[game] sound: checkout warning");
    }
}

public class ProductSO
{
    public int ID;
}

public class FurnitureSO
{
    public int ID;
}

public class IDManager : Singleton<IDManager>
{
    public List<ProductSO> Products = new List<ProductSO>();
    public List<FurnitureSO> Furnitures = new List<FurnitureSO>();
    public List<FloorSo> Floors = new List<FloorSo>();
    public List<BucketSo> Buckets = new List<BucketSo>();
}

public class DeliveryManager : Singleton<DeliveryManager>
{
    public List<CartData> Deliveries = new List<CartData>();

    public void Delivery(CartData cart)
    {
        Deliveries.Add(cart);
        var kinds = new[] { ("product", cart.ProductInCarts), ("furniture", cart.FurnituresInCarts), ("floor", cart.FloorBoxesInCarts), ("bucket", cart.BucketsInCarts) };
        Debug.Log("[game] delivery: " + string.Join(", ", kinds.SelectMany(k => k.Item2.Select(i => $"{k.Item1} {i.FirstItemID} x{i.FirstItemCount}"))));
    }
}

public class DailyStatisticsScreen : MonoBehaviour
{
    private GameObject bg;
    private GameObject bankruptedImage;
    private GameObject greedExhibitionImage;
    private GameObject bankruptedText;
    private GameObject bankruptedNotice;
    private GameObject greedExhibitionText;
    private GameObject environmentalDisasterNotice;

    private bool isBankruptedToday { get; set; }

    public bool Shown;

    // Each part of the screen is a hidden child named after its field.
    private void Awake()
    {
        foreach (FieldInfo field in typeof(DailyStatisticsScreen).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(GameObject)))
        {
            GameObject part = new GameObject(field.Name);
            part.transform.SetParent(transform, false);
            part.SetActive(false);
            field.SetValue(this, part);
        }
    }

    private void ShowStats()
    {
        Shown = true;
        bg.SetActive(true);
        Debug.Log($"[game] daily statistics shown, bankrupt: {isBankruptedToday}");
    }
}

namespace __Project__.Scripts
{
    public class ScaleTutorialManager : Singleton<ScaleTutorialManager>
    {
    }

    public class MissionSystem : MonoBehaviour
    {
    }
}

namespace __Project__.Scripts.Data
{
    public class TransformData
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }

    public class GarbageSaveData
    {
        public int garbageId;
        public TransformData transformData;
    }

    public class DirtSaveData
    {
        public int dirtId;
        public TransformData transformData;
    }

    public class ItemQuantity
    {
        public int FirstItemID;
        public float FirstItemCount;

        public ItemQuantity(int id, float count)
        {
            FirstItemID = id;
            FirstItemCount = count;
        }
    }

    public class CartData
    {
        public List<ItemQuantity> ProductInCarts = new List<ItemQuantity>();
        public List<ItemQuantity> FurnituresInCarts = new List<ItemQuantity>();
        public List<ItemQuantity> FloorBoxesInCarts = new List<ItemQuantity>();
        public List<ItemQuantity> BucketsInCarts = new List<ItemQuantity>();
    }
}

namespace __Project__.Scripts.FloorPaintSystem
{
    public class FloorSo
    {
        public int floorId;
    }
}

namespace __Project__.Scripts.WallPaintSystem
{
    public class BucketSo
    {
        public int ID;
    }
}

/// <summary>
/// The "Street" scene: the store with its managers, the player, the camera, and one customer and one NPC of the game's own.
/// </summary>
internal static class Street
{
    internal static void Build()
    {
        GameObject door = new GameObject("Store Door");
        door.transform.position = new Vector3(10f, 0f, 4f);
        Add<CustomerManager>().m_StoreDoor = door.transform;
        Add<CustomerGenerator>();
        Add<NPCTrafficManager>();
        Add<Queue>();
        Add<DayCycleManager>();
        Add<MoneyManager>();
        Add<StoreStatus>();
        Add<StoreLightManager>();
        Add<StoreLevelManager>();
        Add<SectionManager>();
        Add<GarbageGenerator>();
        Add<SFXManager>();
        Add<DeliveryManager>();
        Add<DailyStatisticsScreen>();
        Add<ScaleTutorialManager>();
        Add<MissionSystem>();

        PlayerController player = Add<PlayerController>();
        player.transform.position = new Vector3(0f, 0f, -8f);
        player.gameObject.AddComponent<CharacterController>();
        Camera camera = Add<Camera>();
        camera.transform.position = new Vector3(0f, 1.6f, -10f);

        // Products 1 and 2 stand in a slot each, two apiece; product 3 has an empty slot.
        DisplayManager displays = Add<DisplayManager>();
        for (int id = 1; id <= 3; id++)
        {
            DisplaySlot slot = new GameObject("Display Slot").AddComponent<DisplaySlot>();
            for (int i = 0; i < 2 && id < 3; i++)
            {
                Product product = new GameObject("Product").AddComponent<Product>();
                product.ID = id;
                product.transform.SetParent(slot.transform, false);
                slot.Products.Add(product);
            }
            displays.DisplayedProducts[id] = new List<DisplaySlot> { slot };
        }

        IDManager catalogue = Add<IDManager>();
        catalogue.Products = Enumerable.Range(1, 3).Select(id => new ProductSO { ID = id }).ToList();
        catalogue.Furnitures = Enumerable.Range(1, 2).Select(id => new FurnitureSO { ID = id }).ToList();
        catalogue.Floors = Enumerable.Range(1, 2).Select(id => new FloorSo { floorId = id }).ToList();
        catalogue.Buckets = Enumerable.Range(1, 2).Select(id => new BucketSo { ID = id }).ToList();

        new TMP_FontAsset { name = "DModern SDF" };
        CustomerManager.Instance.SpawnCustomer();
    }

    private static T Add<T>() where T : Component, new() => new GameObject(typeof(T).Name).AddComponent<T>();
}
