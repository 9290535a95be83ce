using UnityEngine;

/// <summary>
/// The level prefabs in play order; GameController reads it from its own object.
/// </summary>
public class LevelsList : MonoBehaviour
{
    public GameObject[] list;
}
