using UnityEngine;

/// <summary>
/// A counter the player selects by looking at it. Interacting puts a new medical object, made from
/// its MedicalObjectSO's prefab, into the player's hands when they hold none.
/// </summary>
public class ClearCounter : MonoBehaviour
{
    [SerializeField] private MedicalObjectSO medicalObjectSO;

    public void Interact(Player player)
    {
        if (!player.HasMedicalObject())
        {
            Transform medicalObjectTransform = Instantiate(medicalObjectSO.prefab);
            medicalObjectTransform.GetComponent<MedicalObject>().SetMedicalObjectParent(player);
        }
    }
}
