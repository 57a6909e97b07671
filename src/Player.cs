/*
 * Runs the singleton player character. Each frame it freezes movement while any listed UI panel is
 * open or stamina is nearly spent; otherwise it moves the character with collision sliding, casts
 * a ray to select a ClearCounter, and scales a vignette and camera shake by how tired the player
 * is. SpeedBoostMovement drains stamina in footstep-paced ticks, and each tick restarts
 * RechargeStamina, which waits a second before refilling. Both paths switch the bar colour and a
 * blinking rest panel at 20% of maximum. Selection changes go out through OnSelectedCounterChange,
 * interact input goes to the selected counter, and the player holds one MedicalObject as its
 * parent.
 */
using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using System.Collections;
using System.Linq;

public class Player : MonoBehaviour, IMedicalObjectParent {


    /// <summary>
    /// Set in Awake. If a second Player appears, an error is logged and the newest one still
    /// replaces the old reference.
    /// </summary>
    public static Player Instance { get; private set; }



    /// <summary>
    /// Raised on every SetSelectedCounter call. When the ray hits nothing it fires with null every
    /// frame, not only when the selection changes.
    /// </summary>
    public event EventHandler<OnSelectedCounterChangeEventArgs> OnSelectedCounterChange;
    public class OnSelectedCounterChangeEventArgs : EventArgs {
        public ClearCounter selectedCounter;
    }

    [SerializeField] private GameInput gameInput;
    /// <summary>
    /// Overwritten on every moving frame by SpeedBoostMovement (to 5, 10, 15 or user_speed +
    /// moveBoost), so this inspector value only lasts until movement first runs.
    /// </summary>
    [SerializeField] private float moveSpeed = 15f;
    [SerializeField] private float moveBoost = 25f;
    [SerializeField] private LayerMask countersLayerMask;
    [SerializeField] private Transform medicalObjectHoldPoint;
    private float testSpeed = 90f;
    private bool isWalking;
    private bool isRunning;
    /// <summary>
    /// Keeps the last non-zero input direction, so the selection ray still points where the player
    /// last moved after input stops.
    /// </summary>
    private Vector3 lastInteractDir;
    private ClearCounter selectedCounter;
    private MedicalObject medicalObject;
    /// <summary>
    /// Starts at -2 so the first footstep check (Time.time &gt;= -2 + 0) passes at once.
    /// </summary>
    private float lastWalkingSoundTime = -2f;
    /// <summary>
    /// Set to 0.25 s when running and 0.35 s when walking. Stamina only drains on these footstep
    /// ticks, so a tick costs cost * deltaTime, not cost per second.
    /// </summary>
    private float walkingSoundCooldown;
    private AudioManager audioManager;

    [SerializeField] private GameObject OfficePanel;
    [SerializeField] private GameObject EndOfDayPanel;
    [SerializeField] private Image staminaBar;
    /// <summary>
    /// The stamina value and the max stamina and charge rate below are replaced in Start from
    /// PlayerPrefs. Only the two cost fields keep their inspector values.
    /// </summary>
    [SerializeField] private float stamina;
    [SerializeField] private float maxStamina;
    [SerializeField] private float walkingStaminaCost;
    [SerializeField] private float runningStaminaCost;
    [SerializeField] private float staminaChargeRate;
    [SerializeField] private GameObject RestPanel;
    [SerializeField] private GameObject MainMenuPanel;
    [SerializeField] private GameObject CountdownPanel;
    [SerializeField] private GameObject customerInteractionPanel;
    [SerializeField] private GameObject PrescriptionPanel;
    [SerializeField] private GameObject InventoryPanel;
    [SerializeField] private GameObject ShopPanel;

    private Coroutine staminaRecharge;
    private Coroutine restPanelBlinkCoroutine;

    /// <summary>
    /// Read from PlayerPrefs again in Handlemovement every frame. It adds straight to movement
    /// speed and adds 0.0001 per level to each stamina tick.
    /// </summary>
    private int speedUpgrade;

    [SerializeField] private Volume globalVolume;
    private Vignette vignette;

    [SerializeField] private CinemachineVirtualCamera virtualCamera;
    private CinemachineBasicMultiChannelPerlin noise;

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("More than one player instance");
        }
        Instance = this;
        // Needs an object tagged "Audio" that has an AudioManager.
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
    }

    void Start() {
        // The countdown panel is in Update's blocking list, so the player cannot move while it
        // stays active.
        CountdownPanel.SetActive(true);
        gameInput.OnInteractAction += GameInput_OnInteractAction;

        // Returning here also skips the camera-noise lookup and the PlayerPrefs stamina setup,
        // which leaves the serialized stamina values in use.
        if (globalVolume == null) {
            Debug.LogError("Global Volume is not assigned!");
            return;
        }

        if (globalVolume.profile.TryGet(out vignette)) {
            Debug.Log("Vignette effect found!");
        } else {
            Debug.LogError("No Vignette effect found in the Volume Profile!");
        }

        if (virtualCamera != null) {
            noise = virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            if (noise != null) {
                Debug.Log("Noise component found!");
                
            } else {
                Debug.LogError("No Noise component found on the virtual camera!");
            }
        } else {
            Debug.LogError("Virtual Camera not assigned!");
        }

        // With user_stamina 0, max is 30 and the charge rate is 1.5. RechargeStamina adds rate/10
        // every 0.1 s, which is 1.5 per second, so a full refill from empty takes about 20 s. At
        // level 5, max is 45 and the rate is 2.25, still about 20 s.
        maxStamina = PlayerPrefs.GetInt("user_stamina") * 3 + 30;
        stamina = maxStamina;
        staminaChargeRate = maxStamina / 20;
        speedUpgrade = PlayerPrefs.GetInt("user_speed");

    }


    /// <summary>
    /// Recomputes the max after an upgrade but leaves current stamina as it is, so the bar shows a
    /// smaller fraction. It then restarts the recharge so stamina climbs to the new max.
    /// </summary>
    public void UpdateStamina() {
        maxStamina = PlayerPrefs.GetInt("user_stamina") * 3 + 30;
        staminaChargeRate = maxStamina / 20;
        staminaBar.fillAmount = stamina/maxStamina;
        if(staminaRecharge != null) {
            StopCoroutine(staminaRecharge);
        }
        staminaRecharge = StartCoroutine(RechargeStamina());
    } 
    


    private void GameInput_OnInteractAction(object sender, EventArgs e) {
        if(selectedCounter != null) {
            selectedCounter.Interact(this);
        
        }
    }

    void Update() {
        // All eight panel fields must be assigned, because Any reads activeSelf on each one. Once
        // stamina is 0.1 or less the player stays frozen until RechargeStamina raises it, while
        // the visuals keep updating.
        GameObject[] AllOpenedPanels = {OfficePanel, EndOfDayPanel, MainMenuPanel, CountdownPanel, customerInteractionPanel, PrescriptionPanel, InventoryPanel, ShopPanel};
         if (AllOpenedPanels.Any(panel => panel.activeSelf) || stamina <= 0.1) {
            isWalking = false;
            isRunning = false;
            UpdateVisual();
            return;
        }
        Handlemovement();
        HandleInteractions();
        UpdateVisual();
    }

    private void UpdateVisual() {
        if (vignette != null) {
            // The tiredness fraction is 1 - stamina/max. At 15 of 30 this gives 0.5, so the
            // vignette is 0.4, amplitude 2 and frequency 1.25. At full stamina they are 0.1, 1 and
            // 0.5.
            vignette.intensity.value = Mathf.Lerp(0.1f, 0.7f, 1f - (stamina / maxStamina));
        }

        if (noise != null) {
            noise.m_AmplitudeGain = Mathf.Lerp(1f, 3f, 1f - (stamina / maxStamina));
            noise.m_FrequencyGain = Mathf.Lerp(0.5f, 2f, 1f - (stamina / maxStamina));
        }
    }
    public bool IsWalking() {
        return isWalking;
    }

    public bool IsRunning() {
        return isRunning;
    }



        private void HandleInteractions() {

        Vector2 inputVector = gameInput.GetMovementVectorNormalized();
        Vector3 movedir = new Vector3(inputVector.x, 0f, inputVector.y);
        float interactDistance = 2f;

        if (movedir != Vector3.zero)
        {
            lastInteractDir = movedir;
        }
        // The 2-unit ray starts at the player's pivot. A hit on the counters layer that has no
        // ClearCounter clears the selection, and hitting the same counter again sends no event.
        if (Physics.Raycast(transform.position, lastInteractDir, out RaycastHit raycastHit, interactDistance, countersLayerMask)) {
            if (raycastHit.transform.TryGetComponent(out ClearCounter clearCounter)) {
                if (clearCounter != selectedCounter) {
                    SetSelectedCounter(clearCounter);
                }
            } else { 
                SetSelectedCounter(null);
            }
        } else {
            SetSelectedCounter(null);
        }
    }

    private void Handlemovement() {
        // Runs first so moveSpeed and the flags are set before the distance is worked out. It
        // decides using isWalking and isRunning from the previous frame.
        SpeedBoostMovement();
        Vector2 inputVector = gameInput.GetMovementVectorNormalized();
        Vector3 movedir = new Vector3(inputVector.x, 0f, inputVector.y);
        speedUpgrade = PlayerPrefs.GetInt("user_speed");
        // For example, speed level 2 with moveSpeed 15 at 60 fps gives 17/60, about 0.283 units
        // this frame.
        float moveDistance = (speedUpgrade+moveSpeed) * Time.deltaTime;
        float playerRadius = 0.8f*2;
        float playerHeight = 2f;

        // The capsule runs from the pivot to 2 units up with radius 1.6, swept along the input
        // direction.
        bool canMove = !Physics.CapsuleCast(transform.position, transform.position + Vector3.up * playerHeight, playerRadius, movedir, moveDistance);

        // Sliding: when blocked, it tries the X part of the input alone and then the Z part alone.
        // Each is normalized, so a diagonal press against a wall moves the full distance along the
        // free axis.
        if (!canMove) {
            Vector3 movedirX = new Vector3(movedir.x,0,0).normalized;
            canMove = !Physics.CapsuleCast(transform.position, transform.position + Vector3.up * playerHeight, playerRadius, movedirX, moveDistance);
            if (canMove) {
                movedir = movedirX;
            } else {
                Vector3 movedirZ = new Vector3(0,0,movedir.z).normalized;
                canMove = !Physics.CapsuleCast(transform.position, transform.position + Vector3.up * playerHeight, playerRadius, movedirZ, moveDistance);
                if (canMove) {
                movedir = movedirZ;
                }
            }
        }

        if (canMove) {
            transform.position += movedir * moveDistance;
        }
        
        // Set from the input direction even when every cast was blocked, so the player counts as
        // walking while pressing into a wall.
        isWalking = movedir != Vector3.zero;
        float rotateSpeed = 10f;
        transform.forward = Vector3.Slerp(transform.forward, movedir, Time.deltaTime * rotateSpeed);
    }


    private void SpeedBoostMovement() {
        float runningCost = runningStaminaCost * Time.deltaTime;
        float walkingCost = walkingStaminaCost * Time.deltaTime;
        // Which drain branch runs depends on last frame's flags. A tick only happens once the
        // footstep cooldown has passed and only if stamina covers the cost, and running takes
        // priority.
        if(isRunning && Time.time >= lastWalkingSoundTime + walkingSoundCooldown && stamina >= runningCost) {
            walkingSoundCooldown = 0.25f;
            audioManager.PlayWalkingSound(audioManager.Walking);
            lastWalkingSoundTime = Time.time;
            stamina -= runningCost + (speedUpgrade * 0.0001f);
            if(stamina <= 0) {stamina = 0;}
            staminaBar.fillAmount = stamina/maxStamina;
            if(staminaRecharge != null) {
                StopCoroutine(staminaRecharge);
            }
            // Restarting the recharge on every tick means refilling begins only one second after
            // the last footstep.
            staminaRecharge = StartCoroutine(RechargeStamina());
            if (stamina <= maxStamina * 0.2f) {
                // This value survives only when dash is held with stamina at or below 20%.
                // Otherwise the shift block at the end of this method overwrites it in the same
                // call.
                moveSpeed = 10f;
                staminaBar.color = Color.red;
                if (restPanelBlinkCoroutine == null)
                {
                    restPanelBlinkCoroutine = StartCoroutine(BlinkRestPanel());
                }
            }
            else {
                staminaBar.color = Color.green;
                if (restPanelBlinkCoroutine != null)
                {
                    StopCoroutine(restPanelBlinkCoroutine);
                    restPanelBlinkCoroutine = null;
                }
                RestPanel.SetActive(false);
                }
        }
        else if (isWalking && Time.time >= lastWalkingSoundTime + walkingSoundCooldown && stamina >= walkingCost){
            walkingSoundCooldown = 0.35f;
            audioManager.PlayWalkingSound(audioManager.Walking);
            lastWalkingSoundTime = Time.time;
            stamina -= walkingCost + (speedUpgrade * 0.0001f);
            if(stamina <= 0) {stamina = 0;}
            staminaBar.fillAmount = stamina/maxStamina;
            if(staminaRecharge != null) {
                StopCoroutine(staminaRecharge);
            }
            staminaRecharge = StartCoroutine(RechargeStamina());
            if (stamina <= maxStamina * 0.2f) {
                moveSpeed = 5f;
                staminaBar.color = Color.red;
                if (restPanelBlinkCoroutine == null)
                {
                    restPanelBlinkCoroutine = StartCoroutine(BlinkRestPanel());
                }
            }
            else {
                staminaBar.color = Color.green;
                if (restPanelBlinkCoroutine != null)
                {
                    StopCoroutine(restPanelBlinkCoroutine);
                    restPanelBlinkCoroutine = null;
                }
                RestPanel.SetActive(false);
                }
        }


        // Dash works only when the stored string is exactly "True".
        string dashOn = PlayerPrefs.GetString("user_dash");
        if((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && dashOn == "True") {
                int previousSpeed = PlayerPrefs.GetInt("user_speed");
                if(stamina > maxStamina * 0.2f) {
                    // Handlemovement adds speedUpgrade again. With user_speed 2 and moveBoost 25,
                    // moveSpeed becomes 27 and the actual speed is 29 units per second.
                    moveSpeed = previousSpeed+moveBoost;
                }
                // Running needs last frame's walking. Handlemovement then resets isWalking from
                // input later in the same frame, so both flags can end up true while dashing.
                if(isWalking) {
                    isRunning = true;
                    isWalking = false;
                } else {
                    isRunning = false;
                }
        }
        else {
            // Without dash the speed is fixed at 5 at or below 20% stamina and 15 above it, no
            // matter what the inspector value is.
            if(stamina <= maxStamina * 0.2f) {
                moveSpeed = 5f;
                isRunning = false;
            } else {
                moveSpeed = 15f;
                isRunning = false;
            }
        }
    }

    /// <summary>
    /// Toggles every 0.5 s until stopped. Only one copy is tracked in restPanelBlinkCoroutine, and
    /// whoever stops it also clears the handle and hides the panel.
    /// </summary>
    private IEnumerator BlinkRestPanel()
    {
        while (true)
        {
            RestPanel.SetActive(!RestPanel.activeSelf); // Toggle visibility
            yield return new WaitForSeconds(0.5f); // Wait half a second
        }
}

    /// <summary>
    /// Waits 1 s, then adds a tenth of the charge rate every 0.1 s, clamped to max. After each wait
    /// it updates the low-stamina colour and blink state, and it ends once stamina reaches max.
    /// </summary>
    private IEnumerator RechargeStamina() {
        yield return new WaitForSeconds(1);
        while(stamina < maxStamina) {
            stamina += staminaChargeRate/10;
            if(stamina > maxStamina) {
                stamina = maxStamina;
            }
            staminaBar.fillAmount = stamina/maxStamina;
            yield return new WaitForSeconds(0.1f);
            if (stamina <= maxStamina * 0.2f) {
                staminaBar.color = Color.red;
                if (restPanelBlinkCoroutine == null)
                {
                    restPanelBlinkCoroutine = StartCoroutine(BlinkRestPanel());
                }
            }
               else {
                    staminaBar.color = Color.green;
                    if (restPanelBlinkCoroutine != null)
                    {
                        StopCoroutine(restPanelBlinkCoroutine);
                        restPanelBlinkCoroutine = null;
                    }
                    RestPanel.SetActive(false);
                }
        }
    }

    private void SetSelectedCounter(ClearCounter selectedCounter) {
        // The parameter hides the field of the same name, so the field has to be written through
        // this.
        this.selectedCounter = selectedCounter;
        OnSelectedCounterChange?.Invoke(this, new OnSelectedCounterChangeEventArgs {
            selectedCounter = selectedCounter
        });
    }

    /// <summary>
    /// The transform that a held medical object should follow.
    /// </summary>
    public Transform GetMedicalObjectFollowTransform()
    {
        return medicalObjectHoldPoint;
    }

     public void SetMedicalObject(MedicalObject medicalObject) {
        // Replaces any object already held without clearing it, so the player holds at most one
        // reference.
        this.medicalObject = medicalObject;
    }

    public MedicalObject GetMedicalObject() {
        return medicalObject;
    }

    public void ClearMedicalObject(){
        medicalObject = null;
    }

    public bool HasMedicalObject() {
        return medicalObject != null;
    }
}
