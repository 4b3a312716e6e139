/*
 * Tags a grabbable hold with the GripData hands use for costs.
 */
using UnityEngine;

public class Grip : MonoBehaviour
{
    public GripData Data;
}
