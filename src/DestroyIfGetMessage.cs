/*
 * Destroys the whole GameObject, not just this component, when GetMessageDestroy is called.
 */
using UnityEngine;

public class DestroyIfGetMessage : MonoBehaviour
{
    public void GetMessageDestroy()
    {
        Destroy(this.gameObject);
    }
}
