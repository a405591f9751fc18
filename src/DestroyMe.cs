/*
 * Lets other code destroy this component's whole GameObject on demand.
 */
using UnityEngine;

public class DestroyMe : MonoBehaviour
{
    public void DestroyItself()
    {
        Destroy(gameObject);
    }
}
