/*
 * Keeps a list of objects whose 2D colliders overlap this trigger, adding them on enter and
 * removing them on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerGameObjects : MonoBehaviour
{
    [SerializeField] private List<GameObject> gameObjects = new List<GameObject>();

    void OnTriggerEnter2D(Collider2D other)
    {
        // Keeps each object listed once even if several of its colliders enter.
        if (!gameObjects.Contains(other.gameObject))
        {
            gameObjects.Add(other.gameObject);
        }
    }
    void OnTriggerExit2D(Collider2D other)
    {
        if (gameObjects.Contains(other.gameObject))
        {
            gameObjects.Remove(other.gameObject);
        }
    }

    public List<GameObject> getGameObjects()
    {
        // Returns the live list itself, so callers see later changes.
        return this.gameObjects; 
    }
}
