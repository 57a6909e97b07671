/*
 * Walks a NavMesh customer to destinationPoint on Start and sends it to endPoint when the
 * rejectOrder button's click event fires. Update sets the animator's speed float from the agent's
 * velocity, and forces it to 0 once the path is ready and the agent is within stopping distance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class CustomerMovement : MonoBehaviour
{
    public Transform destinationPoint;
    public Button rejectOrder;
    public Transform endPoint;
    private NavMeshAgent agent;
    private Animator animator;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
        if (destinationPoint != null)
        {
            agent.SetDestination(destinationPoint.position);
        }
        rejectOrder.onClick.AddListener(OnRejectOrderClicked);
    }

    void Update()
    {
        float speed = agent.velocity.magnitude;

        if (animator != null)
        {
            animator.SetFloat("speed", speed);
        }

        if (agent.remainingDistance <= agent.stoppingDistance && !agent.pathPending)
        {
            if (animator != null)
            {
                animator.SetFloat("speed", 0f);
            }
        }
    }

    void OnRejectOrderClicked()
    {
        if (endPoint != null)
        {
            agent.SetDestination(endPoint.position);
            // The object moves to the Default layer at once and to layer index 8 after two
            // seconds. During that time, queries whose layer mask excludes Default miss it.
            gameObject.layer = LayerMask.NameToLayer("Default");
            StartCoroutine(ChangeLayerAfterDelay());
        }
    }
    
    private IEnumerator ChangeLayerAfterDelay()
    {
        yield return new WaitForSeconds(2f);
        gameObject.layer = 8;
    }
}
