using UnityEngine;

[CreateAssetMenu(fileName = "GripData", menuName = "Climbing/Grip Data")]
public class GripData : ScriptableObject
{
    public GripType GripType;//To check if matches with grip type
    public float AttachCostCommon = 5f;    // cost to attach with this grip
    public float HandDrainPerSecond = 1f;  // hold cost
}
