/*
 * Spawns one random customer prefab after a random delay, gives it a walk target, and waits for
 * DeleteSpawnedCustomer to send it away and destroy it before timing the next spawn. The
 * hasSpawned flag gates Update, so a spawner has at most one customer at a time. The delayed
 * destroy clears that flag and rerolls the delay, which restarts the cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class CustomerSpawner : MonoBehaviour
{
    [SerializeField] private GameObject[] customerPrefabs;
    [SerializeField] private Transform destinationPoint;
    [SerializeField] private float minimumSpawnTime;
    [SerializeField] private float maximumSpawnTime;
    [SerializeField] private float timeUntilSpawn;
    [SerializeField] private Transform endPoint;

    private bool hasSpawned = false;
    private GameObject currentCustomerInstance;

    private void Awake()
    {
        SetTimeUntilSpawn();
    }

    private void Update()
    {
        // While a customer exists the countdown is paused, and it resumes only after the delayed
        // destroy resets this flag.
        if (hasSpawned) return;

        timeUntilSpawn -= Time.deltaTime;

        if (timeUntilSpawn <= 0f)
        {
            // The int overload of Random.Range excludes the upper bound, so every index is in
            // range; with an empty array the lookup below throws.
            int randomIndex = Random.Range(0, customerPrefabs.Length);
            GameObject selectedCustomerPrefab = customerPrefabs[randomIndex];

            currentCustomerInstance = Instantiate(selectedCustomerPrefab, transform.position + new Vector3(0f, 0f, 0f), Quaternion.identity);
            currentCustomerInstance.transform.localScale = new Vector3(8.5f, 8.5f, 8.5f);

            CustomerMovement customerMovement = currentCustomerInstance.GetComponent<CustomerMovement>();
            if (customerMovement != null && destinationPoint != null)
            {
                customerMovement.destinationPoint = destinationPoint;
            }

            hasSpawned = true;
        }
    }

    private void SetTimeUntilSpawn()
    {
        // The float overload includes both ends, so bounds of 2 and 6 give a delay anywhere from 2
        // to 6 seconds; this overwrites the serialized timeUntilSpawn in Awake.
        timeUntilSpawn = Random.Range(minimumSpawnTime, maximumSpawnTime);
    }

    public void DeleteSpawnedCustomer()
    {
        if (currentCustomerInstance != null)
        {
            CustomerMovement customerMovement = currentCustomerInstance.GetComponent<CustomerMovement>();
            if (customerMovement != null && endPoint != null)
            {
                customerMovement.destinationPoint = endPoint;
                customerMovement.GetComponent<NavMeshAgent>().SetDestination(endPoint.position);
            }

            // The five-second wait lets the customer walk toward endPoint before it is removed.
            StartCoroutine(DestroyCustomerAfterDelay(5f));
        }
    }

    IEnumerator DestroyCustomerAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (currentCustomerInstance != null)
        {
            Destroy(currentCustomerInstance);
            // Clearing the instance, the flag and the delay here is what lets Update spawn the
            // next customer.
            currentCustomerInstance = null;
            hasSpawned = false;
            SetTimeUntilSpawn();
        }
    }
}
