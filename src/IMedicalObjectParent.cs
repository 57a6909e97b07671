using UnityEngine;

/// <summary>
/// Something that can hold one medical object, such as the player.
/// </summary>
public interface IMedicalObjectParent
{
    Transform GetMedicalObjectFollowTransform();

    void SetMedicalObject(MedicalObject medicalObject);

    MedicalObject GetMedicalObject();

    void ClearMedicalObject();

    bool HasMedicalObject();
}
