/*
 * Removes its own GameObject 4.5 seconds after Start through a name-based Invoke.
 */
using UnityEngine;

public class EditHitLine : MonoBehaviour
{
    private void Start()
    {
        Invoke("Delete", 4.5f);
    }

    private void Delete()
    {
        Destroy(gameObject);
    }
}
