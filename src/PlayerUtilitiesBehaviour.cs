/*
 * Keeps the game's crowd limited to what is requested manually. At start it clears the customer
 * manager's spawn flag and lifts a private queue cap by reflection. Update adds frame time and
 * calls CheckDayState once per checkInterval, and on the first frame the active scene is named
 * Street it raises the traffic cap once. During the day, customers and traffic navigators not
 * listed in PlayerUtilities.ManualCustomers and ManualNPCTraffic are despawned. When DayPercentage
 * reaches zero, all of them are despawned and both lists are cleared, once for each drop to zero.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using System.Linq;
using Lean.Pool;
using Random = System.Random;
using UnityEngine.SceneManagement;
using UnityEngine.AI;


public class PlayerUtilitiesBehaviour : MonoBehaviour
{
    /// <summary>
    /// Seconds gathered since the last sweep; it is reset to zero rather than reduced, so time past
    /// the interval is dropped.
    /// </summary>
    private float checkTimer = 0f;
    public float checkInterval = 1f;
    /// <summary>
    /// True from the day-end sweep until DayPercentage rises above zero again, so the full clear
    /// runs once per end of day instead of every interval.
    /// </summary>
    private bool lastDayState = false;
    /// <summary>
    /// Latches once Street has been seen, so SetNPCTrafficLimit runs at most once in this
    /// component's lifetime.
    /// </summary>
    private bool isStreetScene = false;
    private bool npcTrafficLimitSet = false;
    /// <summary>
    /// Guards TrySetQueueCapacity so the reflection write happens at most once.
    /// </summary>
    private bool queueMaxCustomersSet = false;
    
    void Start()
    {
        MyBox.Singleton<CustomerManager>.Instance.CanSpawnCustomer = false;
        // Called only here, so if no Queue exists when this component starts, its cap stays
        // unchanged.
        TrySetQueueCapacity();
    }

    void Update()
    {
        checkTimer += Time.deltaTime;
        // Example: with checkInterval 1 and 0.016 s frames, 63 frames pass before a sweep; a
        // checkInterval of zero or less sweeps every frame.
        if (checkTimer >= checkInterval)
        {
            checkTimer = 0f;
            CheckDayState();
        }
        
        if (!isStreetScene)
        {
            // The flag latches even if the manager or field is missing at that moment, so the cap
            // is never retried.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Street")
            {
                SetNPCTrafficLimit();
                isStreetScene = true;
            }
        }
    }
    
    /// <summary>
    /// Writes int.MaxValue into the traffic manager's private maxTraffic field; a missing manager
    /// or field makes it a silent no-op.
    /// </summary>
    void SetNPCTrafficLimit()
    {
        NPCTrafficManager trafficManager = MyBox.Singleton<NPCTrafficManager>.Instance;
        if (trafficManager != null)
        {
            FieldInfo maxTrafficField = typeof(NPCTrafficManager).GetField("maxTraffic", BindingFlags.NonPublic | BindingFlags.Instance);
            if (maxTrafficField != null)
            {
                maxTrafficField.SetValue(trafficManager, int.MaxValue);
                npcTrafficLimitSet = true;
            }
        }
    }
    
    /// <summary>
    /// Same reflection pattern for the first Queue found, lifting its private serverMaxCapacity to
    /// int.MaxValue.
    /// </summary>
    void TrySetQueueCapacity()
    {
        if (queueMaxCustomersSet)
        {
            return;
        }
        
        Queue queue = FindObjectOfType<Queue>();
        if (queue != null)
        {
            FieldInfo capacityField = typeof(Queue).GetField("serverMaxCapacity", BindingFlags.NonPublic | BindingFlags.Instance);
            if (capacityField != null)
            {
                capacityField.SetValue(queue, int.MaxValue);
                queueMaxCustomersSet = true;
            }
        }
    }

    void CheckDayState()
    {
        // Any positive DayPercentage re-arms the day-end sweep.
        if (MyBox.Singleton<DayCycleManager>.Instance != null && MyBox.Singleton<DayCycleManager>.Instance.DayPercentage > 0f)
        {
            lastDayState = false;
        }
        
        // Example: DayPercentage 0.2, 0, 0, 0.1, 0 over five intervals runs the full clear on the
        // first and last zero; the middle zero goes to the else branch. A null DayCycleManager
        // also goes there.
        if (MyBox.Singleton<DayCycleManager>.Instance != null && MyBox.Singleton<DayCycleManager>.Instance.DayPercentage <= 0f && !lastDayState)
        {
            Customer[] customers = FindObjectsOfType<Customer>();
            if (customers != null)
            {
                foreach (Customer customer in customers)
                {
                    // Customers on a GameObject that also has a DisplaySlot are skipped in both
                    // branches.
                    if (customer != null && customer.gameObject.GetComponent<DisplaySlot>() == null)
                    {
                        MyBox.Singleton<CustomerGenerator>.Instance.DeSpawn(customer);
                    }
                }
            }
            
            if (PlayerUtilities.ManualCustomers != null)
            {
                // Cleared after the despawn so the next day starts with no protected entries.
                PlayerUtilities.ManualCustomers.Clear();
            }
            
            WaypointNavigator[] navigators = FindObjectsOfType<WaypointNavigator>();
            if (navigators != null)
            {
                foreach (WaypointNavigator navigator in navigators)
                {
                    if (navigator != null)
                    {
                        LeanPool.Despawn(navigator);
                    }
                }
            }
            
            if (PlayerUtilities.ManualNPCTraffic != null)
            {
                PlayerUtilities.ManualNPCTraffic.Clear();
            }
            
            NPCTrafficManager trafficManager = MyBox.Singleton<NPCTrafficManager>.Instance;
            if (trafficManager != null)
            {
                // Empties the manager's private poolNPCTraffic list through the IList view, so its
                // element type does not matter here.
                FieldInfo poolField = typeof(NPCTrafficManager).GetField("poolNPCTraffic", BindingFlags.NonPublic | BindingFlags.Instance);
                if (poolField != null)
                {
                    IList poolList = poolField.GetValue(trafficManager) as IList;
                    if (poolList != null)
                    {
                        poolList.Clear();
                    }
                }
            }
            
            lastDayState = true;
        }
        else
        {
            // Between day-end sweeps, anything not registered in the manual lists is removed at
            // each interval.
            Customer[] customers = FindObjectsOfType<Customer>();
            if (customers != null)
            {
                foreach (Customer customer in customers)
                {
                    if (customer != null && customer.gameObject.GetComponent<DisplaySlot>() == null)
                    {
                        if (PlayerUtilities.ManualCustomers == null || !PlayerUtilities.ManualCustomers.Contains(customer))
                        {
                            MyBox.Singleton<CustomerGenerator>.Instance.DeSpawn(customer);
                        }
                    }
                }
            }
            
            if (PlayerUtilities.ManualCustomers != null)
            {
                // Drops entries whose objects were destroyed; Unity's overloaded == makes
                // destroyed components compare equal to null.
                PlayerUtilities.ManualCustomers.RemoveAll(c => c == null);
            }
            
            WaypointNavigator[] navigators = FindObjectsOfType<WaypointNavigator>();
            if (navigators != null)
            {
                foreach (WaypointNavigator navigator in navigators)
                {
                    if (navigator != null)
                    {
                        if (PlayerUtilities.ManualNPCTraffic == null || !PlayerUtilities.ManualNPCTraffic.Contains(navigator))
                        {
                            LeanPool.Despawn(navigator);
                        }
                    }
                }
            }
            
            if (PlayerUtilities.ManualNPCTraffic != null)
            {
                PlayerUtilities.ManualNPCTraffic.RemoveAll(n => n == null);
            }
        }
    }
}
