/*
 * Sets isDanger when a collider tagged "Dead" enters this object's 2D trigger and clears it when
 * one leaves; Init clears it and applies a rotation.
 */
using UnityEngine;

public class TrapChecker : MonoBehaviour
{
    public bool isDanger = false;
    private string deadTag = "Dead";

    public void Init(float rotate)
    {
        isDanger = false;
        transform.SetRotation2D(rotate, Space.Self); ;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("isDanger: " + collision.tag);
        if (collision.CompareTag(deadTag))
        {
            isDanger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag(deadTag))
        {
            // Any Dead collider leaving clears the flag, even if another is still inside.
            isDanger = false;
            Debug.Log("isDanger: " + isDanger);
        }
    }
}
