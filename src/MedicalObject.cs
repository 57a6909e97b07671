/*
 * A world object that sits under one holder at a time, exposing its data asset and its current
 * holder.
 */
using UnityEngine;

public class MedicalObject : MonoBehaviour
{
    [SerializeField] private MedicalObjectSO medicalObjectSO;

    private IMedicalObjectParent medicalObjectParent;

    public MedicalObjectSO GetMedicalObjectSO()
    {
        return medicalObjectSO;
    }

    /// <summary>
    /// Moving to a new holder first clears the old one, then registers with the new one and
    /// reparents to its follow transform at zero local offset, so the object sits exactly at the
    /// holder's attach point.
    /// </summary>
    public void SetMedicalObjectParent(IMedicalObjectParent medicalObjectParent)
    {
        if (this.medicalObjectParent != null)
        {
            this.medicalObjectParent.ClearMedicalObject();
        }

        this.medicalObjectParent =  medicalObjectParent;
        
        if (medicalObjectParent.HasMedicalObject())
        {
            Debug.Log("Has Medical Object");
        }
        medicalObjectParent.SetMedicalObject(this);

        transform.parent = medicalObjectParent.GetMedicalObjectFollowTransform();

        transform.localPosition = Vector3.zero;
    }

    public IMedicalObjectParent GetMedicalObjectParent()
    {
        return medicalObjectParent;
    }
}
