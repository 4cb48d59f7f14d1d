/*
 * Deactivates its own GameObject in Awake, so it starts hidden.
 */
using UnityEngine;

public class HideOnStart : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
